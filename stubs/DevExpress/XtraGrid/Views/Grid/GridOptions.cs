// Stand-in for DevExpress (DevExpress.XtraGrid.Views.Grid option classes and appearances of a GridView): the real DevExpress WinForms suite can't be had here.
// Every option that changes what is shown tells the view, which re-applies it to its DataGridView.
using System;
using DevExpress.Data.Filtering;
using DevExpress.Utils;

namespace DevExpress.XtraGrid.Views.Grid
{
    public abstract class GridOptionsBase
    {
        internal event Action Changed;

        protected void Set<T>(ref T field, T value)
        {
            field = value;
            Changed?.Invoke();
        }
    }

    public partial class GridOptionsBehavior : GridOptionsBase
    {
        private bool _editable = true, _readOnly;
        private DefaultBoolean _allowAddRows = DefaultBoolean.Default, _allowDeleteRows = DefaultBoolean.Default;
        private EditorShowMode _editorShowMode;

        public bool Editable { get { return _editable; } set { Set(ref _editable, value); } }
        public bool ReadOnly { get { return _readOnly; } set { Set(ref _readOnly, value); } }
        public DefaultBoolean AllowAddRows { get { return _allowAddRows; } set { Set(ref _allowAddRows, value); } }
        public DefaultBoolean AllowDeleteRows { get { return _allowDeleteRows; } set { Set(ref _allowDeleteRows, value); } }
        public EditorShowMode EditorShowMode { get { return _editorShowMode; } set { Set(ref _editorShowMode, value); } }
    }

    public partial class GridOptionsView : GridOptionsBase
    {
        private bool _showAutoFilterRow, _showColumnHeaders = true, _showGroupPanel = true, _showIndicator = true, _columnAutoWidth = true;

        public bool ShowAutoFilterRow { get { return _showAutoFilterRow; } set { Set(ref _showAutoFilterRow, value); } }
        public bool ShowColumnHeaders { get { return _showColumnHeaders; } set { Set(ref _showColumnHeaders, value); } }
        // There is no group panel (nor grouping) in the stand-in: kept for the code that hides it.
        public bool ShowGroupPanel { get { return _showGroupPanel; } set { Set(ref _showGroupPanel, value); } }
        public bool ShowIndicator { get { return _showIndicator; } set { Set(ref _showIndicator, value); } }
        public bool ColumnAutoWidth { get { return _columnAutoWidth; } set { Set(ref _columnAutoWidth, value); } }
    }

    public partial class GridOptionsSelection : GridOptionsBase
    {
        private bool _focusedCell = true, _focusedRow = true, _hideSelection = true;

        public bool EnableAppearanceFocusedCell { get { return _focusedCell; } set { Set(ref _focusedCell, value); } }
        public bool EnableAppearanceFocusedRow { get { return _focusedRow; } set { Set(ref _focusedRow, value); } }
        public bool EnableAppearanceHideSelection { get { return _hideSelection; } set { Set(ref _hideSelection, value); } }
    }

    // Kept for the code that sets them: the stand-in has no filter editor, MRU lists or filter popups.
    public partial class GridOptionsFilter : GridOptionsBase
    {
        public bool AllowColumnMRUFilterList { get; set; } = true;
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowFilterIncrementalSearch { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
        public bool ShowAllTableValuesInCheckedFilterPopup { get; set; } = true;
    }

    // Kept: no master-detail views in the stand-in.
    public partial class GridOptionsDetail : GridOptionsBase
    {
        public bool EnableMasterViewMode { get; set; } = true;
    }

    // Kept: no find panel in the stand-in.
    public partial class GridOptionsFind : GridOptionsBase
    {
        public FilterCondition Condition { get; set; }
    }

    public partial class GridViewAppearances
    {
        internal event Action Changed;

        public GridViewAppearances()
        {
            foreach (AppearanceObject a in new[] { Row, HeaderPanel, FocusedRow, HideSelectionRow, SelectedRow, Empty })
                a.Changed += (s, e) => Changed?.Invoke();
        }

        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
    }
}
