// Stand-in for DevExpress (DevExpress.XtraGrid.GridControl: data source, row handle constants, repository items, tooltips): the real DevExpress WinForms suite can't be had here.
// The GridControl hosts a System.Windows.Forms.DataGridView (docked to fill it); its MainView (a GridView) drives that
// DataGridView in virtual mode: columns, rows, focus, editing and painting all go through the view.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public partial class GridControl : ISupportInitialize
    {
        public const int InvalidRowHandle = -2147483648;
        public const int NewItemRowHandle = -2147483647;
        public const int AutoFilterRowHandle = -2147483646;

        private object _dataSource;
        private GridSurface _surface;
        private ToolTipController _toolTipController;
        private RepositoryItemCollection _repositoryItems;

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                if (MainView != null && MainView.GridControl != this) MainView.GridControl = this;
                MainView?.OnDataSourceChanged();
            }
        }

        public RepositoryItemCollection RepositoryItems { get { return _repositoryItems ?? (_repositoryItems = new RepositoryItemCollection()); } }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set
            {
                _toolTipController = value;
                value?.Register(this, Surface);
            }
        }

        public BaseView FocusedView { get { return MainView; } }

        public void RefreshDataSource() { MainView?.RefreshData(); }

        // The DataGridView that shows the main view; made when first needed.
        internal DataGridView Surface
        {
            get
            {
                if (_surface == null)
                {
                    _surface = new GridSurface { Dock = DockStyle.Fill };
                    Controls.Add(_surface);
                }
                return _surface;
            }
        }

        internal void AttachView(BaseView view)
        {
            if (!ViewCollection.Contains(view)) ViewCollection.Add(view);
            if (MainView == null) MainView = view;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    // DevExpress keeps the row where it is on Enter (the DataGridView would move down) and closes an open editor on Enter.
    internal sealed class GridSurface : DataGridView
    {
        public GridSurface()
        {
            DoubleBuffered = true;
            // The scroll bars are windows of their own: moving onto one leaves the grid, but the mouse is still in it (moving
            // off it to the outside leaves the grid once more).
            foreach (ScrollBar bar in new ScrollBar[] { VerticalScrollBar, HorizontalScrollBar })
                bar.MouseEnter += (s, e) => WheelUnderPointer.Enter(this, OnMouseWheel);
        }

        // Mono's DataGridView re-binds when its handle is made or its binding context changes, and moves the current
        // cell to the first row: the view ignores that and puts its own focused row back afterwards.
        internal bool Rebinding { get; private set; }
        internal event EventHandler Rebound;

        protected override void OnHandleCreated(EventArgs e)
        {
            Rebinding = true;
            try { base.OnHandleCreated(e); }
            finally { Rebinding = false; }
            Rebound?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            Rebinding = true;
            try { base.OnBindingContextChanged(e); }
            finally { Rebinding = false; }
            Rebound?.Invoke(this, EventArgs.Empty);
        }

        // Mono's DataGridView draws from its own first_row_index, which only its vertical scroll bar's handler moves (there
        // FirstDisplayedScrollingRowIndex is a field nothing reads; the bar is kept up even while hidden): TopRow reads and
        // moves that row, and puts the bar's value with it, where the mouse wheel goes on from.
        private static readonly FieldInfo MonoFirstRow = typeof(DataGridView).GetField("first_row_index", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo MonoVScroll = typeof(DataGridView).GetMethod("OnVScrollBarScroll", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo MonoRefreshBars = typeof(DataGridView).GetMethod("RefreshScrollBars", BindingFlags.NonPublic | BindingFlags.Instance);

        internal int TopRow
        {
            get { return MonoFirstRow == null ? FirstDisplayedScrollingRowIndex : (int)MonoFirstRow.GetValue(this); }
            set
            {
                if (MonoFirstRow == null || MonoVScroll == null) { FirstDisplayedScrollingRowIndex = value; return; }
                MonoRefreshBars?.Invoke(this, null);   // the bar's range as painting sets it: before the first paint it still holds the default
                int y = 0;
                for (int r = 0; r < value; r++) y += Rows.SharedRow(r).Height;
                y = Math.Max(VerticalScrollBar.Minimum, Math.Min(y, VerticalScrollBar.Maximum - VerticalScrollBar.LargeChange + 1));   // not past the last full page
                VerticalScrollBar.Value = y;
                MonoVScroll.Invoke(this, new object[] { VerticalScrollBar, new ScrollEventArgs(ScrollEventType.ThumbPosition, y) });
            }
        }

        // DevExpress's auto-width view (ColumnAutoWidth) fits its columns to the grid and never scrolls sideways. Mono's fill
        // rounds each column's width and may overflow the grid by a pixel or two; a cell of the last column then scrolls the
        // grid a column over: the view puts the first column back.
        private static readonly FieldInfo MonoFirstColumn = typeof(DataGridView).GetField("first_col_index", BindingFlags.NonPublic | BindingFlags.Instance);

        internal void FirstColumnBack()
        {
            if (MonoFirstColumn == null || (int)MonoFirstColumn.GetValue(this) == 0) return;
            MonoFirstColumn.SetValue(this, 0);
            HorizontalScrollingOffset = 0;
            Invalidate();
        }

        // Windows sends the mouse wheel to the grid under the pointer, Mono to the focused control: the wheel is handed to
        // the grid the mouse is in, and the focus stays where it is.
        protected override void OnMouseEnter(EventArgs e)
        {
            WheelUnderPointer.Enter(this, OnMouseWheel);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            WheelUnderPointer.Leave(this);
            base.OnMouseLeave(e);
        }

        // Mono's wheel moves the bar, whose value runs on past the last page and keeps the notches there: the wheel moves
        // the top row instead, as many rows a notch as Mono's, and TopRow stops it at the last full page.
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            TopRow = Math.Max(0, Math.Min(RowCount - 1, TopRow - e.Delta / 120 * SystemInformation.MouseWheelScrollLines));
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter && IsCurrentCellInEditMode)
            {
                EndEdit();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && !e.Control && !e.Alt && !e.Shift) return true;
            return base.ProcessDataGridViewKey(e);
        }
    }
}
