// Stand-in for DevExpress (DevExpress.XtraEditors.LabelControl, SimpleButton): the real DevExpress WinForms suite can't be had here.
// Built on System.Windows.Forms.Label and Button; Appearance is copied onto ForeColor/BackColor/Font (and the label's text alignment).
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public partial class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode;
        private bool _paintingBackground;

        public LabelControl()
        {
            AutoSize = true;           // a DevExpress label fits its text unless AutoSizeMode says otherwise
            BackColor = Color.Transparent;
            Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); Invalidate(); };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return _autoSizeMode; }
            set { _autoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None; }
        }

        // Mono's Label draws nothing when its height is less than one line of its font (the fallback for 굴림 is
        // taller than 굴림). DevExpress paints the text from the top-left of the label, clipped only by the
        // edges, so the label paints its background and the text is drawn here.
        public override string Text
        {
            get { return _paintingBackground ? string.Empty : base.Text; }
            set { base.Text = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _paintingBackground = true;
            try { base.OnPaint(e); }
            finally { _paintingBackground = false; }
            HorzAlignment h = Appearance.Options.UseTextOptions ? Appearance.TextOptions.HAlignment : HorzAlignment.Default;
            TextFormatFlags flags = TextFormatFlags.Top | TextFormatFlags.SingleLine
                | (h == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : h == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left)
                | (UseMnemonic ? TextFormatFlags.Default : TextFormatFlags.NoPrefix);
            Rectangle r = new Rectangle(Padding.Left, Padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
            Color fore = ForeColor;   // read once: an HTML label has drawn its runs and gives Transparent, also while disabled
            TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled || _allowHtml ? fore : SystemColors.GrayText, flags);
        }
    }

    public partial class SimpleButton : Button
    {
        private PaintStyles _paintStyle;
        private bool _paintingFrame;

        public SimpleButton()
        {
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        // Kept: a WinForms button draws its focus rectangle by itself.
        public DefaultBoolean ShowFocusRectangle { get; set; }

        // Mono's Button lays its text into the client area less 4 px on each side and drops text that is taller
        // (a 9.75pt font on a 24 px button shows no caption). DevExpress paints the caption centred on the
        // whole button, so the button draws its frame without text and the caption is drawn here.
        public override string Text
        {
            get { return _paintingFrame ? string.Empty : base.Text; }
            set { base.Text = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _paintingFrame = true;
            try { base.OnPaint(e); }
            finally { _paintingFrame = false; }
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoClipping);
        }

        public PaintStyles PaintStyle
        {
            get { return _paintStyle; }
            set
            {
                _paintStyle = value;
                if (value == PaintStyles.Light)
                {
                    FlatStyle = FlatStyle.Flat;
                    UseVisualStyleBackColor = false;
                    BackColor = Color.Transparent;
                }
                else
                {
                    FlatStyle = FlatStyle.Standard;
                    ResetBackColor();
                    UseVisualStyleBackColor = true;
                }
            }
        }
    }
}
