// Stand-in for DevExpress (DevExpress.Data.ColumnSortOrder): the real DevExpress WinForms suite can't be had here.
namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}
