// Stand-in for DevExpress (what the chart's line grid and ucJmInfor use of DevExpress.XtraGrid beyond the grid stand-in:
// GridView(GridControl), SortInfo, UpdateCurrentRow, ActiveEditor, DeleteRow/RowDeleted, LocateByDisplayText, FocusedColumn,
// the edit form (EditingMode.EditForm: a popup with an editor per column, RowUpdated when it is saved) and its option
// classes): the real DevExpress WinForms suite can't be had here.
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.Data
{
    public partial class RowDeletedEventArgs : EventArgs
    {
        public RowDeletedEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
        public int RowHandle { get; }
        public object Row { get; }
    }

    public delegate void RowDeletedEventHandler(object sender, RowDeletedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Base
{
    public partial class RowObjectEventArgs : EventArgs
    {
        public RowObjectEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
        public int RowHandle { get; }
        public object Row { get; }
    }

    public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);
}

namespace DevExpress.XtraGrid.EditForm
{
    public enum EditFormColumnCaptionLocation { Default, Near, Top }
}

namespace DevExpress.XtraGrid.Columns
{
    // A sort set up front (designer): the column takes the order.
    public partial class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }

    public partial class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        public void AddRange(GridColumnSortInfo[] infos) { foreach (GridColumnSortInfo i in infos) Add(i); }

        protected override void InsertItem(int index, GridColumnSortInfo item)
        {
            base.InsertItem(index, item);
            item.Column.SortIndex = Count - 1;
            item.Column.SortOrder = item.SortOrder;
        }
    }

    // Where and how a column appears in the edit form.
    public partial class OptionsColumnEditForm
    {
        public string Caption { get; set; }
        public EditForm.EditFormColumnCaptionLocation CaptionLocation { get; set; }
        public int ColumnSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public bool StartNewRow { get; set; }
        public bool UseEditorColRowSpan { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public partial class GridColumn
    {
        public OptionsColumnEditForm OptionsEditForm { get; } = new OptionsColumnEditForm();
    }

    // Kept for the designer (no column customization or cell merging in the stand-in).
    public partial class OptionsColumn
    {
        public DefaultBoolean AllowGroup { get; set; }
        public DefaultBoolean AllowMerge { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool ShowInExpressionEditor { get; set; } = true;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridEditingMode { Default, Inplace, EditForm, EditFormInplace }

    public partial class ShowingPopupEditFormEventArgs : EventArgs
    {
        public ShowingPopupEditFormEventArgs(XtraForm editForm, int rowHandle) { EditForm = editForm; RowHandle = rowHandle; }
        public XtraForm EditForm { get; }
        public int RowHandle { get; }
        public bool Allow { get; set; } = true;
    }

    public delegate void ShowingPopupEditFormEventHandler(object sender, ShowingPopupEditFormEventArgs e);

    public partial class GridOptionsEditForm
    {
        public int EditFormColumnCount { get; set; } = 3;
        public int PopupEditFormWidth { get; set; } = 500;
        public DefaultBoolean ShowOnDoubleClick { get; set; }
        public DefaultBoolean ShowOnEnterKey { get; set; }
        public DefaultBoolean ShowOnF2Key { get; set; }
    }

    public partial class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public partial class GridOptionsBehavior
    {
        public GridEditingMode EditingMode { get; set; }
    }

    public partial class GridOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;
    }

    public partial class GridOptionsView
    {
        public bool RowAutoHeight { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
    }

    public partial class GridView
    {
        private GridColumnSortInfoCollection _sortInfo;
        private GridColumn _focusedColumn;

        public GridView()
        {
            // Only a double click opens the edit form in this stub; ShowOnEnterKey and ShowOnF2Key
            // are stored but nothing reads them, whereas in DevExpress Enter and F2 can open the
            // form too.
            DoubleClick += (s, e) => { if (EditingMode == GridEditingMode.EditForm && OptionsEditForm.ShowOnDoubleClick != DefaultBoolean.False) ShowEditForm(); };
        }

        public GridView(GridControl grid) : this() { GridControl = grid; }

        public GridColumnSortInfoCollection SortInfo { get { return _sortInfo ?? (_sortInfo = new GridColumnSortInfoCollection()); } }
        public GridOptionsEditForm OptionsEditForm { get; } = new GridOptionsEditForm();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();

        public event ShowingPopupEditFormEventHandler ShowingPopupEditForm;
        public event RowDeletedEventHandler RowDeleted;
        public event RowObjectEventHandler RowUpdated;

        private GridEditingMode EditingMode { get { return OptionsBehavior.EditingMode; } }

        // The in-place editor of the current cell (a WinForms editing control), null when not editing.
        public Control ActiveEditor { get { return IsEditing ? _hooked.EditingControl : null; } }

        // Ends the cell edit and writes the value to the row.
        public void UpdateCurrentRow()
        {
            if (IsEditing) { PostEditor(); CloseEditor(); }
        }

        public GridColumn FocusedColumn
        {
            get { return _focusedColumn; }
            set
            {
                _focusedColumn = value;
                if (_hooked == null || value == null || _hooked.CurrentCell == null) return;
                foreach (DataGridViewColumn dc in _hooked.Columns)
                    if (dc.Tag == value) { try { _hooked.CurrentCell = _hooked.Rows[_hooked.CurrentCell.RowIndex].Cells[dc.Index]; } catch (InvalidOperationException) { } }
            }
        }

        // The first row (from startRowHandle) whose cell shows text; int.MinValue (an invalid handle) when none does.
        public int LocateByDisplayText(int startRowHandle, GridColumn column, string text)
        {
            for (int h = Math.Max(0, startRowHandle); h < RowCount; h++)
                if (GetRowCellDisplayText(h, column) == text) return h;
            return int.MinValue;
        }

        // Removes the row from the bound list (a DataRowView is marked deleted) and raises RowDeleted.
        public void DeleteRow(int rowHandle)
        {
            object row = GetRow(rowHandle);
            if (row == null) return;
            if (row is DataRowView drv) drv.Delete();
            else if (_list != null && !_list.IsReadOnly && !_list.IsFixedSize) _list.Remove(row);
            else return;
            RefreshData();
            RowDeleted?.Invoke(this, new RowDeletedEventArgs(rowHandle, row));
        }

        // The edit form: one editor per visible editable column (a memo for a memo column), saved with OK.
        public void ShowEditForm()
        {
            int handle = FocusedRowHandle;
            object row = GetRow(handle);
            if (row == null || GridControl == null) return;
            var cols = Columns.Where(c => c.Visible && c.OptionsEditForm.Visible && c.OptionsColumn.AllowEdit && !c.OptionsColumn.ReadOnly)
                              .OrderBy(c => c.VisibleIndex).ToList();
            using (var frm = new XtraForm { StartPosition = FormStartPosition.CenterParent, Width = Math.Max(300, OptionsEditForm.PopupEditFormWidth), MinimizeBox = false, MaximizeBox = false })
            {
                // Each editor gets its own table row beside its caption, so EditFormColumnCount,
                // ColumnSpan, RowSpan, StartNewRow and CaptionLocation change nothing here;
                // DevExpress lays the editors out in that many columns with those spans and
                // caption positions.
                var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(6) };
                table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                var editors = new Control[cols.Count];
                int height = 80;
                for (int i = 0; i < cols.Count; i++)
                {
                    GridColumn c = cols[i];
                    bool memo = c.ColumnEdit is DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit;
                    object v = GetRowCellValue(handle, c);
                    // Every column gets a plain TextBox here, multi-line for a memo column, and a
                    // DateTime shows as yyyy-MM-dd, where DevExpress puts the column's own
                    // repository editor into the edit form.
                    Control ed = memo ? new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Height = 120 } : new TextBox();
                    ed.Text = v is DateTime d ? d.ToString("yyyy-MM-dd") : Convert.ToString(v, CultureInfo.CurrentCulture);
                    ed.Dock = DockStyle.Fill;
                    editors[i] = ed;
                    table.Controls.Add(new Label { Text = c.OptionsEditForm.Caption ?? c.GetCaption(), AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top }, 0, i);
                    table.Controls.Add(ed, 1, i);
                    height += ed.Height + 8;
                }
                var ok = new Button { Text = "Update", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                frm.Controls.Add(table);
                frm.Controls.Add(buttons);
                frm.AcceptButton = ok;
                frm.CancelButton = cancel;
                frm.Height = height;
                var args = new ShowingPopupEditFormEventArgs(frm, handle);
                ShowingPopupEditForm?.Invoke(this, args);
                if (!args.Allow || frm.ShowDialog(GridControl.FindForm()) != DialogResult.OK) return;
                for (int i = 0; i < cols.Count; i++)
                {
                    object old = GetRowCellValue(handle, cols[i]);
                    string text = editors[i].Text;
                    object value = text;
                    // Text that throws FormatException on conversion to the old value's type
                    // leaves that cell as it was, with no message, and a cell whose old value is
                    // null or a string takes the text as typed; DevExpress editors validate their
                    // input while editing instead.
                    try { if (old != null && !(old is string)) value = Convert.ChangeType(text, old.GetType(), CultureInfo.CurrentCulture); }
                    catch (FormatException) { continue; }
                    if (!Equals(old, value)) SetRowCellValue(handle, cols[i], value);
                }
                RowUpdated?.Invoke(this, new RowObjectEventArgs(handle, row));
            }
        }
    }
}
