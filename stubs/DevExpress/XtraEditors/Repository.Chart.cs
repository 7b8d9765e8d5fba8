// Stand-in for DevExpress (DevExpress.XtraEditors.Repository: the Properties of SpinEdit, DateEdit, MemoEdit; DevExpress.XtraEditors.Mask): the real DevExpress WinForms suite can't be had here.
using System;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, Numeric, RegEx, DateTime }

    public partial class MaskProperties
    {
        public string EditMask { get; set; }
        public MaskType MaskType { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItemSpinEdit : RepositoryItemTextEdit
    {
        private decimal _minValue, _maxValue, _increment = 1m;
        private bool _isFloatValue = true;

        // MinValue = MaxValue = 0: no limit.
        public decimal MinValue { get { return _minValue; } set { _minValue = value; OnPropertiesChanged(); } }
        public decimal MaxValue { get { return _maxValue; } set { _maxValue = value; OnPropertiesChanged(); } }
        public decimal Increment { get { return _increment; } set { _increment = value; OnPropertiesChanged(); } }
        public bool IsFloatValue { get { return _isFloatValue; } set { _isFloatValue = value; OnPropertiesChanged(); } }
        public FormatInfo EditFormat { get; } = new FormatInfo();
    }

    public partial class RepositoryItemDateEdit : RepositoryItemTextEdit
    {
        private DateTime _minValue = DateTime.MinValue, _maxValue = DateTime.MinValue;

        // DateTime.MinValue: no limit.
        public DateTime MinValue { get { return _minValue; } set { _minValue = value; OnPropertiesChanged(); } }
        public DateTime MaxValue { get { return _maxValue; } set { _maxValue = value; OnPropertiesChanged(); } }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
    }

    public partial class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public System.Windows.Forms.ScrollBars ScrollBars { get; set; } = System.Windows.Forms.ScrollBars.Vertical;
        public bool WordWrap { get; set; } = true;
    }
}
