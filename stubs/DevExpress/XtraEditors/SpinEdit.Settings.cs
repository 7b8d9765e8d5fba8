// Stand-in for DevExpress (RepositoryItemTextEdit.Mask, ComboBoxEdit.EditValue): the real DevExpress WinForms suite can't be had here.
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItemTextEdit
    {
        public MaskProperties Mask { get; } = new MaskProperties();
    }

}

namespace DevExpress.XtraEditors
{
    public partial class ComboBoxEdit
    {
        // The selected item (or the typed text when the box is editable); setting it selects the equal item.
        public object EditValue
        {
            get { return SelectedIndex >= 0 ? SelectedItem : Text; }
            set
            {
                int i = value == null ? -1 : Items.IndexOf(value);
                if (i >= 0) SelectedIndex = i;
                else if (DropDownStyle == ComboBoxStyle.DropDown) Text = Convert.ToString(value);
                else
                {   // items not there yet (the designer sets EditValue before Items): select it once they come
                    SelectedIndex = -1;
                    Action pending = null;
                    pending = () => { int k = Items.IndexOf(value); if (k < 0) return; Properties.PropertiesChanged -= pending; SelectedIndex = k; };
                    Properties.PropertiesChanged += pending;
                }
            }
        }
    }
}

