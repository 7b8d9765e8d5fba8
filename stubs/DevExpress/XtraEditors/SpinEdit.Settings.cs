// Stand-in for DevExpress (DevExpress.XtraEditors.SpinEdit, MemoEdit and the spin/mask settings of their Properties): the real DevExpress WinForms suite can't be had here.
// SpinEdit is a NumericUpDown: MinValue/MaxValue (both 0 = no limit) bound it, a value outside is clamped as DevExpress does,
// IsFloatValue false or an "n0"-style format fixes the decimals. MemoEdit is a multi-line TextEdit.
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Mask
{
    public partial class MaskProperties
    {
        public string EditMask { get; set; } = "";
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItemTextEdit
    {
        public MaskProperties Mask { get; } = new MaskProperties();
    }

    public partial class RepositoryItemSpinEdit
    {
        private decimal _minValue, _maxValue, _increment = 1;
        private bool _isFloatValue = true;

        public FormatInfo EditFormat { get; } = new FormatInfo();
        public decimal MinValue { get { return _minValue; } set { _minValue = value; OnPropertiesChanged(); } }
        public decimal MaxValue { get { return _maxValue; } set { _maxValue = value; OnPropertiesChanged(); } }
        public decimal Increment { get { return _increment; } set { _increment = value; OnPropertiesChanged(); } }
        public bool IsFloatValue { get { return _isFloatValue; } set { _isFloatValue = value; OnPropertiesChanged(); } }
    }
}

namespace DevExpress.XtraEditors
{
    public partial class SpinEdit : NumericUpDown
    {
        private const decimal NoLimit = 1000000000000000m;

        public SpinEdit()
        {
            Minimum = -NoLimit;
            Maximum = NoLimit;
            Properties.PropertiesChanged += ApplyProperties;
            ApplyProperties();
        }

        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();

        public new decimal Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        public object EditValue
        {
            get { return Value; }
            set { Value = value == null || value == DBNull.Value ? 0 : Convert.ToDecimal(value); }
        }

        public void SelectAll() { Select(0, Text.Length); }

        private void ApplyProperties()
        {
            Properties.Appearance.ApplyTo(this);
            bool limited = Properties.MinValue != 0 || Properties.MaxValue != 0;
            decimal v = base.Value;
            Minimum = limited ? Properties.MinValue : -NoLimit;
            Maximum = limited ? Math.Max(Properties.MinValue, Properties.MaxValue) : NoLimit;
            Value = v;
            Increment = Properties.Increment;
            DecimalPlaces = Decimals(Properties.EditFormat.FormatString) ?? Decimals(Properties.DisplayFormat.FormatString) ?? (Properties.IsFloatValue ? 2 : 0);
            ThousandsSeparator = (Properties.DisplayFormat.FormatString ?? "").StartsWith("n", StringComparison.OrdinalIgnoreCase);
        }

        // "n0"/"N2"/"f1" → 0/2/1
        private static int? Decimals(string format)
        {
            if (string.IsNullOrEmpty(format) || format.Length < 2 || "nNfF".IndexOf(format[0]) < 0) return null;
            int d;
            return int.TryParse(format.Substring(1), out d) ? d : (int?)null;
        }

        protected override void OnParentChanged(EventArgs e) { base.OnParentChanged(e); ApplyProperties(); }
    }

    public partial class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            AcceptsReturn = true;
            ScrollBars = ScrollBars.Vertical;
        }
    }
}

namespace DevExpress.XtraEditors
{
    public partial class ComboBoxEdit
    {
        // The selected item (or the typed text when the box is editable); setting it selects the equal item.
        public object EditValue
        {
            get { return SelectedIndex >= 0 ? SelectedItem : Text; }
            set
            {
                int i = value == null ? -1 : Items.IndexOf(value);
                if (i >= 0) SelectedIndex = i;
                else if (DropDownStyle == ComboBoxStyle.DropDown) Text = Convert.ToString(value);
                else
                {   // items not there yet (the designer sets EditValue before Items): select it once they come
                    SelectedIndex = -1;
                    Action pending = null;
                    pending = () => { int k = Items.IndexOf(value); if (k < 0) return; Properties.PropertiesChanged -= pending; SelectedIndex = k; };
                    Properties.PropertiesChanged += pending;
                }
            }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItem
    {
        public void BeginInit() { }
        public void EndInit() { OnPropertiesChanged(); }
    }
}

namespace DevExpress.Utils
{
    // A DevExpress image-gallery name ("Save", "Delete"): the stand-in has no gallery, the button shows its text only.
    public partial class DxImageUri
    {
        public string Uri { get; set; } = "";
    }
}

namespace DevExpress.XtraEditors
{
    public partial class SimpleButtonImageOptions
    {
        public DxImageUri ImageUri { get; } = new DxImageUri();
        public System.Drawing.Size SvgImageSize { get; set; }
    }
}
