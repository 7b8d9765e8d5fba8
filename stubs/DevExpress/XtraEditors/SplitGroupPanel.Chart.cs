// Stand-in for DevExpress (DevExpress.XtraEditors.SplitGroupPanel: ShowCaption): the real DevExpress WinForms suite can't be had here.
namespace DevExpress.XtraEditors
{
    public partial class SplitGroupPanel
    {
        // No caption is drawn by the stand-in; kept for the code that turns it off.
        public bool ShowCaption { get; set; }
    }
}
