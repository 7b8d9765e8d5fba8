// Stand-in for DevExpress (DevExpress.XtraEditors.TextEdit, ComboBoxEdit, CheckEdit): the real DevExpress WinForms suite can't be had here.
// Each editor is the WinForms control that does the same work (TextBox, owner-drawn ComboBox, CheckBox); its Properties
// (the repository item) are copied onto that control whenever they change.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public partial class TextEdit : TextBox
    {
        public TextEdit()
        {
            AutoSize = false;          // the designer's Size holds, as for a DevExpress editor
            Properties.PropertiesChanged += ApplyProperties;
        }

        public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();

        /// <summary>
        /// Reading gives Text, so it is always a string in this stub: setting 5 reads back "5", and
        /// setting null reads back "". In DevExpress the editor keeps the object it was given.
        /// </summary>
        public object EditValue
        {
            get { return Text; }
            set { Text = value == null ? string.Empty : Convert.ToString(value); }
        }

        private void ApplyProperties()
        {
            Properties.Appearance.ApplyTo(this);
            BorderStyle = Properties.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : BorderStyle.Fixed3D;
            // A MaxLength of 0 caps the text at 32767 characters here, whereas DevExpress treats 0
            // as no limit.
            MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
            PasswordChar = Properties.PasswordChar;
        }

        protected override void OnParentChanged(EventArgs e) { base.OnParentChanged(e); ApplyProperties(); }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public partial class ListBoxDrawItemEventArgs : EventArgs
    {
        private readonly ComboBox _owner;
        private readonly DrawItemEventArgs _e;
        private bool _drawn;

        internal ListBoxDrawItemEventArgs(ComboBox owner, DrawItemEventArgs e)
        {
            _owner = owner;
            _e = e;
            Appearance.Font = e.Font;
        }

        public int Index { get { return _e.Index; } }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool Handled { get; set; }

        // Paints the item with Appearance; an empty colour means the list's own colour.
        public void DefaultDraw()
        {
            if (_drawn) return;
            _drawn = true;
            bool selected = (_e.State & DrawItemState.Selected) != 0;
            Color back = !Appearance.BackColor.IsEmpty && Appearance.BackColor.A == 255 ? Appearance.BackColor
                       : selected ? SystemColors.Highlight : _owner.BackColor;
            Color fore = !Appearance.ForeColor.IsEmpty ? Appearance.ForeColor
                       : selected ? SystemColors.HighlightText : _owner.ForeColor;
            using (var b = new SolidBrush(back)) _e.Graphics.FillRectangle(b, _e.Bounds);
            string text = _e.Index >= 0 && _e.Index < _owner.Items.Count ? _owner.GetItemText(_owner.Items[_e.Index]) : _owner.Text;
            TextRenderer.DrawText(_e.Graphics, text, Appearance.Font ?? _owner.Font, _e.Bounds, fore,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
        }
    }

    public partial class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            Properties.PropertiesChanged += ApplyProperties;
            ApplyProperties();
        }

        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();

        private void ApplyProperties()
        {
            Properties.Appearance.ApplyTo(this);
            if (ItemHeight != Font.Height + 2) ItemHeight = Font.Height + 2;
            ComboBoxStyle style = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            if (DropDownStyle != style) DropDownStyle = style;
            FlatStyle flat = Properties.BorderStyle == BorderStyles.NoBorder || Properties.LookAndFeel.IsFlat ? FlatStyle.Flat : FlatStyle.Standard;
            if (FlatStyle != flat) FlatStyle = flat;
            MaxLength = Properties.MaxLength;
            if (!SameItems())
            {
                int selected = SelectedIndex;
                BeginUpdate();
                Items.Clear();
                foreach (object o in Properties.Items) Items.Add(o);
                EndUpdate();
                if (selected >= 0 && selected < Items.Count) SelectedIndex = selected;
            }
        }

        private bool SameItems()
        {
            if (Items.Count != Properties.Items.Count) return false;
            for (int i = 0; i < Items.Count; i++)
                if (!Equals(Items[i], Properties.Items[i])) return false;
            return true;
        }

        protected override void OnParentChanged(EventArgs e) { base.OnParentChanged(e); ApplyProperties(); }
        protected override void OnParentBackColorChanged(EventArgs e) { base.OnParentBackColorChanged(e); ApplyProperties(); }

        // The closed box paints its value by default; the items of the drop-down go through Properties.DrawItem first.
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            var args = new ListBoxDrawItemEventArgs(this, e);
            if ((e.State & DrawItemState.ComboBoxEdit) == 0 && e.Index >= 0)
                Properties.RaiseDrawItem(this, args);
            if (!args.Handled) args.DefaultDraw();
        }
    }

    public partial class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties.PropertiesChanged += ApplyProperties;
            ApplyProperties();
        }

        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();

        public object EditValue
        {
            get { return Checked; }
            set { Checked = value is bool && (bool)value; }
        }

        private void ApplyProperties()
        {
            Properties.Appearance.ApplyTo(this);
            Text = Properties.Caption;
            FlatStyle = Properties.LookAndFeel.IsFlat ? FlatStyle.Flat : FlatStyle.Standard;
        }
    }
}
