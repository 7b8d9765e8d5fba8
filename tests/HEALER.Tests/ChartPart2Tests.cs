/*
 * Drives the chart part of the shared FrmMain through ChartUi, which runs code on the UI thread
 * and reaches private fields and handlers by name; Field does the same for child controls. Tests
 * check what is drawn on the ScottPlot plots, the right-hand trading and alarm panel, the
 * recent-code tokens, and the ucJmInfor info panel, whose edits must reach the HEALER server. Some
 * tests point the program at a local web API server or rewrite setting files. They put the
 * original key, settings and servers back afterwards.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ScottPlot.Plottables;
using StandIn.Market;
using WebApiStandIn;
using Xunit;

namespace HEALER.Tests
{
    // 차트 2부: 지수차트, 실시간 마지막 봉, 매매·알람 패널, 최근 종목 토큰, 종목정보(ucJmInfor) — FrmMain 이 붙인 차트로
    [Collection("LS")]
    public class ChartPart2Tests
    {
        /// <summary>
        /// xUnit supplies the LS session fixture to every test in the collection; each test fails
        /// at once if its login failed.
        /// </summary>
        public ChartPart2Tests(LsSessionFixture f) { Assert.True(f.LoginOk); ChartUi.CloseNotices(); }

        /// <summary>
        /// Reads a public or non-public instance field by name; the cast must match the field's
        /// type.
        /// </summary>
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Sums bars over every candlestick plottable in the named plot, so zero means nothing is
        /// drawn yet.
        /// </summary>
        static int Candles(string plot) =>
            ChartUi.Get<ScottPlot.WinForms.FormsPlot>(plot).Plot.GetPlottables().OfType<CandlestickPlot>().Sum(c => c.Data.GetOHLCs().Count);

        /// <summary>
        /// Searches only inside the chart control; Single requires exactly one info panel.
        /// </summary>
        static ucJmInfor JmInfor => LeftFx.All<ucJmInfor>(ChartUi.Chart).Single();

        // 오른쪽 아래 매매설정·알람 칸: (Panel2 높이, 매매 요약 높이, 알람 칸 위치) — 보이지 않으면 null
        static (int, int, int)? RightColumn() => ChartUi.Ui(() =>
        {
            Control trade = ChartUi.Get<Control>("lblTrade"), alarm = ChartUi.Get<Control>("panel알람Section");
            // The tuple is returned only when the header, the trade summary and the alarm section
            // are all visible.
            bool shown = ChartUi.Get<Control>("panel매매Header").Visible && trade.Visible && alarm.Visible;
            return shown ? (ChartUi.Get<SplitContainerControl>("splitContainerControlLineSognal").Panel2.Height, trade.Height, alarm.Top) : ((int, int, int)?)null;
        });

        [Fact]
        public void 지수차트는_코스피와_코스닥을_그리고_종목을_고르면_종목차트와_오른쪽_패널로_돌아온다()
        {
            ChartUi.SelectDay("005930");
            var right = RightColumn();
            // If the panel is hidden, right is null, right?.Item2 > 0 is false, and the assertion
            // fails.
            Assert.True(right?.Item2 > 0 && right?.Item3 > 0);
            // Calls the private click handler directly with a null sender.
            ChartUi.Ui(() => ChartUi.Call("BtnJisuChart_Click", null, EventArgs.Empty));
            // Polls because the index data is drawn after the click returns.
            Assert.True(TestEnv.Until(() => ChartUi.Ui(() => Candles("formsPlotPrice") > 0 && Candles("formsPlotVolume") > 0)));
            ChartUi.Ui(() =>
            {
                Assert.True(ChartUi.Get<bool>("_jisuChartMode"));
                Assert.False(ChartUi.Get<Control>("pnlTop2").Visible);
                var kospi = ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Plot.GetPlottables().OfType<CandlestickPlot>().Single().Data.GetOHLCs();
                // The last drawn index candle must close at the last KOSPI close, compared to 2
                // decimal places.
                Assert.Equal(GlobalChart.KospiClose.Last(), kospi.Last().Close, 2);
            });

            ChartUi.SelectDay("005930");
            ChartUi.Ui(() =>
            {
                Assert.False(ChartUi.Get<bool>("_jisuChartMode"));
                // Back in stock mode, one candle is drawn per entry of viewTime.
                Assert.Equal(ChartUi.Get<DateTime[]>("viewTime").Length, Candles("formsPlotPrice"));
            });
            // Equality with the tuple taken before index mode shows the right panel came back with
            // the same layout.
            Assert.Equal(right, RightColumn());
        }

        [Fact]
        public void 차트_종목의_실시간_체결이_마지막_일봉을_움직인다()
        {
            ChartUi.SelectDay("105560");
            double up = Market.Get("105560").Upper;
            // The trade is placed at the instrument's Upper price, so the last bar's close and
            // high must both become that value.
            Market.Trade("105560", up, 10);
            Assert.True(TestEnv.Until(() => ChartUi.Ui(() =>
            {
                // totalCnt − 1 indexes the last bar in the full arrays; the drawn last candle is
                // checked too, so both data and plot must update.
                int n = ChartUi.Get<int>("totalCnt");
                var last = ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Plot.GetPlottables().OfType<CandlestickPlot>().Single().Data.GetOHLCs().Last();
                return ChartUi.Get<double[]>("FullClose")[n - 1] == up && ChartUi.Get<double[]>("FullHigh")[n - 1] == up && last.Close == up;
            })));
        }

        [Fact]
        public void 차트의_매매와_알람_패널에서_저장한_설정은_파일에서_다시_읽힌다()
        {
            GlobalSetting.LoadAlarmSetting();   // 프로그램 시작처럼 (불러오기 전에는 저장하지 않는다)
            ChartUi.SelectDay("247540");
            ChartUi.Ui(() =>
            {
                // The alarm is added first: the first price box is set to 300000 and saved.
                ChartUi.Get<SimpleButton>("btn알람추가").PerformClick();
                var alarm = ChartUi.Get<ucAlarmEdit>("_alarmEdit");
                Field<SpinEdit[]>(alarm, "spin가격")[0].Value = 300000;
                Field<SimpleButton>(alarm, "btn저장").PerformClick();

                ChartUi.Get<SimpleButton>("btn매매추가").PerformClick();
                var trade = ChartUi.Get<ucTradingEdit>("_tradingEdit");
                Field<CheckEdit>(trade, "chk예약매수").Checked = true;
                trade.spin예약금액.Value = 300;          // 만원
                trade.spin예약호가.Value = 100000;
                trade.Save();
            });
            // The saved alarm appears in the label with thousands separators.
            Assert.Contains("300,000", ChartUi.Ui(() => ChartUi.Get<MemoEdit>("lblAlarm").Text));
            Assert.NotEqual("설정된 매매 자료 없음", ChartUi.Ui(() => ChartUi.Get<Control>("lblTrade").Text.Trim()));

            // Removing the alarm from memory and reloading from file proves it was written to
            // disk.
            AlarmOperation.알람제거("247540");
            GlobalSetting.LoadAlarmSetting();
            Assert.Equal(300000, AlarmOperation.알람찾기("247540").가격[0]);
            string file = Path.Combine(GlobalSetting.ProfileDir, "setting_trade.ini");
            // Removing the trade setting also rewrites the file, so its bytes are kept here and
            // written back before reloading.
            byte[] saved = File.ReadAllBytes(file);
            TradingOperation.매매설정제거("247540");             // (파일에서도 지운다)
            File.WriteAllBytes(file, saved);
            GlobalSetting.LoadTradeSetting();
            // 300 in units of 10,000 reloads as 300 × 10000 = 3,000,000.
            Assert.Equal(3000000, TradingOperation.매매설정찾기("247540").예약매수금액);

            // Both settings are removed and the alarm file saved again, so later runs start
            // without them.
            TradingOperation.매매설정제거("247540");
            AlarmOperation.알람제거("247540");
            GlobalSetting.SaveAlarmSetting();
        }

        [Fact]
        public void 최근_종목_토큰을_누르면_그_종목을_고르고_오른쪽_단추는_토큰을_지운다()
        {
            // Choosing a second code leaves a token for the first in the recent list, keyed by its
            // code.
            ChartUi.SelectDay("086520");
            ChartUi.SelectDay("196170");
            ChartUi.Ui(() =>
            {
                Control token = ChartUi.Get<FlowLayoutPanel>("flowLayoutPanel1").Controls["086520"];
                Assert.Equal("에코프로", token.Text);
                // A left mouse-down on the token selects its code; a right mouse-down removes the
                // token.
                ChartUi.Call("Btn_MouseDown", token, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                Assert.Equal("086520", ChartUi.Chart.currentJmCode);
                ChartUi.Call("Btn_MouseDown", token, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0));
                Assert.Null(ChartUi.Get<FlowLayoutPanel>("flowLayoutPanel1").Controls["086520"]);
            });
        }

        // 다음에 뜨는 제목 title 의 입력 창에 text 를 쓰고 "추가" 를 누른다 (모달 루프 안에서 도는 UI 스레드 타이머)
        static void 입력창에_답하기(string title, string text)
        {
            // Must be called on the UI thread so Tick runs inside the input box's modal loop; it
            // polls every 50 ms.
            var t = new Timer { Interval = 50, Enabled = true };
            t.Tick += (s, e) =>
            {
                // Matches the first modal form whose title starts with title.
                if (!(Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Text.StartsWith(title)) is Form f)) return;
                // Disposed before answering so it fills in only one box.
                t.Dispose();
                // The box must contain exactly one MemoEdit; the first button labelled "추가"
                // confirms it.
                f.Controls.OfType<MemoEdit>().Single().Text = text;
                f.Controls.OfType<SimpleButton>().First(b => b.Text == "추가").PerformClick();
            };
        }

        [Fact]
        public void 정보모임과_등락사유의_추가_수정_삭제는_서버에_간다()
        {
            ChartUi.SelectDay("293490");
            var info = JmInfor;
            ChartUi.Ui(() =>
            {
                // Switches to the second tab before arming the answer and pressing the header
                // button.
                Field<DevExpress.XtraBars.Navigation.TabPane>(info, "tabPane1").SelectedPage = Field<DevExpress.XtraBars.Navigation.TabNavigationPage>(info, "tabNavigationPage2");
                입력창에_답하기("정보모임", "신작 출시");
                Field<SimpleButton>(info, "btnHdrAdd").PerformClick();   // 정보모임 탭에서만 보이는 머리 단추
            });
            // Each step is checked against the server, not the bound list.
            Assert.Contains(MySocket.GetJminforFromServer("293490"), n => n.text == "신작 출시");
            // Edits the only bound note in place and calls the grid's row-updated handler
            // directly, with null sender and arguments.
            ChartUi.Ui(() => { Field<BindingList<SJminforInfo>>(info, "jminforList").Single().text = "신작 연기"; ChartUi.CallOn(info, "gridView1_RowUpdated", null, null); });
            Assert.Equal("신작 연기", MySocket.GetJminforFromServer("293490").Single().text);
            // Deletes through the header button with row 0 focused; the list holds the single
            // note.
            ChartUi.Ui(() => { Field<DevExpress.XtraGrid.Views.Grid.GridView>(info, "gridView1").FocusedRowHandle = 0; Field<SimpleButton>(info, "btnHdrDel").PerformClick(); });
            Assert.Empty(MySocket.GetJminforFromServer("293490"));

            // The answer is armed in the same Invoke before the add form opens, since that form
            // blocks the call.
            ChartUi.Ui(() => { 입력창에_답하기("등락사유", "게임 규제 완화"); ChartUi.CallOn(info, "ShowReasonAddForm"); });
            // The new reason is found in the bound list so its server ID can be matched.
            SReasonInfo r = ChartUi.Ui(() => Field<BindingList<SReasonInfo>>(info, "reasonViewList").Single(x => x.sayoo == "게임 규제 완화"));
            Assert.Contains(MySocket.GetReasonViewFromServer("293490"), x => x.id == r.id && x.sayoo == "게임 규제 완화");
            // This handler is given the changed object through RowObjectEventArgs.
            ChartUi.Ui(() => { r.sayoo = "규제 완화 기대"; ChartUi.CallOn(info, "gridView2_RowUpdated", null, new DevExpress.XtraGrid.Views.Base.RowObjectEventArgs(0, r)); });
            Assert.Contains(MySocket.GetReasonViewFromServer("293490"), x => x.id == r.id && x.sayoo == "규제 완화 기대");
            ChartUi.Ui(() =>
            {
                var grid = Field<DevExpress.XtraGrid.Views.Grid.GridView>(info, "gridView2");
                // The row handle is taken as the item's index in the bound list.
                grid.FocusedRowHandle = Field<BindingList<SReasonInfo>>(info, "reasonViewList").IndexOf(r);
                grid.DeleteRow(grid.FocusedRowHandle);
            });
            Assert.DoesNotContain(MySocket.GetReasonViewFromServer("293490"), x => x.id == r.id);
        }

        [Fact]
        public void 오늘등락사유는_갱신을_누르면_뉴스와_DeepSeek_로_채워진다()
        {
            // Binding port 0 gets a free port from the OS; the listener is stopped so the web API
            // server can take that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var web = new WebApiServer();
            web.Start(port);
            // Both API base variables point at the local server for this process.
            foreach (var name in new[] { "DEEPSEEK_API_BASE", "NEWS_API_BASE" })
                Environment.SetEnvironmentVariable(name, "http://127.0.0.1:" + port);
            // The key is kept so the finally block can restore it.
            string key = GlobalSetting.DeepSeekApiKey;
            GlobalSetting.DeepSeekApiKey = WebApiFixture.DeepSeekKey;
            try
            {
                ChartUi.SelectDay("005930");
                ChartUi.Ui(() => Field<SimpleButton>(JmInfor, "btnHdrRefresh").PerformClick());
                // Polls because the refresh fills the memo after the click returns.
                Assert.True(TestEnv.Until(() => ChartUi.Ui(() => Field<MemoEdit>(JmInfor, "memoEditTodayReason").Text.Contains("HBM3E"))));
            }
            finally { GlobalSetting.DeepSeekApiKey = key; web.Stop(); }
        }
    }
}
