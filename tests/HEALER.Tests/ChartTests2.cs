/*
 * Runs UI-level tests of the chart control hosted in the main form. ChartUi creates one FrmMain
 * the first time it is needed, on the TestEnv.Ui thread and after connecting to the HEALER server,
 * and keeps it for all later tests. Chart state is read and written through Form.Invoke, and
 * private members are reached by reflection. Each test picks a code with daily bars, changes
 * period buttons or mouse input, then polls with TestEnv.Until until joogiInt, _chartExpectJoogi,
 * totalCnt and viewTime settle. It then checks the plottables, exported files, or lines stored on
 * the server and read back with GET_LINE. SaveDialog accepts the modal save dialog from a timer
 * tick that runs inside the dialog's nested loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ScottPlot.Plottables;
using Xunit;

namespace HEALER.Tests
{
    // FrmMain 이 붙인 차트(uct)를 UI 스레드 하나에 띄워 두고 LS 대역 세션으로 확인한다.
    public static class ChartUi
    {
        /// <summary>
        /// Stays null until the form raises thisReady. Gate makes concurrent first callers share
        /// one form.
        /// </summary>
        static FrmMain _form;
        static readonly object Gate = new object();
        /// <summary>
        /// Holds the server connection result. Nothing in these tests reads it.
        /// </summary>
        public static bool Connected;

        /// <summary>
        /// On the first call this initialises the environment, connects, creates the form on the UI
        /// thread and waits up to 20 s for thisReady. The lock is held during the wait, so other
        /// threads block until the form is ready. Later calls return the cached form.
        /// </summary>
        public static FrmMain Form
        {
            get
            {
                lock (Gate)
                {
                    if (_form != null) return _form;
                    TestEnv.Init();
                    Connected = MySocket.ConnectHealerServer("bm-tester", 1);   // 프로그램처럼 로그인 뒤 HEALER 서버, 그다음 메인 창
                    // Set on the UI thread from thisReady and waited on by the calling thread.
                    var shown = new ManualResetEventSlim();
                    TestEnv.Ui.Invoke(new Action(() =>
                    {
                        var f = new FrmMain { StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(0, 0) };
                        // _form is assigned before Set, so the return after the wait sees the new
                        // form.
                        f.thisReady += _ => { _form = f; shown.Set(); };
                        f.Show();
                    }));
                    Assert.True(shown.Wait(20000), "FrmMain 이 뜨지 않음");
                    return _form;
                }
            }
        }

        /// <summary>
        /// Going through Form means the first touch of Chart creates the whole form.
        /// </summary>
        public static ucChartNew Chart => Form.uct;

        // 앞 테스트가 남긴 알림(UiNotify 의 메시지 상자)을 닫는다: 모달 상자가 떠 있으면 메인 창이 잠겨 단추가 눌리지 않는다
        public static void CloseNotices() => Ui(() => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = DialogResult.OK; });

        /// <summary>
        /// Control.Invoke runs the delegate on the form's thread and blocks until it returns.
        /// Called from that thread, it runs inline, so nested calls do not deadlock.
        /// </summary>
        public static T Ui<T>(Func<T> f) => (T)Form.Invoke(f);
        public static void Ui(Action a) => Form.Invoke(a);

        // 차트의 private 필드/속성
        public static T Get<T>(string name)
        {
            // Looks for a field first, then a property, each public or not. If neither exists, v
            // is null: the cast then returns null for reference types and throws for value types
            // such as int.
            const BindingFlags bf = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            Type t = typeof(ucChartNew);
            object v = t.GetField(name, bf)?.GetValue(Chart) ?? t.GetProperty(name, bf)?.GetValue(Chart);
            return (T)v;
        }

        /// <summary>
        /// Reflection runs on the caller's thread, so tests wrap these calls in Ui.
        /// </summary>
        public static void Call(string method, params object[] args) => CallOn(Chart, method, args);

        /// <summary>
        /// The method is found by name only, so an overloaded name would fail to resolve.
        /// Exceptions from the target arrive wrapped in TargetInvocationException.
        /// </summary>
        public static void CallOn(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);

        /// <summary>
        /// Adds up the OHLC counts of every candlestick plottable on the price plot.
        /// </summary>
        public static int CandleCount() => Ui(() =>
            Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Plot.GetPlottables().OfType<CandlestickPlot>().Sum(c => c.Data.GetOHLCs().Count));

        // 일봉으로 종목을 고르고 다 그려질 때까지
        public static void SelectDay(string code)
        {
            // The day button is checked before 종목선정 in the same UI callback, so the selection
            // happens with the daily period already set.
            Ui(() =>
            {
                Get<DevExpress.XtraEditors.CheckButton>("btnDay").Checked = true;
                GlobalCurrent.종목선정(code);
            });
            // These tests read joogiInt 0, 1, 2 and 3 as 30-second, minute, day and week. They
            // treat _chartExpectJoogi == -1 as nothing pending. The message argument is built
            // after the wait whatever its outcome, and it dumps the fields that show where loading
            // stopped.
            Assert.True(TestEnv.Until(() => Ui(() => Chart.currentJmCode == code && Get<int>("joogiInt") == 2
                && Get<int>("totalCnt") > 0 && Get<int>("_chartExpectJoogi") == -1 && Get<DateTime[]>("viewTime")?.Length > 0), 15000),
                Ui(() => $"code={Chart.currentJmCode} joogi={Get<int>("joogiInt")} total={Get<int>("totalCnt")} expect={Get<int>("_chartExpectJoogi")} day={Get<DevExpress.XtraEditors.CheckButton>("btnDay").Checked} retry={Get<object>("_chartRetryTimer") != null} t={DateTime.Now:ss.fff}"));
        }
    }

    /// <summary>
    /// Every test in this collection shares the session fixture, and xUnit runs them one at a time.
    /// </summary>
    [Collection("LS")]
    public class ChartTests2
    {
        /// <summary>
        /// Runs before each test. It asserts the login and dismisses modal boxes left by earlier
        /// tests, since they would lock the shared form.
        /// </summary>
        public ChartTests2(LsSessionFixture f) { Assert.True(f.LoginOk); ChartUi.CloseNotices(); }

        [Fact]
        public void 종목을_고르면_일봉을_받아_가격차트에_캔들과_거래량과_이평을_그린다()
        {
            ChartUi.SelectDay("005930");
            ChartUi.Ui(() =>
            {
                DateTime[] full = ChartUi.Get<DateTime[]>("FullTime");
                int n = ChartUi.Get<int>("totalCnt");
                Assert.All(full.Take(n), d => Assert.Equal(TimeSpan.Zero, d.TimeOfDay));                 // 일봉
                // Pairs full[i] with full[i+1] over the first n entries. For n = 3 that is (f0,f1)
                // and (f1,f2). The strict < also rejects duplicate dates.
                Assert.True(full.Take(n).Zip(full.Skip(1).Take(n - 1), (a, b) => a < b).All(x => x));    // 오래된 것부터
                int visible = ChartUi.Get<DateTime[]>("viewTime").Length;
                // The visible window is as wide as the scrollbar's LargeChange.
                Assert.Equal(ChartUi.Get<DevExpress.XtraEditors.HScrollBar>("hScrollBar1").LargeChange, visible);
                var price = ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Plot.GetPlottables().ToList();
                Assert.Equal(visible, price.OfType<CandlestickPlot>().Single().Data.GetOHLCs().Count);
                Assert.True(price.OfType<SignalXY>().Count() >= 4);                                       // 이평 5·20·60·120
                var vol = ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotVolume").Plot.GetPlottables();
                Assert.Equal(visible, vol.OfType<BarPlot>().Single().Bars.Count);
                Assert.Equal(full[n - 1], ChartUi.Get<DateTime[]>("viewTime").Last());                    // 최신 봉이 오른쪽 끝
            });
        }

        [Fact]
        public void 분으로_바꾸면_t8412_를_요청하고_분봉을_그린다()
        {
            ChartUi.SelectDay("000660");
            // Lets the test thread wait with a timeout for the raised item, wherever the event
            // fires.
            var got = new BlockingCollection<ChartItems>();
            Action<ChartItems> h = c => got.Add(c);
            // Subscribed before the button is clicked so the response cannot be missed. It is
            // removed in finally so later tests are not fed.
            ClassEbest.EbestChartReceive8412 += h;
            try
            {
                ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btnMin").Checked = true);
                Assert.True(got.TryTake(out ChartItems items, 10000));
                Assert.Equal("000660", items.shcode.Trim());
                // Minute bars are recognised by any visible time that is not midnight.
                Assert.True(TestEnv.Until(() => ChartUi.Ui(() => ChartUi.Get<int>("joogiInt") == 1 && ChartUi.Get<int>("_chartExpectJoogi") == -1
                    && ChartUi.Get<DateTime[]>("viewTime")?.Any(t => t.TimeOfDay != TimeSpan.Zero) == true)));
                // Every row of the received table becomes a bar in the full series.
                Assert.Equal(items.chartTable.Rows.Count, ChartUi.Ui(() => ChartUi.Get<int>("totalCnt")));
                Assert.Equal(ChartUi.Ui(() => ChartUi.Get<DateTime[]>("viewTime").Length), ChartUi.CandleCount());
            }
            finally { ClassEbest.EbestChartReceive8412 -= h; }
        }

        [Fact]
        public void 초30_으로_바꾸면_30초_간격의_봉을_그린다()
        {
            ChartUi.SelectDay("035420");
            ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btn30s").Checked = true);
            Assert.True(TestEnv.Until(() => ChartUi.Ui(() => ChartUi.Get<int>("joogiInt") == 0 && ChartUi.Get<int>("_chartExpectJoogi") == -1
                && ChartUi.Get<DateTime[]>("viewTime")?.Any(t => t.TimeOfDay != TimeSpan.Zero) == true)));
            DateTime[] shown = ChartUi.Ui(() => ChartUi.Get<DateTime[]>("viewTime"));
            // Only neighbours on the same date are compared, so the jump from one day's last bar
            // to the next day's first is skipped. For example, 09:00:00 and 09:00:30 pass.
            var sameDay = shown.Zip(shown.Skip(1), (a, b) => (a, b)).Where(p => p.a.Date == p.b.Date).ToList();
            // Requiring more than ten same-day pairs keeps the 30-second check from passing
            // vacuously.
            Assert.True(sameDay.Count > 10);
            Assert.All(sameDay, p => Assert.Equal(TimeSpan.FromSeconds(30), p.b - p.a));
            Assert.Equal(shown.Length, ChartUi.CandleCount());
        }

        [Fact]
        public void 일봉_응답_전에_주로_바꾸면_늦은_일봉은_버리고_주봉을_그려_주봉으로_저장한다()
        {
            ChartUi.SelectDay("005380");
            ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btnMin").Checked = true);
            Assert.True(TestEnv.Until(() => ChartUi.Ui(() => ChartUi.Get<int>("joogiInt") == 1 && ChartUi.Get<int>("_chartExpectJoogi") == -1)));
            // The switch to minute is finished first, so the following daily request is the one
            // under test.
            Thread.Sleep(1100);                        // t8410 은 1초에 한 번: 일봉 요청이 곧바로 나가게
            // Day and week are clicked within one UI callback. The daily response cannot be
            // handled between the two clicks, so it arrives after the week request and must be
            // dropped.
            ChartUi.Ui(() =>
            {
                ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btnDay").Checked = true;
                Thread.Sleep(300);                     // 일봉 요청은 나갔고, 응답은 아직 (UI 스레드가 받는다)
                ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btnWeek").Checked = true;
            });
            Assert.True(TestEnv.Until(() => ChartUi.Ui(() => ChartUi.Get<int>("joogiInt") == 3 && ChartUi.Get<int>("_chartExpectJoogi") == -1
                && ChartUi.Get<int>("totalCnt") > 0)));
            ChartUi.Ui(() =>
            {
                int n = ChartUi.Get<int>("totalCnt");
                // Maps a date to its week's Monday. Sunday (0) gives (0+6)%7 = 6 days back, and
                // Wednesday (3) gives 2 days back.
                Func<DateTime, DateTime> monday = d => d.AddDays(-(((int)d.DayOfWeek + 6) % 7));
                // If n bars map to n distinct Mondays, no two bars share a week.
                Assert.Equal(n, ChartUi.Get<DateTime[]>("FullTime").Take(n).Select(monday).Distinct().Count());   // 한 주에 봉 하나
                var cached = GlobalValue.jmDic["005380"].cachedWeekChart;                                           // 주봉 캐시도 주봉
                // The cached table must also hold n distinct weeks, so no daily rows were stored
                // as weekly.
                Assert.Equal(n, cached.Rows.Cast<System.Data.DataRow>().Select(r => monday((DateTime)r["date"])).Distinct().Count());
            });
        }

        [Fact]
        public void 초30_응답_전에_분으로_바꾸면_늦은_30초봉은_버리고_분봉을_그린다()
        {
            ChartUi.SelectDay("051910");
            Thread.Sleep(1100);                        // t8412 도 1초에 한 번
            ChartUi.Ui(() =>
            {
                // As above, the 30-second response is handled only after the minute click, so it
                // comes in late.
                ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btn30s").Checked = true;
                Thread.Sleep(300);
                ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btnMin").Checked = true;
            });
            Assert.True(TestEnv.Until(() => ChartUi.Ui(() => ChartUi.Get<int>("joogiInt") == 1 && ChartUi.Get<int>("_chartExpectJoogi") == -1
                && ChartUi.Get<int>("totalCnt") > 0)));
            DateTime[] full = ChartUi.Ui(() => ChartUi.Get<DateTime[]>("FullTime").Take(ChartUi.Get<int>("totalCnt")).ToArray());
            // Checks the whole loaded series, not just the visible part, for any 30-second gap.
            Assert.DoesNotContain(TimeSpan.FromSeconds(30), full.Zip(full.Skip(1), (a, b) => b - a));   // 30초봉이 분봉 자리에 그려지지 않는다
        }

        [Fact]
        public void HTS에서_를_켜면_HTS_가_보낸_종목을_고르고_끄면_고르지_않는다()
        {
            ChartUi.SelectDay("005930");
            ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.CheckEdit>("chkHtsFrom").Checked = true);
            // Simulates HTS sending a code while receiving is switched on.
            XingApiStandIn.Etk.LinkFromHts("&STOCK_CODE", "000660");
            Assert.True(TestEnv.Until(() => ChartUi.Ui(() => ChartUi.Chart.currentJmCode) == "000660"));

            ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.CheckEdit>("chkHtsFrom").Checked = false);
            XingApiStandIn.Etk.LinkFromHts("&STOCK_CODE", "035720");
            // Gives time for a wrongly accepted code to take effect before asserting the old one
            // stays.
            Thread.Sleep(500);
            Assert.Equal("000660", ChartUi.Ui(() => ChartUi.Chart.currentJmCode));
        }

        [Fact]
        public void 보이는_캔들_내보내기는_머리줄과_보이는_봉마다_한_줄을_쓴다()
        {
            ChartUi.SelectDay("035720");
            string path = Path.Combine(Path.GetTempPath(), "healer-export-" + Guid.NewGuid().ToString("N") + ".txt");
            // 저장 대화상자가 뜨면 파일 이름을 넣고 저장을 누른다 (대화상자는 UI 스레드의 중첩 메시지 루프에서 돈다)
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            DateTime[] shown = null;
            ChartUi.Ui(() =>
            {
                timer.Tick += (s, e) =>
                {
                    // 다른 테스트가 띄운 알림 창도 모달일 수 있다: 차트가 제안한 파일 이름이 든 창을 찾는다
                    string suggested = GlobalValue.jmDic["035720"].종목명 + "_";
                    // The timer keeps ticking every 200 ms until a modal form with the suggested
                    // name is accepted. Other modal forms are skipped.
                    if (Application.OpenForms.Cast<Form>().Any(f => f.Modal && SaveDialog.TryAccept(f, suggested, path))) timer.Stop();
                };
                timer.Start();
                ChartUi.Call("ExportChartDataVisible");
                // Read right after the call returns, before any later update can change the view.
                shown = ChartUi.Get<DateTime[]>("viewTime");      // 내보낸 그 순간 보이던 봉
                // Disposed only after the export returns, which is after the dialog has closed.
                timer.Dispose();
            });
            string[] lines = File.ReadAllLines(path);
            int visible = shown.Length;
            Assert.Equal(GlobalValue.jmDic["035720"].종목명, lines[0]);
            Assert.Equal("일자 시가 고가 저가 종가 거래량 거래대금", lines[1]);
            Assert.Equal(visible, lines.Length - 2);
            // The last line starts with the newest visible bar's date in yyyyMMdd form.
            Assert.Equal(shown.Last().ToString("yyyyMMdd"), lines.Last().Split(' ')[0]);
            File.Delete(path);
        }

        [Fact]
        public void SaveChartImage_는_두_차트를_이어붙인_PNG_를_쓴다()
        {
            ChartUi.SelectDay("005930");
            string path = Path.Combine(Path.GetTempPath(), "healer-chart-" + Guid.NewGuid().ToString("N") + ".png");
            var (hp, hv) = ChartUi.Ui(() => (ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Height,
                                            ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotVolume").Height));
            ChartUi.Ui(() => ChartUi.Chart.SaveChartImage(path, 1));
            byte[] head = File.ReadAllBytes(path).Take(8).ToArray();
            // Compares the first eight bytes with the expected file signature.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, head);
            using (var img = System.Drawing.Image.FromFile(path))
                Assert.Equal(Math.Max(120, hp) + Math.Max(60, hv), img.Height);
            File.Delete(path);
        }
        // 서버에 저장된 이 사용자 그룹의 선 (재시작 뒤 MySocket 이 받는 것과 같다)
        static List<SLineInfo> ServerLines() =>
            BinParser.ParseLine(MySocket.Server.RequestBinary("GET_LINE", new Dictionary<string, object> { { "groupid", MySocket.GetUserGroupid() } }, 66));

        /// <summary>
        /// Calls the private FormsPlotPrice_&lt;handler&gt; with one click and zero wheel delta at
        /// control-pixel coordinates. It runs on the caller's thread.
        /// </summary>
        static void Mouse(string handler, MouseButtons b, int x, int y) =>
            ChartUi.Call("FormsPlotPrice_" + handler, ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice"), new MouseEventArgs(b, 1, x, y, 0));

        [Fact]
        public void 우클릭한_가격의_가로선은_서버에_저장되어_다시_받아지고_한번_더_우클릭하면_지워진다()
        {
            ChartUi.SelectDay("035720");
            var (w, h) = ChartUi.Ui(() => (ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Width, ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Height));
            // A right-click at the centre adds a horizontal line at the price under the cursor.
            ChartUi.Ui(() => Mouse("MouseDown", MouseButtons.Right, w / 2, h / 2));
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, which is
            // the value expected on the server.
            int value = ChartUi.Ui(() => Convert.ToInt32(ChartUi.Get<double>("currentYvalue")));
            // The line must be stored as type 0 with the daily period, and it is fetched fresh
            // from the server.
            Assert.Contains(ServerLines(), l => l.shcode == "035720" && l.linetype == 0 && l.value == value && l.joogi == "일");

            // A second right-click on the same spot removes that line.
            ChartUi.Ui(() => Mouse("MouseDown", MouseButtons.Right, w / 2, h / 2));
            Assert.DoesNotContain(ServerLines(), l => l.shcode == "035720" && l.value == value);
        }

        [Fact]
        public void 사선을_그으면_서버에_저장되고_선_위를_우클릭하면_지워진다()
        {
            ChartUi.SelectDay("000660");
            var (w, h) = ChartUi.Ui(() => (ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Width, ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice").Height));
            DiagonalItem d = ChartUi.Ui(() =>
            {
                ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btnDiagonal").Checked = true;
                // Screen y grows downward, so h*2/3 is a lower price than h/3. Dragging left to
                // right therefore gives Date1 < Date2 and Price1 < Price2.
                Mouse("MouseDown", MouseButtons.Left, w / 4, h * 2 / 3);
                Mouse("MouseMove", MouseButtons.Left, w * 3 / 4, h / 3);
                Mouse("MouseUp", MouseButtons.Left, w * 3 / 4, h / 3);
                return ChartUi.Get<List<DiagonalItem>>("diagonalList").Last();
            });
            // The drawing mode turns itself off once the line is finished.
            Assert.False(ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.CheckButton>("btnDiagonal").Checked));
            Assert.True(d.Date1 < d.Date2 && d.Price1 < d.Price2);
            Assert.Contains(ServerLines(), l => l.id == d.Id && l.linetype == 1 && l.shcode == "000660");

            // The centre (w/2, h/2) is the midpoint of (w/4, 2h/3) and (3w/4, h/3), so it lies on
            // the drawn line.
            ChartUi.Ui(() => Mouse("MouseDown", MouseButtons.Right, w / 2, h / 2));
            Assert.DoesNotContain(ServerLines(), l => l.id == d.Id);
            Assert.DoesNotContain(d, ChartUi.Ui(() => ChartUi.Get<List<DiagonalItem>>("diagonalList")));
        }

        [Fact]
        public void 선_목록에서_고친_값이_다른_선을_지나가도_그_선만_바뀌고_UPDATE_는_한_번_간다()
        {
            var fx = new LeftFx();
            ChartUi.SelectDay("035420");
            var txt = ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.TextEdit>("txtAddLine"));
            foreach (int v in new[] { 73000, 75000 })      // 선 추가 칸에 값을 치고 Enter
                ChartUi.Ui(() => { txt.Text = v.ToString(); ChartUi.Call("txtAddLine_KeyDown", txt, new KeyEventArgs(Keys.Return)); });
            // A second client in the same group sees each UPDATE the chart sends. It is
            // disconnected in finally.
            var other = fx.Client("line-other");         // 같은 그룹의 다른 접속자가 받는 NOTIFY_LINE UPDATE = 서버에 간 UPDATE
            var updates = new BlockingCollection<HealerResponse>();
            other.OnNotify += r => { if (r.cmd == "NOTIFY_LINE" && (string)((Dictionary<string, object>)r.data)["action"] == "UPDATE") updates.Add(r); };
            other.StartReceiveThread();
            try
            {
                var view = ChartUi.Get<DevExpress.XtraGrid.Views.Grid.GridView>("gridView2");   // 값 내림차순: 75,000 / 73,000
                fx.Type(view, ChartUi.Ui(() => view.LocateByValue("value", 73000)), "value", "80000");
                // Raising 73000 to 80000 passes over 75000, yet exactly one UPDATE must arrive.
                Assert.True(updates.TryTake(out HealerResponse u, 5000));
                Assert.Equal(80000, Convert.ToInt32(((Dictionary<string, object>)((Dictionary<string, object>)u.data)["line"])["value"]));
                // No second UPDATE may follow within one second.
                Assert.False(updates.TryTake(out _, 1000));
                Assert.Equal(new[] { 75000, 80000 }, ServerLines().Where(l => l.shcode == "035420" && l.linetype == 0).Select(l => l.value).OrderBy(x => x));
                // The grid re-sorts in descending order, so the edited row moves to the top.
                Assert.Equal(new[] { 80000, 75000 }, ChartUi.Ui(() => Enumerable.Range(0, view.RowCount).Select(h => Convert.ToInt32(view.GetRowCellValue(h, "value"))).ToArray()));
            }
            finally { other.Disconnect(); }
        }

        [Fact]
        public void 선_목록에서_값을_치는_중에_봉_정보창이_떠도_친_값은_이어진다()
        {
            ChartUi.SelectDay("005930");
            var txt = ChartUi.Ui(() => ChartUi.Get<DevExpress.XtraEditors.TextEdit>("txtAddLine"));
            ChartUi.Ui(() => { txt.Text = "61000"; ChartUi.Call("txtAddLine_KeyDown", txt, new KeyEventArgs(Keys.Return)); });
            var view = ChartUi.Get<DevExpress.XtraGrid.Views.Grid.GridView>("gridView2");
            var plot = ChartUi.Get<ScottPlot.WinForms.FormsPlot>("formsPlotPrice");
            System.Drawing.Point was = Cursor.Position;
            ChartUi.Ui(() =>
            {
                // The focused row sets the grid surface's current row, and only the column is
                // moved to value's visible index.
                view.FocusedRowHandle = view.LocateByValue("value", 61000);        // 그 행의 값 칸 편집기를 열고 ctrl+a, "6"
                DataGridView g = LeftFx.Surface(view);
                g.Focus();
                g.CurrentCell = g.Rows[g.CurrentCell.RowIndex].Cells[view.Columns["value"].VisibleIndex];
                Assert.True(g.BeginEdit(true));
                var ed = (TextBoxBase)g.EditingControl;
                // Replaces 61000 with "6".
                ed.SelectAll();
                ed.SelectedText = "6";
                var p = new System.Drawing.Point(plot.Width / 2, plot.Height / 2);   // 마우스가 봉 위로 들어와 움직인다: 정보창이 뜬다
                Cursor.Position = plot.PointToScreen(p);
                // OnMouseEnter is protected, so it is invoked by reflection. The UI thread is busy
                // in this callback, so moving the cursor alone raises no event here.
                typeof(Control).GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plot, new object[] { EventArgs.Empty });
                Mouse("MouseMove", MouseButtons.None, p.X, p.Y);
                // The overlay must be visible at this point, mid-edit.
                Assert.True(ChartUi.Get<InfoOverlay>("_infoOverlay").Visible);
                // The caret follows the "6", so the text becomes 69000, as long as the overlay did
                // not take the editor's text.
                ed.SelectedText = "9000";                                           // 이어서 치고 Enter
                g.EndEdit();
            });
            // The real cursor is restored so later tests start from where it was.
            Cursor.Position = was;
            Assert.Contains(ServerLines(), l => l.shcode == "005930" && l.linetype == 0 && l.value == 69000);
        }
    }

    // Mono 의 저장 대화상자: 파일 이름 칸(차트가 제안한 이름이 든 ComboBox)에 경로를 넣고 "저장" 단추를 누른다
    static class SaveDialog
    {
        /// <summary>
        /// Returns false when no combo box starts with the suggested name, so the caller keeps
        /// trying. It clicks the accept button, or a button reading Save once the &amp; mnemonic is
        /// removed. First throws if neither exists.
        /// </summary>
        public static bool TryAccept(Form dlg, string suggested, string path)
        {
            var all = Descendants(dlg).ToList();
            ComboBox name = all.OfType<ComboBox>().FirstOrDefault(c => c.Text.StartsWith(suggested));
            if (name == null) return false;
            name.Text = path;
            all.OfType<Button>().First(b => b == dlg.AcceptButton || b.Text.Replace("&", "") == "Save").PerformClick();
            return true;
        }

        /// <summary>
        /// Walks depth-first: each child, then its subtree.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in Descendants(x)) yield return y;
            }
        }
    }
}
