// Stand-in for DevExpress (DevExpress.XtraEditors.PanelControl, SidePanel, GroupControl): the real DevExpress WinForms suite can't be had here.
// All three are System.Windows.Forms.Panel. A GroupControl paints its caption bar at the top (caption text in
// AppearanceCaption) and keeps its children below it through Padding, as DevExpress lays them out.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public partial class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;

        public PanelControl()
        {
            BorderStyle = BorderStyles.Default;
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        void ISupportInitialize.BeginInit() { }
        /// <summary>
        /// Appearance is copied onto the panel only at EndInit, so a change made afterwards does
        /// not show in this stub. DevExpress repaints the panel with it.
        /// </summary>
        void ISupportInitialize.EndInit() { Appearance.ApplyTo(this); }
    }

    // A panel docked to a side of its container (DevExpress lets the user drag its inner edge; here it is a plain panel).
    public partial class SidePanel : Panel
    {
    }

    public partial class GroupControl : Panel, ISupportInitialize
    {
        internal static readonly Color CaptionBack = Color.FromArgb(45, 45, 48);
        internal static readonly Color CaptionFore = Color.FromArgb(222, 222, 222);

        public GroupControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            AppearanceCaption.Changed += (s, e) => { UpdatePadding(); Invalidate(); };
            UpdatePadding();
        }

        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();

        [Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        private Font CaptionFont { get { return AppearanceCaption.Options.UseFont && AppearanceCaption.Font != null ? AppearanceCaption.Font : Font; } }

        private int CaptionHeight { get { return Math.Max(21, TextRenderer.MeasureText("가Ag", CaptionFont).Height + 6); } }

        private void UpdatePadding() { Padding = new Padding(2, CaptionHeight + 2, 2, 2); }

        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); UpdatePadding(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var bar = new Rectangle(0, 0, Width, CaptionHeight + 2);
            using (var b = new SolidBrush(CaptionBack)) e.Graphics.FillRectangle(b, bar);
            using (var p = new Pen(GridLinesColor)) e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            HorzAlignment h = AppearanceCaption.Options.UseTextOptions ? AppearanceCaption.TextOptions.HAlignment : HorzAlignment.Near;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
                | (h == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : h == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left);
            Color fore = AppearanceCaption.Options.UseForeColor && !AppearanceCaption.ForeColor.IsEmpty ? AppearanceCaption.ForeColor : CaptionFore;
            TextRenderer.DrawText(e.Graphics, Text, CaptionFont, Rectangle.Inflate(bar, -6, 0), fore, flags);
        }

        private static Color GridLinesColor { get { return Color.FromArgb(64, 64, 68); } }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { UpdatePadding(); }
    }
}
