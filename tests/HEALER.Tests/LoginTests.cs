/*
 * These tests exercise broker login and post-login setup. The login dialog runs modally on the
 * shared UI thread: its private editors are filled by reflection, its private click handler is
 * called directly, and the status label's text is returned. One test checks input validation
 * without any login event being raised. Another checks that a successful login closes the dialog
 * with OK and that post-login preparation loads stocks, settings and a server user id. A separate
 * test drives the broker singleton through login, a daily chart request and a market buy. It waits
 * on events through blocking collections and polling.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using StandIn.Market;
using Xunit;

namespace HEALER.Tests
{
    // 로그인 창을 테스트의 UI 스레드에 띄워 입력을 채우고, 창의 로그인 버튼 처리기를 그대로 부른다
    [Collection("LS")]
    public class LoginTests
    {
        public LoginTests(LsSessionFixture f) { }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so it is started with BeginInvoke. The
        /// constructor then waits for Shown, so Click never reaches a form that is not yet
        /// displayed.
        /// </summary>
        private sealed class Login
        {
            public FrmLSLogin Form;
            private readonly ManualResetEventSlim _shown = new ManualResetEventSlim();

            public Login()
            {
                // 프로그램처럼 메인 창과 같은 UI 스레드에서 (Mono 의 캐럿은 스레드를 가리지 않는 하나뿐이다)
                TestEnv.Ui.BeginInvoke(new Action(() => { Form = Program.로그인창(); Form.Shown += (s, e) => _shown.Set(); Form.ShowDialog(); }));
                // Wait returns false after 20 seconds without Shown, which fails the test instead
                // of hanging it.
                Assert.True(_shown.Wait(20000));
            }

            /// <summary>
            /// If a field is renamed, GetField returns null and this throws NullReferenceException.
            /// </summary>
            private T Field<T>(string name) => (T)typeof(FrmLSLogin).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

            /// <summary>
            /// Invoke runs on the dialog's thread, whose modal loop keeps pumping messages. The
            /// handler runs synchronously, so the label already holds its message on return.
            /// </summary>
            public string Click(string id, string pw, bool real, string cert) => (string)Form.Invoke(new Func<string>(() =>
            {
                Field<TextEdit>("txtLsId").Text = id;
                Field<TextEdit>("txtLsPw").Text = pw;
                Field<TextEdit>("txtLScerPw").Text = cert;
                Field<CheckEdit>("chkReal").Checked = real;
                typeof(FrmLSLogin).GetMethod("btnLogin_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { null, EventArgs.Empty });
                return Field<LabelControl>("lblRog").Text;
            }));
        }

        [Fact]
        public void 빈_ID_와_실서버의_빈_인증서_비밀번호는_로그인하지_않고_창이_알린다()
        {
            int logins = 0;
            // Counts every raise of EbestLogined. The finally block unsubscribes it so later tests
            // in the collection are unaffected.
            ClassEbest.MyDelegateLogin h = ok => logins++;
            ClassEbest.EbestLogined += h;
            try
            {
                var w = new Login();
                Assert.Equal("LS증권 ID를 입력하세요.", w.Click("", "pw", false, ""));
                Assert.Equal("LS증권 공인인증 비밀번호를 입력하세요.", w.Click("tester", "pw", true, ""));
                // Gives any asynchronous login time to raise the event before asserting zero.
                Thread.Sleep(500);
                Assert.Equal(0, logins);
                // Closing on the dialog's own thread ends the modal loop started in the
                // constructor.
                w.Form.Invoke(new Action(w.Form.Close));
            }
            finally { ClassEbest.EbestLogined -= h; }
        }

        [Fact]
        public void LS_로그인이_되면_창은_OK_로_닫히고_시작_준비가_종목과_설정과_서버자료를_채운다()
        {
            GlobalSetting.SaveTelegramSetting("7000000001:AAStandInHealerAlarmBotToken", "@healer_alarm");
            // Clearing the channel lets the check on the channel after preparation prove that it
            // was reloaded from the saved setting.
            GlobalSetting.TelegramChannel = "";

            var w = new Login();
            w.Click("tester", "pw", false, "");
            Assert.True(TestEnv.Until(() => w.Form.IsDisposed || !w.Form.Visible));
            Assert.Equal(DialogResult.OK, w.Form.DialogResult);
            Assert.Equal(1, GlobalValue.증권사번호);

            Program.로그인후준비();
            Assert.True(GlobalCurrent.초기로딩완료);
            Assert.Equal(Market.Stocks.Count, GlobalValue.jmDic.Count);
            Assert.Equal("@healer_alarm", GlobalSetting.TelegramChannel);   // 설정 불러오기
            Assert.True(MySocket.GetUseridInt() > 0);                       // HEALER 서버 로그인
        }
    }

    // 유진: Champion 대역으로 로그인 → 일봉 → 주문 (증권사는 프로세스당 한 번 정해지므로 YujinBroker 를 직접 쓴다)
    [Collection("LS")]
    public class YujinTests
    {
        public YujinTests(LsSessionFixture f) { }

        [Fact]
        public void 유진_로그인_일봉_시장가_매수체결()
        {
            YujinBroker b = YujinBroker.Instance;
            bool? ok = null;
            b.Logined += x => ok = x;
            // An empty return means the request was accepted; the actual result arrives later
            // through Logined.
            Assert.Equal("", (string)TestEnv.Ui.Invoke(new Func<string>(() => b.Login(false, "healer", "pw", "cert"))));
            Assert.True(TestEnv.Until(() => ok.HasValue) && ok.Value);
            Assert.Contains(Market.AccountNo, b.GetAccountList());

            var charts = new BlockingCollection<ChartItems>();
            b.DailyChartReceived += c => charts.Add(c);
            b.RequestDailyChart("000660", 차트주기.일, 50, false, ChartCursor.Start);
            // TryTake blocks for up to 20 seconds waiting for the first chart.
            Assert.True(charts.TryTake(out ChartItems day, 20000));
            Assert.Equal(50, day.chartTable.Rows.Count);
            Assert.Equal(2, day.joogi);                 // 차트는 요청한 주기의 응답만 그린다

            var reports = new BlockingCollection<OrderReport>();
            b.OrderReported += r => reports.Add(r);
            Boyoo.현재계좌번호 = Market.AccountNo;
            Boyoo.현재계좌비밀번호 = Market.AccountPassword;
            b.SendOrder(new ORDER("KRX", 신정취.신규주문, "035420", "2", "0", "2", "03", "", 2));
            // Only a fill report for the ordered code satisfies the wait; other report kinds are
            // ignored.
            Assert.True(TestEnv.Until(() => reports.ToArray().Length > 0 && Array.Exists(reports.ToArray(), r => r.종류 == OrderReportType.체결 && r.종목코드 == "035420")));
        }
    }
}
