// Stand-in for DevExpress (DevExpress.XtraEditors.TextEdit: IsEditorActive): the real DevExpress WinForms suite can't be had here.
namespace DevExpress.XtraEditors
{
    public partial class TextEdit
    {
        // The user is editing: the box has the focus.
        public bool IsEditorActive { get { return Focused; } }
    }
}
