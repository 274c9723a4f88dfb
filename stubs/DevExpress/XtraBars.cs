// Stand-in for the DevExpress ribbon and bar items (DevExpress.XtraBars, DevExpress.XtraBars.Ribbon), which no registry serves.
// Written from the callers in CyvaTra only. The ribbon is shown as a TabControl with one ToolStrip per page;
// each group is a run of ToolStrip items and clicking an item raises its ItemClick.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }

    public class BarItemImageOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
        public int ImageIndex { get; set; } = -1;
    }

    public class BarItem
    {
        internal event EventHandler Changed;

        private string caption;
        private bool enabled = true;

        public BarItem() { ImageOptions = new BarItemImageOptions(); LargeImageIndex = -1; }

        public string Caption { get { return caption; } set { caption = value; OnChanged(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
        public string Hint { get; set; }
        public int Id { get; set; }
        public int ImageIndex { get { return ImageOptions.ImageIndex; } set { ImageOptions.ImageIndex = value; } }
        public int LargeImageIndex { get; set; }
        public BarItemImageOptions ImageOptions { get; private set; }
        public event ItemClickEventHandler ItemClick;

        /// <summary>Raises ItemClick, as a click on the item's link does.</summary>
        public void PerformClick() { PerformClick(null); }
        internal void PerformClick(BarItemLink link)
        {
            ItemClickEventHandler handler = ItemClick;
            if (handler != null) handler(this, new ItemClickEventArgs(this, link));
        }

        internal void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class BarButtonItem : BarItem
    {
        /// <summary>The menu of a split button, or null.</summary>
        internal PopupMenu DropDown { get; set; }
    }

    public class BarCheckItem : BarItem
    {
        private bool isChecked;
        public bool Checked { get { return isChecked; } set { isChecked = value; OnChanged(); } }
    }

    public class BarSubItem : BarItem
    {
        internal List<BarItem> Items { get; } = new List<BarItem>();
    }

    public class BarEditItem : BarItem
    {
        private object editValue;

        public BarEditItem(BarManager manager, RepositoryItem edit)
        {
            Edit = edit;
            EditWidth = 100;
            if (manager != null) Id = manager.GetNewItemId();
        }

        internal RepositoryItem Edit { get; private set; }
        public object EditValue { get { return editValue; } set { editValue = value; OnChanged(); } }
        public int EditWidth { get; set; }
        /// <summary>Takes the value the user typed, without laying the ribbon out again.</summary>
        internal void SetEditValueFromEditor(object value) { editValue = value; }
    }

    /// <summary>
    /// The DevExpress PopupMenu holds ItemLinks and can be shown with ShowPopup. This stub keeps
    /// only a list of items and has no way to be shown on its own.
    /// </summary>
    public class PopupMenu
    {
        internal List<BarItem> Items { get; } = new List<BarItem>();
    }

    public class BarItemLink
    {
        private bool visible = true;
        internal BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; private set; }
        public bool Visible { get { return visible; } set { visible = value; Item.OnChanged(); } }
    }

    public class BarItemLinkReadOnlyCollection
    {
        internal readonly List<BarItemLink> Links = new List<BarItemLink>();
        internal event EventHandler Changed;
        public BarItemLink this[int index] { get { return Links[index]; } }
        public int Count { get { return Links.Count; } }
        internal void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class BarItemLinkCollection : BarItemLinkReadOnlyCollection
    {
        public BarItemLink Add(BarItem item)
        {
            BarItemLink link = new BarItemLink(item);
            Links.Add(link);
            OnChanged();
            return link;
        }

        public void AddRange(BarItem[] items)
        {
            foreach (BarItem item in items) Links.Add(new BarItemLink(item));
            OnChanged();
        }
    }

    /// <summary>
    /// The DevExpress BarManager also owns bars, docking and the item collection. This stub only
    /// hands out item ids, counting up from 1 for each manager.
    /// </summary>
    public class BarManager
    {
        private int lastId;
        public int GetNewItemId() { return ++lastId; }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonBarManager : BarManager
    {
    }

    public class RibbonPageGroupItemLinkCollection : BarItemLinkCollection
    {
    }

    public class RibbonPageGroup
    {
        private bool visible = true;
        public RibbonPageGroup() : this(string.Empty) { }
        public RibbonPageGroup(string text)
        {
            Text = text;
            ItemLinks = new RibbonPageGroupItemLinkCollection();
            ItemLinks.Changed += (s, e) => OnChanged();
        }
        internal event EventHandler Changed;
        public string Text { get; set; }
        public string Name { get; set; }
        public bool Visible { get { return visible; } set { visible = value; OnChanged(); } }
        public RibbonPageGroupItemLinkCollection ItemLinks { get; private set; }
        internal void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class RibbonPageGroupCollection
    {
        internal readonly List<RibbonPageGroup> Groups = new List<RibbonPageGroup>();
        internal event EventHandler Changed;
        public void Add(RibbonPageGroup group)
        {
            Groups.Add(group);
            group.Changed += (s, e) => OnChanged();
            OnChanged();
        }
        public RibbonPageGroup this[int index] { get { return Groups[index]; } }
        public int Count { get { return Groups.Count; } }
        private void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class RibbonPage
    {
        public RibbonPage() : this(string.Empty) { }
        public RibbonPage(string text)
        {
            Text = text;
            Groups = new RibbonPageGroupCollection();
        }
        public string Text { get; set; }
        public RibbonPageGroupCollection Groups { get; private set; }
    }

    public class RibbonPageCollection
    {
        internal readonly List<RibbonPage> Pages = new List<RibbonPage>();
        internal event EventHandler Changed;
        public void Add(RibbonPage page) { Insert(Pages.Count, page); }
        public void Insert(int index, RibbonPage page)
        {
            Pages.Insert(index, page);
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        public RibbonPage this[int index] { get { return Pages[index]; } }
        public int Count { get { return Pages.Count; } }
    }

    public class RibbonBarItems
    {
        private readonly RibbonControl ribbon;
        internal RibbonBarItems(RibbonControl ribbon) { this.ribbon = ribbon; }

        internal readonly List<BarItem> Items = new List<BarItem>();

        private T AddItem<T>(T item, string caption) where T : BarItem
        {
            item.Caption = caption;
            item.Id = ribbon.Manager.GetNewItemId();
            Items.Add(item);
            return item;
        }

        public BarButtonItem CreateButton(string caption) { return AddItem(new BarButtonItem(), caption); }

        public BarCheckItem CreateCheckItem(string caption, bool check)
        {
            BarCheckItem item = AddItem(new BarCheckItem(), caption);
            item.Checked = check;
            return item;
        }

        public BarSubItem CreateMenu(string caption, params BarItem[] items)
        {
            BarSubItem item = AddItem(new BarSubItem(), caption);
            item.Items.AddRange(items);
            return item;
        }

        public PopupMenu CreatePopupMenu(BarItem[] items)
        {
            PopupMenu menu = new PopupMenu();
            menu.Items.AddRange(items);
            return menu;
        }

        public BarButtonItem CreateSplitButton(string caption, PopupMenu popupMenu)
        {
            BarButtonItem item = AddItem(new BarButtonItem(), caption);
            item.DropDown = popupMenu;
            return item;
        }
    }
}
