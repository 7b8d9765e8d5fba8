// Stand-in for DevExpress (DevExpress.XtraEditors.Repository: Name, RepositoryItemCollection, spin edit and toggle switch items): the real DevExpress WinForms suite can't be had here.
using System;
using System.Collections.ObjectModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItem
    {
        public string Name { get; set; }
    }

    // The repository items a GridControl owns (editors its columns or CustomRowCellEdit hand to cells).
    public partial class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (RepositoryItem i in items) Add(i);
        }
    }

    // As a grid cell editor it formats the cell value with DisplayFormat; Buttons are kept (the grid edits cells as text).
    public partial class RepositoryItemSpinEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
    }

    public partial class RepositoryItemToggleSwitch : RepositoryItem
    {
        private string _onText = "On", _offText = "Off";

        public string OnText { get { return _onText; } set { _onText = value; OnPropertiesChanged(); } }
        public string OffText { get { return _offText; } set { _offText = value; OnPropertiesChanged(); } }

        public event EventHandler Toggled;

        internal void RaiseToggled(object editor) { Toggled?.Invoke(editor, EventArgs.Empty); }
    }
}
