/*
 * LsSessionFixture opens the one broker session for the test process, the way the program does. It
 * selects LsBroker, logs in on the UI thread, then loads the stock master. TestEnv's static
 * constructor runs first: it creates a temporary data folder, starts a local HEALER server, points
 * environment variables at both, and starts the STA thread that every window runs on.
 * LsSessionTests check what login loads, chart replies and real-time ticks. LsAccountOrderTests
 * refresh the balance and send orders through MaemaeTime, comparing Boyoo with Market's account.
 * Every class joins the "LS" collection so the single broker choice is shared.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using HealerServerStandIn;
using StandIn.Market;
using Xunit;

namespace HEALER.Tests
{
    // 프로그램이 하듯 LS 세션을 한 번 연다: Broker.Current = LsBroker → ClassEbest 로그인 → 종목 마스터.
    // 증권사는 프로세스당 한 번만 정해지므로 LS 를 쓰는 테스트는 모두 이 컬렉션에 있다.
    public sealed class LsSessionFixture
    {
        public const string Account = "55501234501", Password = "0000";   // stubs/Market 계좌
        /// <summary>
        /// Set from the login event; false if login failed or never reported within the wait.
        /// </summary>
        public bool LoginOk;

        public LsSessionFixture()
        {
            TestEnv.Init();
            // AutoTicks is turned off before login and before any subscription.
            Market.AutoTicks = false;

            var done = new ManualResetEventSlim();
            // Registered before Login so the result cannot be missed; the handler stays attached
            // for the process.
            ClassEbest.EbestLogined += ok => { LoginOk = ok; done.Set(); };
            // Must come before the next line, which logs in through Broker.Current.
            Broker.SetCurrent(LsBroker.Instance);
            // 프로그램처럼 UI 스레드에서 로그인한다 (xingAPI 숨김 창이 그 스레드에 생긴다)
            TestEnv.Ui.Invoke(new Action(() => Broker.Current.Login(false, "tester", "pw", "")));
            // The Wait result is ignored: on timeout LoginOk stays false and tests that assert it
            // fail.
            done.Wait(30000);
            if (LoginOk)
            {
                // The stock master is requested only after a successful login; Until waits up to
                // 20 s for the load to finish but does not fail.
                Broker.Current.RequestJmMaster();
                TestEnv.Until(() => GlobalCurrent.초기로딩완료);
            }
        }
    }

    /// <summary>
    /// Binds the name "LS" to a single fixture instance shared by every class marked with that
    /// collection.
    /// </summary>
    [CollectionDefinition("LS")]
    public class LsCollection : ICollectionFixture<LsSessionFixture> { }

    // 테스트 프로세스 하나에 설정 하나: HEALER_DIR(임시 폴더), XINGAPI_DIR(exe 옆에 복사된 대역 Res/),
    // HEALER 서버 대역 (MySocket 이 처음 쓰이기 전에 주소를 돌린다)
    public static class TestEnv
    {
        /// <summary>
        /// A unique temporary folder per process, so runs never share settings or server storage.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "healer-test-" + Guid.NewGuid().ToString("N"));
        public static readonly HealerServer Server = new HealerServer();
        /// <summary>테스트의 UI 스레드 (프로그램의 메인 스레드 자리): 메인 창이 여기서 돈다</summary>
        public static System.Windows.Forms.Control Ui;

        /// <summary>
        /// Order matters: the environment variables and the server must exist before any code reads
        /// them, and the UI thread must be live before Ui is published.
        /// </summary>
        static TestEnv()
        {
            Environment.SetEnvironmentVariable("HEALER_DIR", Dir);
            Environment.SetEnvironmentVariable("XINGAPI_DIR", AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(Dir);
            // Starts on port 0, then publishes whatever port the server reports through
            // HEALER_SERVER_PORT.
            Server.Start(0, Path.Combine(Dir, "healer_server_store.json"));
            Environment.SetEnvironmentVariable("HEALER_SERVER_HOST", "127.0.0.1");
            Environment.SetEnvironmentVariable("HEALER_SERVER_PORT", Server.Port.ToString());

            // Program.Main 처럼 동기화 컨텍스트를 xingAPI 창 스레드보다 먼저 이 스레드에서 만든다
            var ready = new ManualResetEventSlim();
            System.Windows.Forms.Control ui = null;      // (정적 생성자가 끝나기 전에 다른 스레드가 정적 필드를 건드리면 서로 기다린다)
            var t = new Thread(() =>
            {
                // The synchronization context is installed on the new thread before any control is
                // created there.
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                ui = new System.Windows.Forms.Control();
                // CreateControl gives the control a handle on this thread, which other threads
                // need before they can Invoke through it.
                ui.CreateControl();
                ready.Set();
                // Pumps messages for the rest of the process; every window the tests open runs on
                // this loop.
                System.Windows.Forms.Application.Run();
            }) { IsBackground = true };
            // WinForms needs a single-threaded apartment.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ready.Wait();
            Ui = ui;
        }

        /// <summary>
        /// Empty on purpose: calling it forces the static constructor above to run.
        /// </summary>
        public static void Init() { }

        /// <summary>
        /// Polls every 20 ms and checks once more at the end. With the default 20000 ms that is up
        /// to 1000 polls; the time cond itself takes is not counted.
        /// </summary>
        public static bool Until(Func<bool> cond, int ms = 20000)
        {
            for (int t = 0; t < ms; t += 20)
            {
                if (cond()) return true;
                Thread.Sleep(20);
            }
            return cond();
        }
    }

    [Collection("LS")]
    public class LsSessionTests
    {
        private readonly LsSessionFixture _f;
        public LsSessionTests(LsSessionFixture f) { _f = f; }

        [Fact]
        public void 로그인하면_계좌와_종목마스터와_지수일봉이_들어온다()
        {
            Assert.True(_f.LoginOk);
            // The fixture's account must appear in the account list filled at login.
            Assert.Contains(LsSessionFixture.Account, Boyoo.계좌리스트);
            Assert.Equal(Market.Stocks.Count, GlobalValue.jmDic.Count);
            JM jm = GlobalValue.jmDic["005930"];
            Assert.Equal("삼성전자", jm.종목명);
            Assert.Equal("1", jm.시장구분);
            Assert.Equal(Market.Get("005930").Upper, jm.상한가);
            // The stock table and the dictionary must hold the same number of stocks.
            Assert.Equal(GlobalValue.jmDic.Count, GlobalCurrent.jmTable.Rows.Count);
            // Index closes arrive after login, so they are polled for rather than read at once.
            Assert.True(TestEnv.Until(() => GlobalChart.KosdaqClose != null && GlobalChart.KospiClose != null));
            Assert.True(GlobalChart.KospiDates.Zip(GlobalChart.KospiDates.Skip(1), (a, b) => a < b).All(x => x));   // 날짜 오름차순
        }

        [Fact]
        public void 일봉과_분봉이_ChartItems_로_온다()
        {
            var got = new BlockingCollection<ChartItems>();
            // Both handlers feed the same collection, so each TryTake gets the next reply of
            // either kind.
            Action<ChartItems> day = c => got.Add(c), min = c => got.Add(c);
            ClassEbest.EbestChartReceive8410 += day;
            ClassEbest.EbestChartReceive8412 += min;
            try
            {
                ClassEbest.Get8410("000660", "2", "120", false, "");
                Assert.True(got.TryTake(out ChartItems d, 20000));
                Assert.Equal("000660", d.shcode.Trim());
                // Exactly 120 rows must match the count passed to Get8410.
                Assert.Equal(120, d.chartTable.Rows.Count);

                ClassEbest.Get8412("000660", "5", true, Market.SessionDay, "100", false, "", "");   // 주말이면 마지막 영업일
                Assert.True(got.TryTake(out ChartItems m, 20000));
                Assert.Equal(8412, m.xaqNumber);
                Assert.True(m.chartTable.Rows.Count > 0);
            }
            finally
            {
                ClassEbest.EbestChartReceive8410 -= day;
                ClassEbest.EbestChartReceive8412 -= min;
            }
        }

        [Fact]
        public void 구독한_종목의_체결이_JM_을_바꾸고_EbestRealChegyul_을_낸다()
        {
            var ticks = new BlockingCollection<(string code, double price)>();
            // Only code and price are recorded; high, low and volume are ignored.
            ClassEbest.MyDelegateRealChegyul h = (code, price, high, low, vol) => ticks.Add((code, price));
            ClassEbest.EbestRealChegyul += h;
            try
            {
                Broker.Current.SubscribeReal("035720");
                // The pause lets the subscription take effect before the trade.
                Thread.Sleep(300);
                // A price 2% above the current one, rounded to a valid tick, so the trade is a
                // clear change.
                double p = Market.RoundToTick(Market.Get("035720").Price * 1.02);
                Market.Trade("035720", p, 10);
                Assert.True(ticks.TryTake(out var t, 20000));
                Assert.Equal(("035720", p), t);
                // The tick must also update the stock's current price in the dictionary.
                Assert.Equal(p, GlobalValue.jmDic["035720"].현재가);
            }
            finally { ClassEbest.EbestRealChegyul -= h; }
        }
    }
}

namespace HEALER.Tests
{
    // 계좌를 고르면(FrmAccountSelect 가 하듯) 예수금·보유·미체결이 Boyoo 로, 주문은 MaemaeTime → Broker.Current 로
    [Collection("LS")]
    public class LsAccountOrderTests
    {
        private readonly LsSessionFixture _f;
        /// <summary>
        /// Each test starts with the fixture's account and password selected, as account selection
        /// would leave them.
        /// </summary>
        public LsAccountOrderTests(LsSessionFixture f)
        {
            _f = f;
            Boyoo.현재계좌번호 = LsSessionFixture.Account;
            Boyoo.현재계좌비밀번호 = LsSessionFixture.Password;
        }

        private static void 잔고새로고침()
        {
            // Cash is zeroed so that a positive value can only come from the new reply.
            Boyoo.Cash = 0;
            ClassEbest.RequestToLS_T0424Have();
            // Waits until cash, holdings count and open-orders count are all positive.
            Assert.True(TestEnv.Until(() => Boyoo.Cash > 0 && Boyoo.CntHave > 0 && Boyoo.CntNone > 0));
            Thread.Sleep(300);      // 앞 테스트가 계좌를 고르며 낸 예수금 조회의 답이 먼저 왔을 수 있다: 이 조회의 답(약 50ms 뒤)까지 지나간 뒤
        }

        /// <summary>
        /// Only the first CntNone slots count; null slots are skipped.
        /// </summary>
        private static NONE[] 미체결(string code) => Boyoo.ArrayNone.Take(Boyoo.CntNone).Where(n => n != null && n.종목코드 == code).ToArray();

        [Fact]
        public void 계좌를_고르면_예수금_보유_미체결이_Boyoo_에_찬다()
        {
            잔고새로고침();
            // Holding Market.Sync keeps the market's account from changing while it is compared.
            lock (Market.Sync)
            {
                Assert.Equal(Market.Account.OrderableCash, Boyoo.Cash);
                foreach (Holding h in Market.Account.Holdings)
                {
                    JM jm = GlobalValue.jmDic[h.Code];
                    // Credit holdings are matched among the stock's slices by loan date; cash
                    // holdings are compared with jm.have.
                    HAVE have = h.Credit ? jm.HaveSlicesSnapshot().Single(x => x.is신용 && x.대출일자 == h.LoanDate) : jm.have;
                    Assert.Equal(h.Qty, have.보유수량);
                }
                // Every open order in the market account must be found in Boyoo by account and
                // order number.
                foreach (Order o in Market.Account.OpenOrders)
                    Assert.NotNull(Boyoo.미체결찾기(LsSessionFixture.Account, o.No.ToString()));
            }
        }

        [Fact]
        public void 시장가_매수는_체결되어_보유가_늘고_취소하면_미체결이_빠진다()
        {
            잔고새로고침();
            JM jm = GlobalValue.jmDic["051910"];
            long before = jm.have.보유수량;
            MaemaeTime.주문전송해야함("", "KRX", jm, 신정취.신규주문, 3, 0, "2", "03", "", "000");
            // The buy of 3 must raise the holding by exactly 3.
            Assert.True(TestEnv.Until(() => jm.have.보유수량 == before + 3));

            // 현재가 -10% 지정가 매수는 미체결로 남고, 취소하면 빠진다
            long low = (long)Market.RoundToTick(jm.현재가 * 0.9);
            MaemaeTime.주문전송해야함("", "KRX", jm, 신정취.신규주문, 2, low, "2", "00", "", "000");
            // Exactly one open order must appear for the stock, and the cancel-all call must
            // remove it.
            Assert.True(TestEnv.Until(() => 미체결(jm.종목코드).Length == 1));
            Boyoo.특정종목전체취소주문하기(jm);
            Assert.True(TestEnv.Until(() => 미체결(jm.종목코드).Length == 0));
        }

        [Fact]
        public void 예수금을_넘는_매수는_거부되고_미리_뺀_현금이_돌아온다()
        {
            잔고새로고침();
            // Set high here and checked unchanged afterward.
            Boyoo.운용자금 = 1000000000;
            long cash = Boyoo.Cash;
            JM jm = GlobalValue.jmDic["005380"];
            long price = (long)jm.현재가;
            // Ten shares over what cash covers: for example cash 5,000,000 at price 200,000 gives
            // 25 + 10 = 35 shares.
            long qty = cash / price + 10;
            MaemaeTime.주문전송해야함("", "KRX", jm, 신정취.신규주문, qty, price, "2", "00", "", "000");
            Assert.True(Boyoo.Cash < cash);                                          // 송신 전에 미리 뺐다
            // After the rejection the held-back amount must be returned in full, with 운용자금
            // unchanged.
            Assert.True(TestEnv.Until(() => Boyoo.Cash == cash && Boyoo.운용자금 == 1000000000));
            // A rejected order must not leave an open order behind.
            Assert.Empty(미체결(jm.종목코드));
        }
    }
}
