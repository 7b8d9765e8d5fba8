// Stand-in for DevExpress (DevExpress.Utils.FormatInfo, FormatType, VertAlignment, EditorShowMode): the real DevExpress WinForms suite can't be had here.
// A FormatInfo turns a cell value into its display text with .NET composite formatting ("{0:#0.00}").
using System;
using System.Globalization;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }

    public partial class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        internal bool IsEmpty { get { return FormatType == FormatType.None || string.IsNullOrEmpty(FormatString); } }

        internal string Format(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (!IsEmpty && value is IFormattable f)
            {
                try { return f.ToString(FormatString, CultureInfo.CurrentCulture); }
                catch (FormatException) { }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    public partial class TextOptions
    {
        private VertAlignment _vAlignment;

        public VertAlignment VAlignment { get { return _vAlignment; } set { _vAlignment = value; Changed?.Invoke(); } }
    }
}
