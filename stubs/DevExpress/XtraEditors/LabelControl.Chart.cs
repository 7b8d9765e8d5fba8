// Stand-in for DevExpress (DevExpress.XtraEditors.LabelControl: AllowHtmlString with <color=…> tags): the real DevExpress WinForms suite can't be had here.
// With AllowHtmlString the text is drawn here in runs, each in the colour of its <color=#RRGGBB|name> … </color> tag (other
// tags such as <b> are dropped). LabelControl.OnPaint raises Paint (through Label.OnPaint) before it draws Text itself: the
// runs are drawn in that Paint, and the one ForeColor read that follows gives Transparent so the raw text is not drawn over.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public partial class LabelControl
    {
        private static readonly Regex HtmlTag = new Regex(@"<(/?)(\w+)(?:=([^>]*))?>", RegexOptions.Compiled);
        private bool _allowHtml, _htmlDrawn;

        public bool AllowHtmlString
        {
            get { return _allowHtml; }
            set
            {
                if (_allowHtml == value) return;
                _allowHtml = value;
                if (value) Paint += PaintHtml; else Paint -= PaintHtml;
                Invalidate();
            }
        }

        public override Color ForeColor
        {
            get
            {
                if (_htmlDrawn) { _htmlDrawn = false; return Color.Transparent; }
                return base.ForeColor;
            }
            set { base.ForeColor = value; }
        }

        private void PaintHtml(object sender, PaintEventArgs e)
        {
            string text = base.Text;
            var colors = new Stack<Color>();
            Color fore = base.ForeColor;
            int x = Padding.Left, pos = 0;
            var flags = TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
            void Run(string s)
            {
                if (s.Length == 0) return;
                Color c = colors.Count > 0 ? colors.Peek() : fore;
                TextRenderer.DrawText(e.Graphics, s, Font, new Point(x, Padding.Top), c, flags);
                x += TextRenderer.MeasureText(e.Graphics, s, Font, Size.Empty, flags).Width;
            }
            foreach (Match m in HtmlTag.Matches(text))
            {
                Run(text.Substring(pos, m.Index - pos));
                pos = m.Index + m.Length;
                if (!m.Groups[2].Value.Equals("color", StringComparison.OrdinalIgnoreCase)) continue;
                if (m.Groups[1].Value == "/") { if (colors.Count > 0) colors.Pop(); }
                else colors.Push(ParseColor(m.Groups[3].Value, fore));
            }
            Run(text.Substring(pos));
            _htmlDrawn = true;   // LabelControl 가 이어서 원문을 그릴 때 투명색
        }

        private static Color ParseColor(string s, Color fallback)
        {
            try
            {
                s = s.Trim().Trim('"', '\'');
                if (s.StartsWith("#")) return ColorTranslator.FromHtml(s);
                string[] rgb = s.Split(',');
                if (rgb.Length == 3) return Color.FromArgb(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));
                Color named = Color.FromName(s);
                return named.IsKnownColor ? named : fallback;
            }
            catch { return fallback; }
        }
    }
}
