using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using StandIn.Market;
using Xunit;

namespace HEALER.Tests
{
    // FrmMain 의 알람 · 매매설정 · 룰북 · 설정 버튼이 여는 창들 (HEALER 서버 · 웹 대역)
    [Collection("LS")]
    public class SettingsWindowsTests : IClassFixture<LeftFx>, IClassFixture<WebApiFixture>, IDisposable
    {
        private readonly LeftFx _f;
        private readonly WebApiFixture _web;
        /// <summary>
        /// The session fixture is only requested so that it exists for these tests; it is not kept.
        /// Reloading the alarm settings makes each test start from what is saved on disk rather
        /// than from what an earlier test left in memory.
        /// </summary>
        public SettingsWindowsTests(LsSessionFixture ls, LeftFx f, WebApiFixture web) { _f = f; _web = web; GlobalSetting.LoadAlarmSetting(); }

        // 연 창을 프로그램이 끝날 때처럼 닫는다 (FormClosed 에서 이벤트를 끊는다; 닫기 버튼은 숨기기만 한다):
        // 이 UI 스레드가 끝난 뒤 알람·매매설정 이벤트가 죽은 창으로 가지 않게
        public void Dispose() => _f.Ui(() =>
        {
            // ToList takes a snapshot first, because disposing a form removes it from
            // Application.OpenForms while the loop is still walking it.
            foreach (Form x in Application.OpenForms.Cast<Form>().Where(x => x != _f.Main).ToList())
            {
                // The protected OnFormClosed is called through reflection so the FormClosed
                // handlers run even though Close would only hide the window.
                typeof(Form).GetMethod("OnFormClosed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(x, new object[] { new FormClosedEventArgs(CloseReason.ApplicationExitCall) });
                x.Dispose();
            }
        });

        // 누르고 기다리지 않는다: 눌린 뒤 모달 창(메시지 상자, 설정 창)이 뜰 수 있다
        private void Click(SimpleButton btn) => _f.Main.BeginInvoke(new Action(btn.PerformClick));

        // 메뉴 버튼을 누르고 열린 창을 돌려준다
        private T Open<T>(SimpleButton btn) where T : Form
        {
            Click(btn);
            T frm = null;
            // The query runs on the UI thread because OpenForms and Visible belong to it. The
            // Visible filter skips hidden instances left over from earlier tests.
            Assert.True(TestEnv.Until(() => (frm = _f.Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible))) != null));
            return frm;
        }

        /// <summary>
        /// Single throws on zero or several matches, so a renamed or duplicated control fails the
        /// test instead of silently picking one.
        /// </summary>
        private static C Named<C>(Control root, string name) where C : Control => LeftFx.All<C>(root).Single(c => c.Name == name);
        /// <summary>
        /// Matches the grid's MainView name, such as gv종목, not the GridControl's own name.
        /// </summary>
        private static GridView Grid(Control root, string name) => LeftFx.All<DevExpress.XtraGrid.GridControl>(root).Select(g => (GridView)g.MainView).Single(v => v.Name == name);

        private string ReadBox() => _f.ReadBox();

        // 종목 그리드에서 종목을 더블클릭
        private void 종목더블클릭(Form frm, string code)
        {
            GridView v = Grid(frm, "gv종목");
            // LocateByValue returns a negative handle until the row is loaded, so this waits for
            // the grid to fill.
            Assert.True(TestEnv.Until(() => _f.Ui(() => v.LocateByValue("종목코드", code)) >= 0));
            _f.Ui(() =>
            {
                v.FocusedRowHandle = v.LocateByValue("종목코드", code);
                // The focused row is set first, so the double-click handler raised on the grid's
                // surface control acts on that stock.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(LeftFx.Surface(v), new object[] { EventArgs.Empty });
            });
        }

