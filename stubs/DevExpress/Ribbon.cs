// Stand-in for the DevExpress ribbon control and ribbon form (DevExpress.XtraBars.Ribbon), which no registry serves.
// Written from the callers in CyvaTra only. The ribbon is a TabControl: one tab per page, holding a ToolStrip
// where each visible group shows its caption and its visible items; clicking an item raises its ItemClick.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : XtraForm
    {
        public RibbonControl Ribbon { get; internal set; }

        // Windows keeps a form within the screen; Mono does not, so a form designed larger puts the ribbon's right part off screen.
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            base.SetBoundsCore(x, y, Math.Min(width, screen.Width), Math.Min(height, screen.Height), specified);
        }
    }

    public class RibbonControl : Control
    {
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly HashSet<BarItem> watched = new HashSet<BarItem>();
        private bool rebuildPending;
        private RibbonPage selectedPage;

        public RibbonControl()
        {
            Manager = new RibbonBarManager();
            Items = new RibbonBarItems(this);
            Pages = new RibbonPageCollection();
            Pages.Changed += (s, e) => ScheduleRebuild();
            Height = 110;
            Controls.Add(tabs);
            tabs.SelectedIndexChanged += (s, e) =>
            {
                if (tabs.SelectedTab != null) selectedPage = tabs.SelectedTab.Tag as RibbonPage;
            };
        }

        public RibbonBarItems Items { get; private set; }
        public RibbonBarManager Manager { get; private set; }
        public RibbonPageCollection Pages { get; private set; }
        /// <summary>
        /// The value is stored but nothing here reads it. The ribbon never shows an application
        /// button, whereas the DevExpress ribbon shows or hides one by this value.
        /// </summary>
        public DefaultBoolean ShowApplicationButton { get; set; }
        /// <summary>
        /// The value is stored but never read, so no customize item appears for any value, unlike
        /// the DevExpress ribbon.
        /// </summary>
        public bool ShowToolbarCustomizeItem { get; set; } = true;
        /// <summary>The small images (a DPIAwareImageCollection) that ImageIndex refers to.</summary>
        public object Images { get; set; }
        /// <summary>The large images (a DPIAwareImageCollection) that LargeImageIndex refers to.</summary>
        public object LargeImages { get; set; }
        public event EventHandler MinimizedChanged;

        public RibbonPage SelectedPage
        {
            get { return selectedPage ?? (Pages.Count > 0 ? Pages[0] : null); }
            set
            {
                selectedPage = value;
                RebuildNow();
            }
        }

        public RibbonPageGroup GetGroupByName(string name)
        {
            return Pages.Pages.SelectMany(p => p.Groups.Groups).FirstOrDefault(g => g.Name == name);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RebuildNow();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            EventHandler handler = MinimizedChanged;
            // This fires on every size change that leaves the ribbon under 40 pixels high, so it
            // may fire several times in a row. There is no Minimized state to toggle, unlike the
            // DevExpress ribbon, which raises the event when that state changes.
            if (handler != null && Height < 40) handler(this, EventArgs.Empty);
        }

        private void ScheduleRebuild()
        {
            if (rebuildPending || !IsHandleCreated) return;
            rebuildPending = true;
            BeginInvoke((Action)RebuildNow);
        }

        /// <summary>Lays the pages, groups and items out again.</summary>
        internal void RebuildNow()
        {
            rebuildPending = false;
            RibbonPage keep = selectedPage;
            tabs.SuspendLayout();
            List<TabPage> old = tabs.TabPages.Cast<TabPage>().ToList();
            tabs.TabPages.Clear();
            foreach (TabPage tab in old) tab.Dispose();
            foreach (RibbonPage page in Pages.Pages)
            {
                WatchPage(page);
                TabPage tab = new TabPage(page.Text) { Tag = page };
                ToolStrip strip = new ToolStrip
                {
                    Dock = DockStyle.Fill,
                    GripStyle = ToolStripGripStyle.Hidden,
                    ImageScalingSize = new Size(32, 32),
                    LayoutStyle = ToolStripLayoutStyle.Flow,
                };
                foreach (RibbonPageGroup group in page.Groups.Groups)
                {
                    if (!group.Visible) continue;
                    if (strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                    strip.Items.Add(new ToolStripLabel(group.Text) { Font = new Font(Font, FontStyle.Bold) });
                    foreach (BarItemLink link in group.ItemLinks.Links)
                        if (link.Visible) strip.Items.Add(CreateToolItem(link.Item, link));
                }
                tab.Controls.Add(strip);
                tabs.TabPages.Add(tab);
            }
            selectedPage = keep;
            if (keep != null)
                foreach (TabPage tab in tabs.TabPages)
                    if (tab.Tag == keep) tabs.SelectedTab = tab;
            tabs.ResumeLayout();
        }

        private void WatchPage(RibbonPage page)
        {
            page.Groups.Changed -= Page_Changed;
            page.Groups.Changed += Page_Changed;
        }

        private void Page_Changed(object sender, EventArgs e) { ScheduleRebuild(); }

        private void Watch(BarItem item)
        {
            if (watched.Add(item)) item.Changed += (s, e) => ScheduleRebuild();
        }

        private Image GetImage(BarItem item)
        {
            if (item.ImageOptions.LargeImage != null) return item.ImageOptions.LargeImage;
            if (item.ImageOptions.Image != null) return item.ImageOptions.Image;
            DPIAwareImageCollection large = LargeImages as DPIAwareImageCollection;
            if (large != null && item.LargeImageIndex >= 0) return large.GetImage(item.LargeImageIndex);
            DPIAwareImageCollection small = Images as DPIAwareImageCollection;
            return small == null ? null : small.GetImage(item.ImageIndex);
        }

        /// <summary>The ToolStrip counterpart of a bar item.</summary>
        private ToolStripItem CreateToolItem(BarItem item, BarItemLink link)
        {
            Watch(item);
            ToolStripItem tool;
            BarSubItem sub = item as BarSubItem;
            BarButtonItem button = item as BarButtonItem;
            BarCheckItem check = item as BarCheckItem;
            BarEditItem edit = item as BarEditItem;
            if (sub != null)
            {
                ToolStripDropDownButton drop = new ToolStripDropDownButton(item.Caption);
                foreach (BarItem child in sub.Items) drop.DropDownItems.Add(CreateMenuItem(child));
                tool = drop;
            }
            else if (button != null && button.DropDown != null)
            {
                ToolStripSplitButton split = new ToolStripSplitButton(item.Caption);
                foreach (BarItem child in button.DropDown.Items) split.DropDownItems.Add(CreateMenuItem(child));
                split.ButtonClick += (s, e) => item.PerformClick(link);
                tool = split;
            }
            else if (edit != null)
            {
                BaseEdit editor = edit.Edit.CreateEditor();
                editor.EditValue = edit.EditValue;
                editor.Width = edit.EditWidth;
                ComboBoxEdit combo = editor as ComboBoxEdit;
                if (combo != null) combo.ValueEdited += (s, e) => edit.SetEditValueFromEditor(combo.EditValue);
                TextEdit text = editor as TextEdit;
                if (text != null) text.ValueEdited += (s, e) => edit.SetEditValueFromEditor(text.EditValue);
                tool = new ToolStripControlHost(editor) { AutoSize = false, Width = edit.EditWidth };
                // Mono's finalizer of an undisposed host disposes the editor at process exit, after its fonts are gone.
                GC.SuppressFinalize(tool);
            }
            else
            {
                ToolStripButton plain = new ToolStripButton(item.Caption);
                if (check != null)
                {
                    plain.Checked = check.Checked;
                    plain.Click += (s, e) => { check.Checked = !check.Checked; item.PerformClick(link); };
                }
                else
                {
                    plain.Click += (s, e) => item.PerformClick(link);
                }
                tool = plain;
            }
            tool.Enabled = item.Enabled;
            tool.ToolTipText = item.Hint;
            Image image = GetImage(item);
            // An item shown by its icon alone keeps its hint as text while the icon is missing.
            if (image == null && string.IsNullOrEmpty(item.Caption)) tool.Text = item.Hint;
            // A hosted editor never shows the item's image. A button shows it above its caption,
            // and every image is scaled to 32 by 32 whether it came from the small or the large
            // collection.
            if (image != null && !(tool is ToolStripControlHost))
            {
                tool.Image = image;
                tool.TextImageRelation = TextImageRelation.ImageAboveText;
            }
            return tool;
        }

        private ToolStripItem CreateMenuItem(BarItem item)
        {
            Watch(item);
            ToolStripMenuItem menu = new ToolStripMenuItem(item.Caption) { Enabled = item.Enabled, ToolTipText = item.Hint };
            BarSubItem sub = item as BarSubItem;
            BarButtonItem button = item as BarButtonItem;
            if (sub != null)
                foreach (BarItem child in sub.Items) menu.DropDownItems.Add(CreateMenuItem(child));
            else if (button != null && button.DropDown != null)
                foreach (BarItem child in button.DropDown.Items) menu.DropDownItems.Add(CreateMenuItem(child));
            else
                menu.Click += (s, e) => item.PerformClick();
            BarCheckItem check = item as BarCheckItem;
            if (check != null) menu.Checked = check.Checked;
            return menu;
        }
    }
}
