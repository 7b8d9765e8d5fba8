// Stand-in for DevExpress (DevExpress.Data.Filtering.FilterCondition): the real DevExpress WinForms suite can't be had here.
// Kept for the code that sets it (the find panel's match rule); the stand-in grid has no find panel.
namespace DevExpress.Data.Filtering
{
    public enum FilterCondition { Default, Contains, StartsWith, Like, Equals }
}