        /// <summary>
        /// Fills only the first price slot; 이상 true picks direction index 0 and false picks index
        /// 1, then saves, all within one UI call.
        /// </summary>
        private void 알람저장(FrmAlarm frm, string code, decimal price, bool 이상)
        {
            종목더블클릭(frm, code);
            _f.Ui(() =>
            {
                Named<SpinEdit>(frm, "spin가격1").Value = price;
                Named<ComboBoxEdit>(frm, "cbo방향1").SelectedIndex = 이상 ? 0 : 1;
                Named<SimpleButton>(frm, "btn저장").PerformClick();
            });
        }

        [Fact]
        public void 알람창에서_저장한_알람은_다시_불러와도_있고_가격0으로_저장하면_지워진다()
        {
            var frm = Open<FrmAlarm>(_f.Main.btn알람);
            알람저장(frm, "247540", 260000, true);
            GlobalSetting.LoadAlarmSetting();
            // Only the first of the four slots holds a price, and it survives the reload, so the
            // save reached the file.
            Assert.Equal(new double[] { 260000, 0, 0, 0 }, AlarmOperation.알람찾기("247540").가격);
            // 260000 with direction 0 is shown as "260,000↑" in the alarm column.
            Assert.Contains("260,000↑", _f.Ui(() => Grid(frm, "gv알람").GetRowCellDisplayText(0, "알람")));

            // A price of 0 removes the whole alarm, both in memory and, after the reload, on disk.
            알람저장(frm, "247540", 0, true);
            Assert.Null(AlarmOperation.알람찾기("247540"));
            GlobalSetting.LoadAlarmSetting();
            Assert.Null(AlarmOperation.알람찾기("247540"));
            _f.Ui(() => frm.Close());                                     // 닫으면 숨김: 같은 창이 다시 열린다
            Assert.Same(frm, Open<FrmAlarm>(_f.Main.btn알람));
        }

        [Fact]
        public void 가격칸을_비우고_저장하면_알람이_지워진다()
        {
            var frm = Open<FrmAlarm>(_f.Main.btn알람);
            알람저장(frm, "247540", 260000, true);
            _f.Ui(() =>
            {
                var spin = Named<SpinEdit>(frm, "spin가격1");
                // Setting "2" before "" mimics backspacing the last digit; the empty box must
                // count as a removal, not as that digit.
                spin.Text = "2";                                          // 지워 가다 남은 마지막 한 자리
                spin.Text = "";
                Named<SimpleButton>(frm, "btn저장").PerformClick();
            });
            Assert.Null(AlarmOperation.알람찾기("247540"));
        }

        [Fact]
        public void 체결이_알람가를_건너면_텔레그램이_한번만_간다()
        {
            GlobalSetting.TelegramBotToken = WebApiFixture.BotToken;
            GlobalSetting.TelegramChannel = "@healer_alarm";
            var frm = Open<FrmAlarm>(_f.Main.btn알람);
            double p = Market.Get("196170").Price;
            // The alarm line sits 5% above the current price, rounded to a tick. The trade at 6%
            // therefore crosses it upward.
            double line = Market.RoundToTick(p * 1.05);
            알람저장(frm, "196170", (decimal)line, true);
            _f.Ui(() => Named<CheckEdit>(frm, "chkAlarmOn").Checked = true);
            Broker.Current.SubscribeReal("196170");                     // 차트가 종목을 띄우면 하는 구독
            // Gives the real-time subscription time to settle before the trades arrive.
            System.Threading.Thread.Sleep(300);

            // Counts only alerts that begin with the bell, the stock name and this alarm price
            // with thousands separators.
            int Sent() => _web.Server.TelegramMessages.Count(m => m.Text.StartsWith("🔔 알테오젠 " + line.ToString("N0")));
            Market.Trade("196170", p, 10);                               // 첫 틱: 기준만
            Market.Trade("196170", Market.RoundToTick(p * 1.06), 10);    // 건넘
            Assert.True(TestEnv.Until(() => Sent() == 1));
            // The price drops back and then rises to 7%, crossing the line a second time. After
            // 1.5 s the count must still be 1.
            Market.Trade("196170", p, 10);
            Market.Trade("196170", Market.RoundToTick(p * 1.07), 10);    // 다시 건너도 슬롯당 한 번
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(1, Sent());
            // The alert quotes the price of the crossing trade and goes to the configured channel.
            Assert.Contains(_web.Server.TelegramMessages, m => m.Text.Contains("현재가 " + Market.RoundToTick(p * 1.06).ToString("N0")) && m.ChatId == "@healer_alarm");
        }

