// Stand-in for DevExpress (DevExpress.XtraEditors.ListBoxControl.Appearance, PictureEdit, CheckEdit radio groups): the real DevExpress WinForms suite can't be had here.
// PictureEdit is a PictureBox.
// CheckEdits of one parent with the same Properties.RadioGroupIndex (>= 0) act as radio buttons: checking one unchecks the others.
using System;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public partial class ListBoxControl
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public partial class PictureEdit : PictureBox
    {
    }

    public partial class CheckEdit
    {
        protected override void OnCheckedChanged(EventArgs e)
        {
            if (Checked && Properties.RadioGroupIndex >= 0 && Parent != null)
                foreach (Control c in Parent.Controls)
                    if (c != this && c is CheckEdit other && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex) other.Checked = false;
            base.OnCheckedChanged(e);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItemCheckEdit
    {
        public int RadioGroupIndex { get; set; } = -1;
    }
}

namespace DevExpress.Utils
{
    // Mouse event data of DevExpress controls; GetMouseArgs turns any event data into one (plain EventArgs: the mouse now).
    public partial class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }

        public bool Handled { get; set; }

        public static DXMouseEventArgs GetMouseArgs(Control control, EventArgs e)
        {
            if (e is DXMouseEventArgs dx) return dx;
            if (e is MouseEventArgs m) return new DXMouseEventArgs(m.Button, m.Clicks, m.X, m.Y, m.Delta);
            var p = control.PointToClient(Control.MousePosition);
            return new DXMouseEventArgs(Control.MouseButtons, 0, p.X, p.Y, 0);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    // Grid cell editors the holdings window names; the stand-in grid edits cells as text.
    public partial class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
    }

    public partial class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum CheckBoxStyle { Default, CheckBox, Radio }

    public partial class CheckBoxOptions
    {
        public CheckBoxStyle Style { get; set; }
    }

    public partial class EditorButtonImageOptions
    {
        public System.Drawing.Image Image { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItemCheckEdit
    {
        public bool AutoWidth { get; set; }
        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();
    }

    public partial class RepositoryItemButtonEdit
    {
        public TextEditStyles TextEditStyle { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    public partial class SidePanel
    {
        public int BorderThickness { get; set; }
        public bool AllowResize { get; set; } = true;
    }

    public partial class LabelControl
    {
        public new BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Style3D; }
            set { base.BorderStyle = value == BorderStyles.NoBorder || value == BorderStyles.Default ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
    }

    public static partial class XtraMessageBox
    {
        /// <summary>
        /// These overloads open the plain WinForms MessageBox, whereas DevExpress XtraMessageBox
        /// shows its own dialog drawn in the application's skin.
        /// </summary>
        public static DialogResult Show(string text) { return MessageBox.Show(text); }
        public static DialogResult Show(string text, string caption) { return MessageBox.Show(text, caption); }
    }
}
