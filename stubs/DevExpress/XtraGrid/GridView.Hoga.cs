// Stand-in for DevExpress (DevExpress.XtraGrid: GridView top row, visible-row/cell geometry (view info), display-text and
// custom-draw events, row click, GridControl.PaintEx, GridCell): the real DevExpress WinForms suite can't be had here.
// Geometry comes from the DataGridView the view drives: cell bounds are its display rectangles (GridControl coordinates,
// the DataGridView fills the GridControl). The extra events hook that DataGridView when they are first subscribed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    // Paint data of GridControl.PaintEx: drawn over the grid after it has painted itself.
    public partial class PaintExEventArgs : EventArgs
    {
        public PaintExEventArgs(Graphics g) { Cache = new GraphicsCache(g); }
        public GraphicsCache Cache { get; }
    }

    public delegate void PaintExEventHandler(object sender, PaintExEventArgs e);

    public partial class GraphicsCache
    {
        public GraphicsCache(Graphics g) { Graphics = g; }
        public Graphics Graphics { get; }
        public void DrawRectangle(Pen pen, Rectangle r) { Graphics.DrawRectangle(pen, r); }
        public void DrawLine(Pen pen, Point p1, Point p2) { Graphics.DrawLine(pen, p1, p2); }
        public void DrawString(string s, Font font, Brush brush, Rectangle r) { Graphics.DrawString(s, font, brush, r); }
        public void DrawString(string s, Font font, Brush brush, Rectangle r, StringFormat format) { Graphics.DrawString(s, font, brush, r, format); }
    }

    public partial class GridControl
    {
        private PaintExEventHandler _paintEx;

        public event PaintExEventHandler PaintEx
        {
            add
            {
                if (_paintEx == null) Surface.Paint += (s, e) => _paintEx?.Invoke(this, new PaintExEventArgs(e.Graphics));
                _paintEx += value;
            }
            remove { _paintEx -= value; }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public partial class GridCell
    {
        public GridCell(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
    }

    public partial class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, int listSourceRowIndex, object value, string displayText)
        {
            Column = column; ListSourceRowIndex = listSourceRowIndex; Value = value; DisplayText = displayText;
        }
        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public partial class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(Graphics g, Rectangle bounds, int rowHandle, GridColumn column, object cellValue, string displayText)
        {
            Cache = new GraphicsCache(g); Bounds = bounds; RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText;
        }
        public GraphicsCache Cache { get; }
        public Rectangle Bounds { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public partial class BaseView
    {
        /// <summary>
        /// Any view other than GridView gets null here, whereas in DevExpress every view returns
        /// its view info.
        /// </summary>
        public virtual BaseViewInfo GetViewInfo() { return null; }
    }

    public partial class BaseViewInfo
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public partial class GridRowInfo
    {
        public int RowHandle { get; internal set; }
        public Rectangle Bounds { get; internal set; }
    }

    public partial class GridColumnInfoArgs
    {
        public GridColumn Column { get; internal set; }
        public Rectangle Bounds { get; internal set; }
    }

    public partial class GridColumnsInfo : List<GridColumnInfoArgs>
    {
        public GridColumnInfoArgs this[GridColumn column] { get { return this.FirstOrDefault(c => c.Column == column); } }
    }

    public partial class GridCellInfo
    {
        public GridColumn Column { get; internal set; }
        public int RowHandle { get; internal set; }
        public Rectangle Bounds { get; internal set; }
    }

    // What the view shows now: the rows on screen (top to bottom), the column headers and the data area.
    public partial class GridViewInfo : BaseViewInfo
    {
        private readonly GridView _view;
        internal GridViewInfo(GridView view) { _view = view; }

        public List<GridRowInfo> RowsInfo { get; } = new List<GridRowInfo>();
        public GridColumnsInfo ColumnsInfo { get; } = new GridColumnsInfo();
        public Rectangle Bounds { get; internal set; }

        public GridCellInfo GetGridCellInfo(int rowHandle, GridColumn column)
        {
            Rectangle r = _view.CellBounds(rowHandle, column);
            return r.IsEmpty ? null : new GridCellInfo { RowHandle = rowHandle, Column = column, Bounds = r };
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum RowVisibleState { Hidden, Visible, Partially }

    public partial class RowClickEventArgs : MouseEventArgs
    {
        public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public bool Handled { get; set; }
    }

    public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

    public partial class GridView
    {
        private DataGridView _hogaHooked;
        private EventHandler _topRowChanged;
        private CustomColumnDisplayTextEventHandler _customColumnDisplayText;
        private RowCellCustomDrawEventHandler _customDrawCell;
        private RowClickEventHandler _rowClick;
        private int _lastTopRow = -1;

        public event EventHandler TopRowChanged { add { HookExtra(); _topRowChanged += value; } remove { _topRowChanged -= value; } }
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText { add { HookExtra(); _customColumnDisplayText += value; } remove { _customColumnDisplayText -= value; } }
        public event RowCellCustomDrawEventHandler CustomDrawCell { add { HookExtra(); _customDrawCell += value; } remove { _customDrawCell -= value; } }
        public event RowClickEventHandler RowClick { add { HookExtra(); _rowClick += value; } remove { _rowClick -= value; } }

        // The first data row shown at the top of the data area.
        public int TopRowIndex
        {
            get { return _hooked == null ? 0 : Math.Max(0, HandleOf(((GridSurface)_hooked).TopRow)); }
            set
            {
                if (_hooked == null || _rows.Count == 0) return;
                int r = DgvRowOf(Math.Max(0, Math.Min(value, _rows.Count - 1)));
                try { if (r >= 0 && ((GridSurface)_hooked).TopRow != r) ((GridSurface)_hooked).TopRow = r; }
                catch (InvalidOperationException) { }
                TopRowMoved();
            }
        }

        private void TopRowMoved()
        {
            int top = TopRowIndex;
            if (top == _lastTopRow) return;
            _lastTopRow = top;
            _topRowChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<GridColumn> VisibleColumns { get { return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); } }

        public void Focus() { _hooked?.Focus(); }

        public void InvalidateRect(Rectangle r) { _hooked?.Invalidate(r); }

        public RowVisibleState IsRowVisible(int rowHandle)
        {
            int r = DgvRowOf(rowHandle);
            if (_hooked == null || r < 0 || r >= _hooked.RowCount) return RowVisibleState.Hidden;
            int first = ((GridSurface)_hooked).TopRow;     // rows from the top row down to the client height (Mono doesn't cut them)
            return r < first || r >= first + _hooked.DisplayedRowCount(true) ? RowVisibleState.Hidden
                : r < first + _hooked.DisplayedRowCount(false) ? RowVisibleState.Visible : RowVisibleState.Partially;
        }

        public override BaseViewInfo GetViewInfo()
        {
            var info = new GridViewInfo(this);
            DataGridView g = _hooked;
            if (g == null) return info;
            info.Bounds = new Rectangle(g.Left, g.Top, g.Width, g.Height);
            int first = Math.Max(0, ((GridSurface)g).TopRow), shown = g.DisplayedRowCount(true);   // only the rows inside the client height
            for (int r = first; r < g.RowCount && r < first + shown; r++)
            {
                Rectangle rr = g.GetRowDisplayRectangle(r, true);
                if (rr.Height == 0) break;
                int h = HandleOf(r);
                if (h >= 0) info.RowsInfo.Add(new GridRowInfo { RowHandle = h, Bounds = Offset(rr) });
            }
            foreach (DataGridViewColumn dc in g.Columns)
                info.ColumnsInfo.Add(new GridColumnInfoArgs { Column = dc.Tag as GridColumn, Bounds = Offset(g.GetCellDisplayRectangle(dc.Index, -1, false)) });
            return info;
        }

        internal Rectangle CellBounds(int rowHandle, GridColumn column)
        {
            int r = DgvRowOf(rowHandle), c = ColumnIndexOf(column);
            if (_hooked == null || r < 0 || c < 0 || r >= _hooked.RowCount) return Rectangle.Empty;
            if (IsRowVisible(rowHandle) == RowVisibleState.Hidden) return Rectangle.Empty;   // a row not shown has no cell on screen (Mono would give one)
            Rectangle b = _hooked.GetCellDisplayRectangle(c, r, false);
            return b.IsEmpty ? b : Offset(b);
        }

        private Rectangle Offset(Rectangle r) { r.Offset(_hooked.Left, _hooked.Top); return r; }

        private int ColumnIndexOf(GridColumn column)
        {
            if (_hooked == null || column == null) return -1;
            foreach (DataGridViewColumn dc in _hooked.Columns) if (dc.Tag == column) return dc.Index;
            return -1;
        }

        private void HookExtra()
        {
            DataGridView g = _hooked;
            if (g == null || _hogaHooked == g) return;
            _hogaHooked = g;
            // Setting ScrollBars to None here removes the horizontal scroll bar as well, whereas
            // in DevExpress VertScrollVisibility hides only the vertical one.
            if (VertScrollVisibility == ScrollVisibility.Never) g.ScrollBars = ScrollBars.None;   // 세로 이동은 코드(TopRowIndex)와 휠로만
            g.Scroll += (s, e) =>     // Mono's mouse wheel reports its scroll as horizontal
            {
                TopRowMoved();
                if (OptionsView.ColumnAutoWidth) (g as GridSurface)?.FirstColumnBack();
            };
            g.CellFormatting += (s, e) =>     // after the view's own formatting: the handlers may change the text
            {
                if (_customColumnDisplayText == null || e.RowIndex < 0 || !(g.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
                int h = HandleOf(e.RowIndex);
                if (!IsValidRowHandle(h)) return;
                var a = new CustomColumnDisplayTextEventArgs(c, _rows[h], GetRowCellValue(h, c), Convert.ToString(e.Value));
                _customColumnDisplayText(this, a);
                e.Value = a.DisplayText;
                e.FormattingApplied = true;
            };
            g.CellPainting += (s, e) =>
            {
                if (_customDrawCell == null || e.RowIndex < 0 || e.ColumnIndex < 0 || !(g.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
                int h = HandleOf(e.RowIndex);
                var a = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, h, c, GetRowCellValue(h, c), Convert.ToString(e.FormattedValue));
                _customDrawCell(this, a);
                if (a.Handled) e.Handled = true;
            };
            g.CellMouseClick += (s, e) =>
            {
                if (_rowClick == null || e.RowIndex < 0) return;
                Rectangle cell = g.GetCellDisplayRectangle(Math.Max(0, e.ColumnIndex), e.RowIndex, false);
                _rowClick(this, new RowClickEventArgs(new MouseEventArgs(e.Button, e.Clicks, cell.X + e.X + g.Left, cell.Y + e.Y + g.Top, e.Delta), HandleOf(e.RowIndex)));
            };
        }
    }

    public partial class GridOptionsBehavior
    {
        public bool AutoPopulateColumns { get; set; } = true;
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public partial class GridColumnCollection
    {
        public GridColumn AddVisible(string fieldName, string caption)
        {
            var c = new GridColumn { FieldName = fieldName, Caption = caption };
            Add(c);
            c.Visible = true;
            return c;
        }
    }
}