        [Fact]
        public void 매매설정창에서_저장하고_삭제한다()
        {
            var frm = Open<FrmTradeSetting>(_f.Main.btn매매설정);
            // The trade-setting window is owned by the main form.
            Assert.Same(_f.Main, _f.Ui(() => frm.Owner));
            종목더블클릭(frm, "086520");
            var edit = LeftFx.All<ucTradingEdit>(frm).Single();
            Assert.True(TestEnv.Until(() => _f.Ui(() => edit.Visible)));
            _f.Ui(() =>
            {
                Named<CheckEdit>(edit, "chk예약매수").Checked = true;
                // The amount is in 만원, so 300 is stored as 300 × 10,000 = 3,000,000, which is
                // asserted below.
                Named<SpinEdit>(edit, "spin예약금액").Value = 300;           // 만원
                Named<SpinEdit>(edit, "spin예약호가").Value = 85000;
                Named<SimpleButton>(edit, "btn완료").PerformClick();
            });
            Assert.Equal(3000000, TradingOperation.매매설정찾기("086520").예약매수금액);
            GridView list = Grid(frm, "gv매매설정");
            Assert.Equal("ON", _f.Ui(() => list.GetRowCellDisplayText(list.LocateByValue("종목코드", "086520"), "예약매수")));
            string file = Path.Combine(GlobalSetting.ProfileDir, "setting_trade.ini");
            // The file is snapshotted while the entry exists, so it can be put back after the
            // delete.
            byte[] saved = File.ReadAllBytes(file);

            // Deleting removes the entry from memory, from the list grid and, once reloaded, from
            // the file.
            _f.Ui(() => Named<SimpleButton>(edit, "btn삭제").PerformClick());
            Assert.Null(TradingOperation.매매설정찾기("086520"));
            Assert.True(_f.Ui(() => list.LocateByValue("종목코드", "086520")) < 0);
            GlobalSetting.LoadTradeSetting();
            Assert.Null(TradingOperation.매매설정찾기("086520"));          // 파일에서도 빠졌다

            // Restoring the snapshot and reloading brings back 85000, which shows that the earlier
            // save had written the entry to disk.
            File.WriteAllBytes(file, saved);                               // 저장 때의 파일에는 있었다
            GlobalSetting.LoadTradeSetting();
            Assert.Equal(85000, TradingOperation.매매설정찾기("086520").예약매수호가);
            TradingOperation.매매설정제거("086520");
        }

        [Fact]
        public void 설정창의_텔레그램_테스트는_틀린_토큰이면_실패와_사유를_보여준다()
        {
            var frm = Open<FrmKeySetting>(_f.Main.btn설정);
            _f.Ui(() =>
            {
                Named<TextEdit>(frm, "txtToken").Text = "123:WRONG";
                Named<TextEdit>(frm, "txtChannel").Text = "@healer_alarm";
            });
            // Posted rather than run directly, because the result comes up in a modal message box
            // that ReadBox then reads.
            Click(Named<SimpleButton>(frm, "btnTest"));
            string text = ReadBox();
            Assert.Contains("전송 실패", text);
            Assert.Contains("401", text);
            Assert.Contains("Unauthorized", text);
            _f.Ui(() => frm.Close());
        }

