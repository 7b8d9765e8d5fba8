/*
 * Shows one window of small line charts, one per stock of the chosen theme, built from server
 * theme data and daily bars fetched through MySocket. ShowOrFocus keeps a single instance in a
 * static field and then selects a theme. A combo selection calls LoadThema, which clears the panel
 * and fetches 60 daily bars per stock on a background task. It then adds the charts on the UI
 * thread. A generation counter shared by LoadThema and OnFormClosed drops results that belong to
 * an older selection or to a closed window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ScottPlot.WinForms;

namespace HEALER
{
    /// <summary>
    /// 테마 차트: 고른 테마에 속한 종목들을 작은 일봉 차트로 한 창에 늘어놓는다 (창은 하나).
    /// 테마는 HEALER 서버의 테마 목록, 일봉은 서버 일봉(GET_DAY, 종가 선). 차트를 클릭하면 그 종목을 선정한다.
    /// </summary>
    public class FrmThemaChart : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Number of daily bars requested for each stock.
        /// </summary>
        const int 봉수 = 60;
        /// <summary>
        /// The single window; OnFormClosed clears it so the next ShowOrFocus builds a new one.
        /// </summary>
        static FrmThemaChart _instance;

        readonly ComboBox cboThema = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        readonly FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.FromArgb(30, 30, 30) };
        /// <summary>
        /// Incremented on each load and on close. A background result is used only while the value
        /// it captured still matches.
        /// </summary>
        int _loadGen;

        /// <summary>테마 차트 창을 띄우거나 앞으로 가져오고 preferredThemaName 테마를 고른다 (없으면 첫 테마)</summary>
        public static void ShowOrFocus(FrmMain owner, string preferredThemaName)
        {
            // A disposed instance counts as absent, so a closed window is recreated rather than
            // reused.
            if (_instance == null || _instance.IsDisposed)
            {
                _instance = new FrmThemaChart();
                if (owner != null) _instance.Owner = owner;
                _instance.Show();
            }
            else
            {
                if (_instance.WindowState == FormWindowState.Minimized) _instance.WindowState = FormWindowState.Normal;
                _instance.Activate();
            }
            // Runs for new and existing windows alike, so calling again with another theme name
            // switches the theme.
            _instance.SelectThema(preferredThemaName);
        }

        FrmThemaChart()
        {
            Text = "테마 차트";
            Size = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterScreen;
            // Order matters: docking handles the later-added Top combo first, so the Fill panel
            // takes only the space below it.
            Controls.Add(flow);
            Controls.Add(cboThema);
            cboThema.DisplayMember = nameof(SThemaInfo.themaName);
            // A snapshot of the server theme list taken when the window is built. SelectThema
            // casts DataSource back to List<SThemaInfo>.
            cboThema.DataSource = MySocket.ServerThema.ToList();
            // A null selection reaches LoadThema through the as cast and only clears the charts.
            cboThema.SelectedIndexChanged += (s, e) => LoadThema(cboThema.SelectedItem as SThemaInfo);
        }

        void SelectThema(string name)
        {
            var list = (List<SThemaInfo>)cboThema.DataSource;
            int idx = list.FindIndex(t => t.themaName == name);
            // An unknown or null name falls back to the first theme. With an empty list idx stays
            // −1 and nothing loads.
            if (idx < 0 && list.Count > 0) idx = 0;
            // Changing SelectedIndex fires the load through the handler. Binding DataSource
            // already selected index 0 before the handler was attached, so asking for the first
            // theme in a new window needs the direct load in the else branch, which runs only
            // while the panel is empty.
            if (idx >= 0 && cboThema.SelectedIndex != idx) cboThema.SelectedIndex = idx;
            else if (idx >= 0 && flow.Controls.Count == 0) LoadThema(list[idx]);
        }

        // 테마 종목과 일봉을 백그라운드로 받아 작은 차트로 채운다 (늦게 온 이전 테마 결과는 버림)
        void LoadThema(SThemaInfo thema)
        {
            // Taken first, so any earlier background load still running is invalidated.
            int gen = ++_loadGen;
            // Clear only removes controls, so each one is disposed explicitly. The ToList copy
            // avoids changing the collection while looping over it.
            foreach (Control c in flow.Controls.Cast<Control>().ToList()) c.Dispose();
            flow.Controls.Clear();
            if (thema == null) return;
            Text = "테마 차트 - " + thema.themaName;
            // Server calls run off the UI thread, one stock after another, and the continuation
            // runs on the UI context captured here, so adding controls there is safe for WinForms.
            Task.Run(() => MySocket.GetThemaJmFromServer(thema.id)
                    .Select(j => (jm: j, bongs: MySocket.GetDayBong(봉수, j.shcode))).ToList())
                .ContinueWith(t =>
                {
                    // A failure is only logged; the panel stays empty.
                    if (t.IsFaulted) MyLog.WriteNetLog("[테마차트] " + t.Exception?.GetBaseException().Message);
                    // Results are dropped if another theme was chosen meanwhile or the window
                    // closed. A faulted task also stops here, because reading t.Result would
                    // throw.
                    if (gen != _loadGen || IsDisposed || t.IsFaulted) return;
                    foreach (var (jm, bongs) in t.Result) flow.Controls.Add(MakeSmallChart(jm, bongs));
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        FormsPlot MakeSmallChart(SThemaJmInfo jm, List<BongDay> bongs)
        {
            // Prefers the name in the global stock dictionary, then the server's name, then the
            // code.
            string name = GlobalValue.jmDic.TryGetValue(jm.shcode, out JM j) ? j.종목명 : (jm.name ?? jm.shcode);
            var fp = new FormsPlot { Size = new Size(230, 150), Margin = new Padding(2), Cursor = Cursors.Hand };
            // Pan and zoom are off so a click acts only as stock selection.
            fp.UserInputProcessor.IsEnabled = false;
            var plot = fp.Plot;
            // 서버 일봉에는 시가가 없다: 종가 선 (기간 중 올랐으면 빨강, 내렸으면 파랑)
            double[] closes = bongs.OrderBy(b => b.날자).Select(b => b.종가).Where(c => c > 0).ToArray();
            // Bars are sorted by date and zero closes are dropped first. With fewer than two valid
            // closes, no line is drawn and the tile shows only its title.
            if (closes.Length > 1)
            {
                var line = plot.Add.Signal(closes);
                // Compares the last close with the first: 10000 then 9800 is falling, and equal
                // values count as rising.
                line.Color = ScottPlot.Color.FromColor(closes[closes.Length - 1] >= closes[0] ? GlobalSetting.ColorCandleRising : GlobalSetting.ColorCandleFalling);
                line.LineWidth = 1.5f;
                plot.Axes.AutoScale();
            }
            plot.Axes.Bottom.TickLabelStyle.IsVisible = false;
            plot.Axes.Left.TickLabelStyle.IsVisible = false;
            plot.Layout.Fixed(new ScottPlot.PixelPadding(2, 2, 2, 2));
            var title = plot.Add.Annotation(name, ScottPlot.Alignment.UpperLeft);
            title.LabelFontName = ucChartNew.한글글꼴;
            title.LabelFontSize = 12;
            // Each handler captures its own jm, so every tile selects its own stock.
            fp.Click += (s, e) => GlobalCurrent.종목선정(jm.shcode);
            return fp;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Invalidates any load still running, so its continuation does not touch the closed
            // form.
            _loadGen++;
            // A newer instance is never cleared by an older window closing.
            if (_instance == this) _instance = null;
            base.OnFormClosed(e);
        }
    }
}
