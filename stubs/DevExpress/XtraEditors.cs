// Stand-in for DevExpress.XtraEditors (editors, forms, message box), which no registry serves.
// Written from the callers in CyvaTra only: each editor is its WinForms counterpart.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class FormIconOptions
    {
        private readonly Form form;
        internal FormIconOptions(Form form) { this.form = form; }
        public Icon Icon { get { return form.Icon; } set { if (value != null) form.Icon = value; } }
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            Appearance = new AppearanceObject();
            IconOptions = new FormIconOptions(this);
        }
        public AppearanceObject Appearance { get; private set; }
        public FormIconOptions IconOptions { get; private set; }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Shows the plain WinForms message box, while DevExpress draws its own skinned dialog.
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }

    /// <summary>An editor control; EditValue is the value it edits.</summary>
    public class BaseEdit : Control
    {
        public virtual object EditValue { get; set; }
    }

    /// <summary>A combo box editor, the control a RepositoryItemComboBox shows.</summary>
    public class ComboBoxEdit : BaseEdit
    {
        private readonly ComboBox combo = new ComboBox();
        private bool loading;

        public ComboBoxEdit() : this(new RepositoryItemComboBox()) { }

        internal ComboBoxEdit(RepositoryItemComboBox properties)
        {
            Properties = properties;
            combo.Dock = DockStyle.Fill;
            combo.DropDownStyle = ComboBoxStyle.DropDown;
            Height = combo.PreferredHeight;
            Controls.Add(combo);
            loading = true;
            combo.Items.AddRange(properties.Items.ToArray());
            loading = false;
            properties.Items.Added += items =>
            {
                loading = true;
                combo.Items.AddRange(items);
                loading = false;
            };
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (loading) return;
                Properties.RaiseSelectedIndexChanged(this);
                Properties.RaiseEditValueChanged(this);
            };
            // Each Validated raises EditValueChanged even when the text did not change, while
            // DevExpress raises it only when the value changes.
            combo.Validated += (s, e) => { if (!loading) Properties.RaiseEditValueChanged(this); };
        }

        internal event EventHandler ValueEdited
        {
            add { combo.TextChanged += value; }
            remove { combo.TextChanged -= value; }
        }

        public RepositoryItemComboBox Properties { get; private set; }
        public int SelectedIndex { get { return combo.SelectedIndex; } set { combo.SelectedIndex = value; } }
        public override object EditValue
        {
            // EditValue is always the typed or chosen text, a string, while in DevExpress it is
            // the selected item object itself.
            get { return combo.Text; }
            set
            {
                // Setting EditValue from code raises no EditValueChanged here, because the loading
                // flag masks the handlers, while DevExpress raises it for such changes too.
                loading = true;
                combo.Text = value == null ? string.Empty : value.ToString();
                loading = false;
            }
        }
        public void ClosePopup() { combo.DroppedDown = false; }
    }

    /// <summary>A text editor, the control a RepositoryItemTextEdit shows.</summary>
    internal class TextEdit : BaseEdit
    {
        private readonly TextBox box = new TextBox();
        public TextEdit()
        {
            box.Dock = DockStyle.Fill;
            Height = box.PreferredHeight;
            Controls.Add(box);
        }
        internal event EventHandler ValueEdited
        {
            add { box.TextChanged += value; }
            remove { box.TextChanged -= value; }
        }
        public override object EditValue { get { return box.Text; } set { box.Text = value == null ? string.Empty : value.ToString(); } }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class ComboBoxItemCollection
    {
        private readonly List<object> items = new List<object>();
        internal event Action<object[]> Added;
        public void AddRange(object[] items)
        {
            this.items.AddRange(items);
            Action<object[]> handler = Added;
            if (handler != null) handler(items);
        }
        public object this[int index] { get { return items[index]; } }
        public int Count { get { return items.Count; } }
        internal object[] ToArray() { return items.ToArray(); }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of an editor shown inside a bar item; CreateEditor makes the editor control.</summary>
    public abstract class RepositoryItem
    {
        internal abstract BaseEdit CreateEditor();
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        internal override BaseEdit CreateEditor() { return new TextEdit(); }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        public RepositoryItemComboBox() { Items = new ComboBoxItemCollection(); }
        public ComboBoxItemCollection Items { get; private set; }
        public event EventHandler EditValueChanged;
        public event EventHandler SelectedIndexChanged;

        internal void RaiseEditValueChanged(object editor)
        {
            EventHandler handler = EditValueChanged;
            if (handler != null) handler(editor, EventArgs.Empty);
        }
        internal void RaiseSelectedIndexChanged(object editor)
        {
            EventHandler handler = SelectedIndexChanged;
            if (handler != null) handler(editor, EventArgs.Empty);
        }
        internal override BaseEdit CreateEditor() { return new ComboBoxEdit(this); }
    }
}