        [Fact]
        public void 설정창에_칸보다_긴_토큰을_쳐도_UI_스레드가_답한다()
        {
            var frm = Open<FrmKeySetting>(_f.Main.btn설정);
            TextEdit box = Named<TextEdit>(frm, "txtToken");
            _f.Ui(() => { box.Text = ""; box.Focus(); });
            foreach (char ch in WebApiFixture.BotToken)                    // 한 글자씩 (칸을 넘으면 글이 옆으로 밀린다)
                _f.Main.BeginInvoke(new Action(() => box.SelectedText = ch.ToString()));
            // Posted messages run in order, so this read runs only after every character. If the
            // wait times out, the UI thread has stopped answering.
            IAsyncResult read = _f.Main.BeginInvoke(new Func<string>(() => box.Text));
            Assert.True(read.AsyncWaitHandle.WaitOne(5000));
            Assert.Equal(WebApiFixture.BotToken, (string)_f.Main.EndInvoke(read));
            _f.Ui(() => frm.Close());
        }

        // ── 룰북: 차트(FrmMain.uct)에 보이는 캔들이 있어야 한다 ──

        private FrmRoleBookTest 룰북창()
        {
            string dir = Path.Combine(TestEnv.Dir, "RoleBook");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "룰북.txt"), "룰북: 20일선 위 눌림목은 매수, 아래는 관망");
            // The chart follows the stock chosen here. The wait below lasts until it reports
            // visible candle text.
            _f.Ui(() => GlobalCurrent.종목선정("005930"));                         // 프로그램에서 종목을 고르듯 UI 스레드에서 (차트가 따라 그린다)
            Assert.True(TestEnv.Until(() => _f.Ui(() => _f.Main.uct.GetVisibleCandleText()) != null));
            var frm = Open<FrmRoleBookTest>(_f.Main.btn룰북);
            Click(Named<SimpleButton>(frm, "btnLoadRoleBook"));
            Assert.Contains("룰북 로드 완료", ReadBox());
            return frm;
        }

        [Fact]
        public void 룰북_판정요청은_답과_캔들을_판정요청_파일에_남긴다()
        {
            var frm = 룰북창();
            _f.Ui(() =>
            {
                Named<TextEdit>(frm, "txtDeepSeekApiKey").Text = WebApiFixture.DeepSeekKey;
                Named<SimpleButton>(frm, "btnSendDecisionRequest").PerformClick();
            });
            string dir = Path.Combine(TestEnv.Dir, "RoleBook", "판정요청");
            Assert.True(TestEnv.Until(() => Directory.Exists(dir) && Directory.GetFiles(dir, "*.txt").Any()));
            // Single expects exactly one request file from this send.
            string saved = File.ReadAllText(Directory.GetFiles(dir, "*.txt").Single());
            Assert.Contains("[응답]", saved);
            // 종목명·머리줄·가장 오래된 보이는 봉 (마지막 봉은 체결로 바뀔 수 있다)
            Assert.Contains(string.Join("\n", _f.Ui(() => _f.Main.uct.GetVisibleCandleText()).Split('\n').Take(3)), saved);
            Assert.Contains("판정:", _f.Ui(() => Named<DevExpress.XtraRichEdit.RichEditControl>(frm, "rEditConversationDisplay").Text));
        }

        [Fact]
        public void 룰북_정답지_저장은_글과_차트_PNG_를_남긴다()
        {
            var frm = 룰북창();
            _f.Ui(() => Named<MemoEdit>(frm, "memoEditCorrect").Text = "눌림목 매수가 맞다");
            Click(Named<SimpleButton>(frm, "btnSaveCorrect"));
            Assert.Contains("정답지 저장 완료", ReadBox());
            // The answer text and its chart image share a base name, and the image must not be
            // empty.
            string txt = Directory.GetFiles(Path.Combine(TestEnv.Dir, "RoleBook", "정답지"), "*.txt").Single();
            Assert.StartsWith("[정답]", File.ReadAllText(txt));
            Assert.True(new FileInfo(Path.ChangeExtension(txt, ".png")).Length > 0);
            // Clear empties the answer memo.
            _f.Ui(() => Named<SimpleButton>(frm, "btnClear").PerformClick());
            Assert.Equal("", _f.Ui(() => Named<MemoEdit>(frm, "memoEditCorrect").Text));
        }
    }
}
