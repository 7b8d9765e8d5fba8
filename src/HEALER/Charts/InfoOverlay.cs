/*
 * Shows a small borderless tool window over a chart, in one of two layouts. The first gives one
 * bar's date, open/high/low/close prices with rate colors, and an optional reason text. The second
 * gives a free-text daily report. UpdateContent and UpdateJisuReport switch between them through
 * SetReportMode and resize the window. ShowWithoutActivation and the extended window styles keep
 * the window from activating, and SetVisibleCore also returns focus to the owner's previously
 * focused control. Together these keep keyboard and wheel input on the chart window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HEALER
{
    /// <summary>
    /// 차트 위에 띄우는 정보창: 마우스 아래 봉의 일자·시고저종·등락률·상승사유, 지수차트에서는 그날의 시황 보고서.
    /// 차트 창(Owner)에 딸린 테두리 없는 창이며 보여도 포커스를 가져가지 않는다 (차트가 계속 마우스를 받는다).
    /// </summary>
    public class InfoOverlay : Form
    {
        static readonly Color 배경 = Color.FromArgb(30, 30, 34);
        static readonly Color 글자 = Color.FromArgb(225, 225, 225);
        /// <summary>
        /// RateColor uses 하락 for rates starting with a minus, 글자 for a zero rate, and 상승 for
        /// anything else.
        /// </summary>
        static readonly Color 상승 = Color.FromArgb(255, 90, 90);
        static readonly Color 하락 = Color.FromArgb(110, 170, 255);

        readonly Label lblDate = new Label();
        /// <summary>
        /// Four rows, indexes 0–3 for 시, 고, 저, 종, filled in the same order as the price and rate
        /// arrays in UpdateContent.
        /// </summary>
        readonly Label[] lblName = new Label[4];
        readonly Label[] lblPrice = new Label[4];
        readonly Label[] lblRate = new Label[4];
        readonly Label lblSayoo = new Label();
        readonly TextBox txtReport = new TextBox();

        public InfoOverlay()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = 배경;
            ForeColor = 글자;
            Font = new Font("굴림", 9F);
            // The default 135-pixel width shows only the price columns. The date and reason labels
            // extend past it and become visible once UpdateContent applies a wider PnlSize.
            Size = new Size(135, 150);
            Padding = new Padding(1);

            lblDate.SetBounds(6, 4, 290, 16);
            lblDate.Font = new Font(Font, FontStyle.Bold);
            lblDate.ForeColor = Color.FromArgb(100, 180, 255);
            Controls.Add(lblDate);

            string[] names = { "시", "고", "저", "종" };
            for (int i = 0; i < 4; i++)
            {
                // Rows are 18 pixels apart starting at y=24, so the 종 row (i=3) sits at y=78.
                int y = 24 + i * 18;
                lblName[i] = new Label { Text = names[i], Bounds = new Rectangle(6, y, 18, 16) };
                lblPrice[i] = new Label { Bounds = new Rectangle(22, y, 62, 16), TextAlign = ContentAlignment.TopRight };
                lblRate[i] = new Label { Bounds = new Rectangle(86, y, 48, 16), TextAlign = ContentAlignment.TopRight };
                Controls.AddRange(new Control[] { lblName[i], lblPrice[i], lblRate[i] });
            }

            // Starts at x=140, just beyond the 135-pixel default width, so it shows only when the
            // window is widened.
            lblSayoo.SetBounds(140, 24, 154, 120);
            lblSayoo.ForeColor = Color.FromArgb(255, 220, 120);
            Controls.Add(lblSayoo);

            txtReport.Multiline = true;
            txtReport.ReadOnly = true;
            txtReport.BorderStyle = BorderStyle.None;
            txtReport.BackColor = 배경;
            txtReport.ForeColor = 글자;
            txtReport.Dock = DockStyle.Fill;
            // Hidden until report mode. Docked to Fill, it covers the whole label area when shown.
            txtReport.Visible = false;
            Controls.Add(txtReport);
        }

        // 보여도 활성화하지 않는다
        protected override bool ShowWithoutActivation => true;

        // Mono 는 위 설정을 따르지 않고 보이는 창에 포커스를 준다 (그러면 휠이 이 창으로 간다): 포커스를 가졌던 컨트롤에 돌려준다
        protected override void SetVisibleCore(bool value)
        {
            // Only a show looks up the focused control inside Owner, before the base call can move
            // focus. On hide, had is null and nothing is restored.
            Control had = value ? FocusedIn(Owner) : null;
            var box = had as TextBoxBase;   // 돌려받은 입력칸은 Mono 에서 글을 전부 선택한다: 캐럿과 선택을 그대로 둔다
            int start = box?.SelectionStart ?? 0, length = box?.SelectionLength ?? 0;
            base.SetVisibleCore(value);
            // Focus is returned only if showing actually took it away from that control.
            if (had != null && !had.Focused) { had.Focus(); box?.Select(start, length); }
        }

        /// <summary>
        /// Walks down through the children whose ContainsFocus is true until it reaches the control
        /// that has focus itself. It returns null if no control in the chain does.
        /// </summary>
        static Control FocusedIn(Control c)
        {
            if (c == null || c.Focused) return c;
            foreach (Control k in c.Controls)
                if (k.ContainsFocus) return FocusedIn(k);
            return null;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // NOACTIVATE keeps showing and clicking from activating the window. TOOLWINDOW
                // keeps it off the taskbar and out of Alt+Tab.
                const int WS_EX_NOACTIVATE = 0x08000000, WS_EX_TOOLWINDOW = 0x00000080;
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW;
                return cp;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A one-pixel border on the inner edge, hence Width − 1 and Height − 1.
            using (var p = new Pen(Color.FromArgb(90, 90, 96)))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>봉 정보 표시 (사유가 있으면 오른쪽에 붙여 넓게)</summary>
        public void UpdateContent(TrackResult r)
        {
            // A null result leaves the window as it is.
            if (r == null) return;
            SetReportMode(false);
            lblDate.Text = r.CurrentDate;
            string[] prices = { r.OpenPrice, r.HighPrice, r.LowPrice, r.ClosePrice };
            string[] rates = { r.OpenRate, r.HighRate, r.LowRate, r.CloseRate };
            for (int i = 0; i < 4; i++)
            {
                lblPrice[i].Text = prices[i];
                lblRate[i].Text = rates[i];
                lblRate[i].ForeColor = RateColor(rates[i]);
            }
            lblSayoo.Text = r.Sayoo ?? "";
            // The reason label shows only when the text is not empty.
            lblSayoo.Visible = !string.IsNullOrEmpty(r.Sayoo);
            // An empty PnlSize keeps the current size. Size is set only when it differs, so no
            // resize happens on every mouse move.
            if (!r.PnlSize.IsEmpty && Size != r.PnlSize) Size = r.PnlSize;
        }

        /// <summary>지수차트: 그날 시황 보고서 표시</summary>
        public void UpdateJisuReport(string date, string report)
        {
            SetReportMode(true);
            // Line breaks are normalised to CRLF, which the multiline TextBox needs to break
            // lines; "a\nb" and "a\r\nb" both become "a\r\nb".
            txtReport.Text = date + "\r\n" + (report ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            // Report mode always uses a fixed 360×220 size.
            Size want = new Size(360, 220);
            if (Size != want) Size = want;
        }

        void SetReportMode(bool report)
        {
            txtReport.Visible = report;
            lblDate.Visible = !report;
            for (int i = 0; i < 4; i++) lblName[i].Visible = lblPrice[i].Visible = lblRate[i].Visible = !report;
            // Leaving report mode does not show the reason label again; UpdateContent sets its
            // visibility from its own data.
            if (report) lblSayoo.Visible = false;
        }

        static Color RateColor(string rate)
        {
            if (string.IsNullOrEmpty(rate)) return 글자;
            // For example, "-1.20%" gets the falling color, "0.00%" the plain text color, and
            // "1.20%" the rising color.
            return rate.StartsWith("-") ? 하락 : rate.TrimEnd('%') == "0.00" ? 글자 : 상승;
        }
    }
}
