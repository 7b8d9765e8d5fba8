/*
 * Implements IBroker on top of the Champion ActiveX agent. A host form on a UI thread owns the
 * agent, and public calls are moved onto that thread through Ui or UiSync. Queries go through
 * Request, which stores a Tran under the agent's request id so that OnTranData can hand the reply
 * to that Tran's OnData or OnError callback. Paged TRs re-issue themselves with the next key that
 * comes back. Real-time ticks, quotes and order notices arrive through OnRealData and update the
 * shared JM entries and Boyoo account state before events are raised. Login must finish the
 * version-check round trip before CommLogin runs, and queries, orders, subscriptions and the
 * margin sweep need a logged-in agent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AxChampionCommAgentLib;

namespace HEALER
{
    /// <summary>
    /// 증권사 중립 IBroker 의 유진투자증권(Champion OpenAPI) 구현.
    /// Champion 은 ActiveX(AxChampionCommAgent)라서 YujinHostForm 이 UI 스레드에서 품고, 에이전트 호출·조회 응답·실시간이
    /// 모두 그 스레드에서 일어난다. 공개 메서드는 아무 스레드에서나 불러도 되고 일은 UI 스레드로 넘긴다.
    /// 주문통보 처리(보유/미체결/현금)는 LsBroker 의 SC0~SC4 와 같은 규칙이고, 같은 코드는 LsBroker 의 internal static 을 함께 쓴다.
    /// </summary>
    /// <remarks>
    /// Champion OpenAPI 이름 — 메서드(CommLogin, GetAccInfo, CreateRequestID, SetTranInputData, RequestTran, GetCommRecvOptionValue,
    /// GetTranOutputRowCnt, GetTranOutputData, ReleaseRqId, RegisterReal, UnRegisterReal, AllUnRegisterReal, GetRealOutputData,
    /// GetShCode, GetLastErrMsg, CommLogout, GetApiAgentModulePath), 버전처리(ChampionOpenAPIVersionProcess.exe "/창핸들" → WM 7422),
    /// TR(msvctstk, stpbid, OTD1101U, OTD1102U, OTD3108Q, OTD3205Q, OTD4105Q)과 실시간(1 S01, 21 S00, 191 RSC)의 항목 이름은
    /// 유진 공개 예제·TRAN/Real 서비스 IO 문서에 있는 그대로다.
    /// 정한 것: 종목 마스터 TR(stjmmst — 문서에서 찾지 못함)과 OTD4757Q 의 항목(ITEM_COD → CRD_MA_R).
    /// </remarks>
    public sealed class YujinBroker : IBroker
    {
        /// <summary>
        /// The only instance, because the constructor is private. The host form and the agent are
        /// created later, on the first Login, by EnsureHost.
        /// </summary>
        public static readonly YujinBroker Instance = new YujinBroker();

        // 로그인 콤보가 만지므로 생성은 가볍게 — 폼/에이전트는 Login 에서 만든다
        private YujinBroker() { }

        // ───────────────── TR / 실시간 코드 ─────────────────
        private const string TR_JM_MASTER = "stjmmst";   // 종목 마스터 전체 (정한 이름: 문서에서 찾지 못함 — 항목은 stmst2 의 이름을 따름)
        private const string TR_CHART = "msvctstk";      // 주식차트시세 array (틱/초/분/일/주/월)
        private const string TR_HOGA = "stpbid";         // 주식 종목 우선호가
        private const string TR_CASH = "OTD3205Q";       // 위탁 계좌 예수금 현황
        private const string TR_HAVE = "OTD3108Q";       // 주식 계좌별 잔고 array
        private const string TR_NONE = "OTD4105Q";       // 계좌별 당일 체결/미체결 array
        private const string TR_ORDER = "OTD1101U";      // 주식 주문
        private const string TR_MODIFY = "OTD1102U";     // 주식 정정/취소 주문
        private const string TR_MARGIN = "OTD4757Q";     // 종목 신용증거금율 (항목은 정한 것)

        private const int REAL_HOGA = 1;                 // S01 주식 종목 우선호가
        private const int REAL_TICK = 21;                // S00 주식 체결
        private const int REAL_ORDER = 191;              // RSC 주식 주문/체결 통보 (키 = 사용자ID 대문자)
        /// <summary>
        /// OnOrderNotice compares the CONNCHK item with this value. Any other value marks the
        /// notice as an order placed outside this API, and 접수 then makes the pre-deductions itself.
        /// </summary>
        private const string 주문매체_OPENAPI = "060";    // RSC connchk: 이 API 로 낸 주문
        private const int WM_VERSION_CHECK = 7422;

        /// <summary>
        /// Used as the WinForms timer interval, and each tick sends at most one OTD4757Q. A queue
        /// of 20 codes therefore drains in about 5 seconds.
        /// </summary>
        private const int 증거금조회간격ms = 250;          // 신용증거금율 스윕 — TR 초당 전송 제한 안쪽 (초당 4건)
        /// <summary>
        /// Freshness window for EnsureMarginSweep. A code that was asked within the last 30 minutes
        /// is not queued again.
        /// </summary>
        private const int 증거금재조회분 = 30;             // 받은 증거금율은 30분 동안 다시 묻지 않는다
        /// <summary>
        /// Freshness window for EnqueueMarginCodes. It is shorter, so codes that failed or got no
        /// answer can be retried after a minute.
        /// </summary>
        private const int 증거금재시도초 = 60;             // 미수신/불가 종목 재요청 간격

        public int BrokerId { get { return 2; } }
        public string BrokerName { get { return "유진투자증권"; } }
        public bool SupportsNxt { get { return false; } }
        /// <summary>
        /// Needs both the login flag and a live host form. Once the form is disposed this reads
        /// false even if _loggedIn was never reset.
        /// </summary>
        public bool IsConnected { get { return _loggedIn && _host != null && !_host.IsDisposed; } }
        public string ServerModeText { get { return GlobalValue.실서버여부 ? "실서버" : "모의투자"; } }

        /// <summary>
        /// Events fire on the thread that runs the raising code. TR and real-time handlers raise
        /// them on the UI thread, but early Login failures and the "not connected" results of
        /// RequestCash, RequestHave and RequestNone are raised on the caller's thread.
        /// </summary>
        public event Action<bool> Logined;
        public event Action<ChartItems> DailyChartReceived;
        public event Action<ChartItems> MinuteChartReceived;
        public event Action<RealChegyul> ChegyulReceived;
        public event Action<RealHoga> HogaReceived;
        public event Action<bool, string> CashReceived;
        public event Action<bool, string> HaveReceived;
        public event Action<bool, string> NoneReceived;
        public event Action<OrderReport> OrderReported;

        private YujinHostForm _host;
        /// <summary>
        /// Returns null once the host is missing or disposed. Out, Out2, Rows and R dereference it
        /// without a check, so they may only run inside callbacks whose caller has already checked
        /// Ax.
        /// </summary>
        private AxChampionCommAgent Ax { get { var h = _host; return h == null || h.IsDisposed ? null : h.Ax; } }

        /// <summary>
        /// Volatile because IsConnected and Login read it from any thread while the UI thread
        /// writes it during login and logout.
        /// </summary>
        private volatile bool _loggedIn;
        /// <summary>
        /// Set by StartVersionCheck. It is cleared either by the WM 7422 handler or by the
        /// 60-second timeout, whichever runs first. While it is set, another Login call returns at
        /// once instead of starting a second version-check process.
        /// </summary>
        private bool _loginPending;
        /// <summary>
        /// The passwords are kept only between Login and OnVersionCheckReceived, which blanks them
        /// right after CommLogin whatever the result.
        /// </summary>
        private string _userId = "", _pw = "", _certPw = "";
        /// <summary>
        /// One-shot timeout for the version check. It is replaced on each start and disposed when
        /// the window message arrives.
        /// </summary>
        private System.Threading.Timer _loginTimer;

        /// <summary>조회 요청 추적 (UI 스레드 전용) — 키 = 요청 ID</summary>
        private readonly Dictionary<int, Tran> _trans = new Dictionary<int, Tran>();
        /// <summary>이 API 로 낸 주문 — 키 = 주문번호(앞 0 제거). 주문통보의 신용 정보와 거부 환원에 쓴다</summary>
        private readonly ConcurrentDictionary<string, ORDER> _orders = new ConcurrentDictionary<string, ORDER>();
        /// <summary>주문통보 중복 가드 (LsBroker._scProcessed 와 같은 목적)</summary>
        private readonly ConcurrentDictionary<string, bool> _processed = new ConcurrentDictionary<string, bool>();
        /// <summary>실시간 구독 참조수 (UI 스레드 전용)</summary>
        private readonly Dictionary<string, int> _realRefs = new Dictionary<string, int>();

        /// <summary>
        /// State for one outstanding TR. Request fills Code. OnTranData fills NextGb and NextKey
        /// from the receive options before it calls OnData or OnError. Order is set only for order
        /// TRs, so the reply and reject handlers can reach the ORDER.
        /// </summary>
        private sealed class Tran
        {
            public string Code = "";
            public Action<Tran> OnData;
            public Action<Tran, string> OnError;
            public ORDER Order;
            public string NextGb = "", NextKey = "";
            /// <summary>
            /// Set when the Tran object is built, not when it is sent. PruneTrans drops entries
            /// older than 120 seconds by this time.
            /// </summary>
            public DateTime At = DateTime.Now;
            /// <summary>
            /// Only "6" and "7" count as more pages. An empty string or any other value ends a
            /// paging chain.
            /// </summary>
            public bool HasNext { get { return NextGb == "6" || NextGb == "7"; } }
        }

        // ============================================================
        //  UI 스레드
        // ============================================================

        /// <summary>YujinHostForm + 에이전트를 UI 스레드에 만든다. 메시지 루프가 없는 스레드(테스트 등)에서는 전용 UI 스레드를 띄운다 (Windows).</summary>
        private string EnsureHost()
        {
            // The empty string is the success result that Login checks with err.Length > 0.
            if (_host != null && !_host.IsDisposed) return "";
            Exception err = null;
            YujinHostForm made = null;
            Action create = delegate
            {
                try { var f = new YujinHostForm(this); f.CreateAgent(); made = f; }
                catch (Exception ex) { err = ex; }
            };
            // The first open form is used as the owner to invoke onto when the calling thread has
            // no message loop of its own.
            Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            // Four paths. A thread that already runs a loop builds the form directly. Otherwise a
            // live owner form builds it synchronously on its own thread. Under Mono it is built on
            // the calling thread. As a last resort a dedicated STA thread is started that builds
            // the form and then pumps messages.
            if (Application.MessageLoop)
                create();
            else if (owner != null && owner.IsHandleCreated && !owner.IsDisposed)
                owner.Invoke(create);
            else if (Type.GetType("Mono.Runtime") != null)
                create();       // Mono: 메시지 루프는 UI 스레드 하나만 (둘째 루프는 X 이벤트를 가로챈다) — 부르는 스레드에 만든다
            else
            {
                // Signalled once creation has finished, whether it succeeded or not, so the caller
                // does not block for the whole timeout when creation fails.
                var ready = new ManualResetEventSlim();
                var t = new Thread(delegate ()
                {
                    create();
                    ready.Set();
                    // The message loop starts only when creation succeeded. After a failure the
                    // thread simply ends and err carries the exception back.
                    if (err == null) Application.Run();
                }) { IsBackground = true, Name = "YujinUI" };
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                // After 20 seconds an error is returned and _host stays unset, even if creation
                // completes later on that thread.
                if (!ready.Wait(20000)) return "챔피언 에이전트 생성 시간 초과";
            }
            // A missing form with no exception is reported with the "unknown" text.
            if (err != null || made == null) return "챔피언 에이전트 생성 실패: " + (err != null ? err.Message : "알 수 없음");
            _host = made;
            return "";
        }

        /// <summary>UI 스레드에서 (비동기) — 이미 UI 스레드면 바로</summary>
        private bool Ui(Action a)
        {
            // Returns false when there is no live host or when BeginInvoke throws. RequestCash,
            // RequestHave, RequestNone, SendOrder and StartMarginSweep treat false as "not
            // connected".
            var h = _host;
            if (h == null || h.IsDisposed) return false;
            try
            {
                // From another thread the action is only queued, so true means "scheduled", not
                // "done". Exceptions thrown inside the action are not caught here.
                if (h.InvokeRequired) h.BeginInvoke(a);
                else a();
                return true;
            }
            catch (Exception ex)
            {
                MyLog.AddLogMM("[유진.UI] 마샬링 실패: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Blocks until the action has run on the UI thread. It does nothing without a host.
        /// Exceptions from the action reach the caller, which is why Login and Logout wrap it in
        /// try/catch.
        /// </summary>
        private void UiSync(Action a)
        {
            var h = _host;
            if (h == null || h.IsDisposed) return;
            if (h.InvokeRequired) h.Invoke(a); else a();
        }

        // ============================================================
        //  로그인 — 버전처리(WM 7422) → CommLogin
        // ============================================================

        public string Login(bool isReal, string id, string pw, string certPw)
        {
            // A blank id fails at once through LoginFailed, which also raises Logined(false).
            if (string.IsNullOrWhiteSpace(id)) return LoginFailed("아이디를 입력하세요.");
            // A second Login while already connected raises success again, so a caller waiting on
            // Logined still gets its answer.
            if (_loggedIn)
            {
                Logined?.Invoke(true);
                return "";
            }
            // An empty return here is not a result: the outcome of the pending version check
            // arrives later through Logined.
            if (_loginPending) return "";           // 버전처리 진행 중 — 결과는 Logined 로 온다
            _userId = id.Trim();
            _pw = pw ?? "";
            _certPw = certPw ?? "";

            string err = EnsureHost();
            if (err.Length > 0) return LoginFailed(err);

            string startErr = "";
            // Runs on the UI thread because it needs the agent's module path and the host form's
            // window handle.
            try { UiSync(delegate { startErr = StartVersionCheck(); }); }
            catch (Exception ex) { startErr = "버전처리 시작 실패: " + ex.Message; }
            if (!string.IsNullOrEmpty(startErr)) return LoginFailed(startErr);
            return "";
        }

        /// <summary>Champion 설치 폴더의 ChampionOpenAPIVersionProcess.exe 를 "/창핸들" 로 실행 — 끝나면 호스트 폼에 WM 7422 가 온다</summary>
        private string StartVersionCheck()
        {
            // The version-check program is looked for in the folder the agent reports. If it is
            // missing, login fails without starting anything.
            string dir = Ax.GetApiAgentModulePath() ?? "";
            string exe = Path.Combine(dir, "ChampionOpenAPIVersionProcess.exe");
            if (!File.Exists(exe)) return "버전처리 프로그램이 없습니다: " + exe;

            bool mono = Type.GetType("Mono.Runtime") != null;
            // The argument is "/" followed by the host form's handle as a decimal number, so the
            // finished process can post WM 7422 back to that window. UseShellExecute must be true
            // for the runas verb, and it is turned off under Mono, where no elevation is asked
            // for.
            var psi = new ProcessStartInfo(exe, "/" + _host.Handle.ToInt64()) { WorkingDirectory = dir, UseShellExecute = !mono };
            if (!mono) psi.Verb = "runas";      // 버전처리는 관리자 권한으로 모듈을 패치한다 (Windows)
            // Only the Process object is disposed here. The launched program keeps running, and
            // its completion is noticed only through the window message.
            using (Process.Start(psi)) { }
            _loginPending = true;               // WM 7422 는 이 UI 스레드로 오므로 이 호출이 끝난 뒤에 처리된다

            // Disposing the old timer keeps a stale timeout from an earlier attempt from failing
            // this one.
            _loginTimer?.Dispose();
            // Fires once, after 60000 ms, on a thread-pool thread and marshals to the UI thread.
            // It fails the login only if the flag is still set, so a WM 7422 handled first wins
            // the race.
            _loginTimer = new System.Threading.Timer(delegate
            {
                Ui(delegate { if (_loginPending) { _loginPending = false; LoginFailed("버전처리 응답이 없습니다 (WM " + WM_VERSION_CHECK + ")"); } });
            }, null, 60000, Timeout.Infinite);
            MyLog.AddLogMM("[유진로그인] 버전처리 시작 " + exe);
            return "";
        }

        /// <summary>버전처리 결과 (YujinHostForm.WndProc, WM 7422) — lParam 1 = 성공, wParam = CommLogin 에 넘길 버전처리 키</summary>
        public void OnVersionCheckReceived(int lParam, int wParam)
        {
            // A late or stray WM 7422 is ignored once the timeout has already failed the attempt
            // or no attempt is running.
            if (!_loginPending) return;
            _loginPending = false;
            _loginTimer?.Dispose();
            _loginTimer = null;

            var ax = Ax;
            if (ax == null) { LoginFailed("챔피언 에이전트 없음"); return; }
            if (lParam != 1) { LoginFailed("버전처리 실패 (lParam=" + lParam + ")"); return; }

            int rc = ax.CommLogin(wParam, _userId, _pw, _certPw);
            // Both passwords are cleared whatever CommLogin returned, so a retry has to pass them
            // again through Login.
            _pw = ""; _certPw = "";
            if (rc != 0) { LoginFailed("로그인 실패 [" + rc + "] " + ax.GetLastErrMsg()); return; }

            _loggedIn = true;
            // GetAccInfo returns one string. It is split on ';', each part is trimmed and blanks
            // are dropped, so "A; B;" becomes the list A, B.
            Boyoo.계좌리스트 = (ax.GetAccInfo() ?? "").Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            // The order-notice feed is registered once per login, keyed by the upper-cased user
            // id. A failure is only logged and the login still counts as successful, but no RSC
            // notices will then arrive.
            int r = ax.RegisterReal(REAL_ORDER, _userId.ToUpperInvariant());      // 주문/체결 통보
            if (r < 0) MyLog.AddLogMM("[유진로그인] 주문체결통보(RSC) 등록 실패 [" + r + "] " + ax.GetLastErrMsg());
            MyLog.AddLogMM("[유진로그인] 성공 " + _userId + " 계좌 " + string.Join(",", Boyoo.계좌리스트));
            Logined?.Invoke(true);
        }

        /// <summary>
        /// Returns the message so Login can pass it back to its caller. The event is raised on
        /// whatever thread called this method.
        /// </summary>
        private string LoginFailed(string msg)
        {
            MyLog.WriteNetLog("[유진로그인] " + msg);
            Logined?.Invoke(false);
            return msg;
        }

        public void Logout()
        {
            // Clearing the duplicate guard lets a later session process notices whose keys were
            // already seen in this one.
            _processed.Clear();
            // Without a host there is nothing to unregister, so only the flag is reset.
            if (_host == null || _host.IsDisposed) { _loggedIn = false; return; }
            try
            {
                // All teardown runs on the UI thread in one step. The margin sweep stops, every
                // real-time feed is unregistered, CommLogout is called only if the login
                // succeeded, and the subscription counts and outstanding Trans are dropped.
                // Replies that arrive later then find no Tran and are ignored by OnTranData.
                UiSync(delegate
                {
                    StopMarginSweep();
                    var ax = Ax;
                    if (ax != null)
                    {
                        ax.AllUnRegisterReal();
                        if (_loggedIn) ax.CommLogout(_userId);
                    }
                    _realRefs.Clear();
                    _trans.Clear();
                    _loggedIn = false;
                });
            }
            catch (Exception ex) { MyLog.AddLogMM("[유진] 로그아웃 예외: " + ex.Message); _loggedIn = false; }
        }

        /// <summary>
        /// Returns a copy, so changes made by the caller do not touch Boyoo's shared list.
        /// </summary>
        public List<string> GetAccountList()
        {
            return new List<string>(Boyoo.계좌리스트);
        }

        // ============================================================
        //  조회 공통
        // ============================================================

        /// <summary>TR 요청 (UI 스레드). inputs = 항목, 값 쌍. 실패하면 OnError 를 바로 부르고 false</summary>
        private bool Request(string tr, Tran t, string nextKey, params string[] inputs)
        {
            // Code is set before any failure path, so OnError handlers that read t.Code see the TR
            // name even when the request never went out.
            t.Code = tr;
            var ax = Ax;
            // Fails synchronously through OnError. For RequestCash, RequestHave and RequestNone
            // this raises the failure event with the "not connected" text on the UI thread.
            if (ax == null || !_loggedIn) { t.OnError?.Invoke(t, "유진 미접속"); return false; }
            // Pruning happens only here, when a new request starts. There is no separate timer for
            // it.
            PruneTrans();
            int rq = ax.CreateRequestID();
            // Inputs are read as name/value pairs, and a trailing name without a value is ignored.
            // For example "ACNO", acc, "AC_PWD", pwd makes two SetTranInputData calls, and a null
            // value is sent as an empty string.
            for (int i = 0; i + 1 < inputs.Length; i += 2)
            {
                // A return below 1 counts as rejected input. The request id is released so it is
                // not left allocated, and the TR is never sent.
                if (ax.SetTranInputData(rq, tr, "InRec1", inputs[i], inputs[i + 1] ?? "") < 1)
                {
                    string m = ax.GetLastErrMsg();
                    ax.ReleaseRqId(rq);
                    t.OnError?.Invoke(t, "입력 오류 " + inputs[i] + ": " + m);
                    return false;
                }
            }
            // The Tran is registered before RequestTran, so a reply that comes back quickly can
            // always find it. If sending fails it is removed again.
            _trans[rq] = t;
            int rc = ax.RequestTran(rq, tr, nextKey ?? "", 20);
            if (rc < 1)
            {
                _trans.Remove(rq);
                string m = ax.GetLastErrMsg();
                ax.ReleaseRqId(rq);
                t.OnError?.Invoke(t, "요청 실패 [" + rc + "] " + m);
                return false;
            }
            return true;
        }

        /// <summary>2분 넘게 응답이 없는 요청은 추적 종료 (주문은 결과 미상이므로 환원하지 않는다 — LsBroker 와 같다)</summary>
        private void PruneTrans()
        {
            // With the 120-second cutoff, a Tran created 121 seconds ago is dropped on the next
            // Request call and its late reply will be ignored.
            if (_trans.Count == 0) return;
            DateTime cutoff = DateTime.Now.AddSeconds(-120);
            // ToList copies the expired entries first, so removing them does not change the
            // dictionary while it is being enumerated.
            foreach (var kv in _trans.Where(x => x.Value.At < cutoff).ToList())
            {
                _trans.Remove(kv.Key);
                if (kv.Value.Order != null)
                    MyLog.WriteYujinOrder($"[주문응답추적] rq={kv.Key} 응답 없음 — 결과 미상, 환원 안함 종목={kv.Value.Order.종목코드} 구분={kv.Value.Order.신규정정취소구분}");
            }
        }

        /// <summary>조회 응답 (YujinHostForm ← OnGetTranData, UI 스레드)</summary>
        public void OnTranData(_DChampionCommAgentEvents_OnGetTranDataEvent e)
        {
            var ax = Ax;
            if (ax == null || e == null) return;
            Tran t;
            // A reply with no tracked Tran is ignored. This covers pruned entries and replies that
            // arrive after Logout cleared the table.
            if (!_trans.TryGetValue(e.nRequestId, out t)) return;
            // The entry is removed before the callback runs. A callback that requests the next
            // page through Request then registers a fresh id without clashing with this one.
            _trans.Remove(e.nRequestId);
            try
            {
                // Options 1 and 2 are read before any callback, so HasNext and NextKey are ready
                // inside OnData. Option 7 equal to "1" or "Y" (either case) sends the option-4
                // text to OnError instead.
                t.NextGb = (ax.GetCommRecvOptionValue(1) ?? "").Trim();
                t.NextKey = (ax.GetCommRecvOptionValue(2) ?? "").Trim();
                string msg = (ax.GetCommRecvOptionValue(4) ?? "").Trim();
                string err = (ax.GetCommRecvOptionValue(7) ?? "").Trim();
                if (err == "1" || err.Equals("Y", StringComparison.OrdinalIgnoreCase)) t.OnError?.Invoke(t, msg);
                else t.OnData?.Invoke(t);
            }
            catch (Exception ex)
            {
                MyLog.AddLogMM("[유진.TR] " + t.Code + " 처리 예외: " + ex.Message);
            }
            finally
            {
                // The id is released even when the callback throws. Output data must therefore be
                // read inside OnData and not kept for later.
                ax.ReleaseRqId(e.nRequestId);
            }
        }

        /// <summary>
        /// Out reads the single OutRec1 block (row 0 by default), Out2 reads one row of the OutRec2
        /// array, and Rows counts OutRec2 rows. Every value is trimmed, and a null result becomes
        /// an empty string.
        /// </summary>
        private string Out(string tr, string item, int row = 0) { return (Ax.GetTranOutputData(tr, "OutRec1", item, row) ?? "").Trim(); }
        private string Out2(string tr, string item, int row) { return (Ax.GetTranOutputData(tr, "OutRec2", item, row) ?? "").Trim(); }
        private int Rows(string tr) { return Ax.GetTranOutputRowCnt(tr, "OutRec2"); }

        /// <summary>
        /// Null, blank or unparsable text becomes 0. NumberStyles.Any with the invariant culture
        /// accepts signs and comma thousands separators, so "-1,234" parses to -1234.
        /// </summary>
        private static double Num(string s)
        {
            double v;
            return double.TryParse((s ?? "").Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        /// <summary>
        /// Math.Round uses banker's rounding by default, so "2.5" becomes 2 and "3.5" becomes 4.
        /// </summary>
        private static long Lng(string s) { return (long)Math.Round(Num(s)); }

        /// <summary>"A005930" / 표준코드 12자리 / "005930" → 단축코드</summary>
        private string Shcode(string code)
        {
            // A seven-character code that starts with 'A' loses the 'A'. A twelve-character code
            // is converted by the agent, or, when there is no agent, by taking six characters from
            // index 3. Any other length is returned trimmed and unchanged.
            string c = (code ?? "").Trim();
            if (c.Length == 7 && c[0] == 'A') return c.Substring(1);
            if (c.Length == 12)
            {
                var ax = Ax;
                string sh = ax != null ? (ax.GetShCode(c) ?? "").Trim() : c.Substring(3, 6);
                // The agent's answer may itself carry the 'A' prefix, so it is stripped the same
                // way.
                return sh.Length == 7 && sh[0] == 'A' ? sh.Substring(1) : sh;
            }
            return c;
        }

        /// <summary>주문번호 정규화 ("0000001001" → "1001")</summary>
        private static string OrdNo(string no)
        {
            // An all-zero or blank number becomes "". In 접수 and 거부 an empty original number is
            // what marks a new order.
            string s = (no ?? "").Trim();
            if (s.Length == 0) return "";
            s = s.TrimStart('0');
            return s.Length == 0 ? "" : s;
        }

        // ============================================================
        //  종목 마스터
        // ============================================================

        public void RequestJmMaster()
        {
            // The result of Ui is ignored, so without a host this request does nothing and logs
            // nothing.
            Ui(delegate
            {
                Request(TR_JM_MASTER, new Tran
                {
                    OnData = OnJmMaster,
                    OnError = (t, m) => MyLog.WriteNetLog("[유진.종목마스터] 실패 " + m)
                }, "");
            });
        }

        /// <summary>
        /// Handles one page of the master and requests the next one with itself as the handler.
        /// Only rows for which AddJm returns an entry are copied into GlobalCurrent and counted.
        /// </summary>
        private void OnJmMaster(Tran t)
        {
            string tr = t.Code;
            int n = Rows(tr);
            int added = 0;
            for (int i = 0; i < n; i++)
            {
                string code = Shcode(Out2(tr, "sCode", i));
                if (code.Length == 0) continue;
                string name = Out2(tr, "sName", i);
                string place = Out2(tr, "cPlaceGubun", i);          // 1 코스피, 3 코스닥, 8 ETF
                // A place code of "3" maps to gb "2" and everything else to "1". Only "8" sets the
                // ETF flag.
                string gb = place == "3" ? "2" : "1";
                string etf = place == "8" ? "1" : "0";
                double 기준가 = Num(Out2(tr, "lBPrice", i));
                double 상한가 = Num(Out2(tr, "lULimitPrice", i));
                double 하한가 = Num(Out2(tr, "lLLimitPrice", i));
                if (GlobalValue.AddJm(code, name, gb, etf, 기준가, 상한가, 하한가) != null)
                {
                    GlobalCurrent.종목넣기(code, name, gb, 기준가, 상한가, 하한가);
                    added++;
                }
            }
            // 초기로딩완료 is set only after the last page. A failed continuation only logs, so the flag
            // then stays as it was.
            if (t.HasNext)
            {
                Request(tr, new Tran { OnData = OnJmMaster, OnError = (x, m) => MyLog.WriteNetLog("[유진.종목마스터] 연속 실패 " + m) }, t.NextKey);
                return;
            }
            GlobalCurrent.초기로딩완료 = true;
            // added counts only this page, while the first number is the total size of jmDic.
            MyLog.AddLogMM("[유진.종목마스터] " + GlobalValue.jmDic.Count + "종목 (이번 " + added + ")");
        }

        // ============================================================
        //  차트 (msvctstk) — ChartItems 는 LsBroker 와 같은 열, 같은 순서(최근 봉부터)
        // ============================================================

        public void RequestDailyChart(string shcode, 차트주기 joogi, int cnt, bool isNext, ChartCursor cursor)
        {
            // Week maps to sTerm "3", month to "4", and anything else, day included, to "2".
            string term = joogi == 차트주기.주 ? "3" : joogi == 차트주기.월 ? "4" : "2";
            string key = cursor?.CtsDate ?? "";
            // A daily request always starts from today with no Until limit, so OnChart never pages
            // it automatically.
            Ui(delegate { RequestChart(shcode, term, "001", cnt, isNext, key, DateTime.Today, false, null); });
        }

        /// <summary>분봉 — minuteUnit 0 = 30초봉. 당일이 아니면 그 날짜까지의 봉만 (msvctstk 분/초는 당일부터 거슬러 온다)</summary>
        public void RequestMinuteChart(string shcode, int minuteUnit, bool isToday, DateTime date, int cnt, bool isNext, ChartCursor cursor)
        {
            // A unit of 0 or less selects sTerm "6" with tick "030". Otherwise sTerm is "1" and
            // the unit is zero-padded to three digits, so 5 becomes "005" and 60 becomes "060".
            string term = minuteUnit <= 0 ? "6" : "1";
            string tick = minuteUnit <= 0 ? "030" : minuteUnit.ToString("D3");
            // The continuation key is the cursor date, followed by the cursor time only when the
            // date has exactly 8 characters. With no cursor the key is empty.
            string key = (cursor?.CtsDate ?? "") + (cursor != null && (cursor.CtsDate ?? "").Length == 8 ? cursor.CtsTime ?? "" : "");
            // Until is set only for a date before today. Today, or any later date, is treated as
            // an intraday request with no cut-off.
            DateTime? until = isToday || date.Date >= DateTime.Today ? (DateTime?)null : date.Date;
            Ui(delegate { RequestChart(shcode, term, tick, cnt, isNext, key, date, isToday, until); });
        }

        /// <summary>차트 한 번 요청분 — 지난 날짜의 분봉은 그 날짜에 닿을 때까지 연속조회로 거슬러 간다</summary>
        private sealed class ChartJob
        {
            /// <summary>
            /// Holds one chart request across its continuation pages. Bars collects rows from every
            /// page, and Pages counts the pages already handled.
            /// </summary>
            public string Shcode, Term, Tick;
            public int Cnt;
            public bool Intraday, TodayOnly;
            public DateTime Date;
            public DateTime? Until;
            public int Pages;
            public readonly List<(DateTime dt, double o, double h, double l, double c, double v)> Bars = new List<(DateTime, double, double, double, double, double)>();
        }

        /// <summary>
        /// Upper bound on automatic pages for a past-date minute request. The first page is
        /// included, so at most 40 replies are merged.
        /// </summary>
        private const int 차트최대연속 = 40;

        private void RequestChart(string shcode, string term, string tick, int cnt, bool isNext, string key, DateTime date, bool todayOnly, DateTime? until)
        {
            // The count is clamped to the range 1 to 3000, so 0 becomes 1 and 5000 becomes 3000.
            // Only sTerm "1" and "6" are treated as intraday.
            var job = new ChartJob
            {
                Shcode = shcode, Term = term, Tick = tick, Cnt = Math.Max(1, Math.Min(cnt, 3000)), Date = date,
                Intraday = term == "1" || term == "6", TodayOnly = todayOnly, Until = until
            };
            // The caller's key is used only when isNext is set. Otherwise the first page is
            // requested with an empty key.
            RequestChartPage(job, isNext ? key : "");
        }

        private void RequestChartPage(ChartJob job, string key)
        {
            // Request's own next key stays empty. Chart continuation is passed through the sNxtFlg
            // and sNxtkey inputs instead.
            Request(TR_CHART, new Tran
            {
                OnData = t => OnChart(t, job),
                OnError = (t, m) => MyLog.WriteNetLog("[유진.차트] " + job.Shcode + " sTerm=" + job.Term + " 실패 " + m)
            }, "",
                "sShcode", job.Shcode,
                "sStrtDate", job.Date.ToString("yyyyMMdd"),
                "sReqcnt", job.Cnt.ToString(),
                "sTick", job.Tick,
                "sTerm", job.Term,
                "sMod", "1",                        // 수정주가
                "sNxtFlg", key.Length > 0 ? "1" : "0",
                "sNxtkey", key,
                "sDataType", "0",
                "sImgReal", "1",
                "sRemindFlg", "0",
                "sNowData", job.TodayOnly ? "1" : "");
        }

        private void OnChart(Tran t, ChartJob job)
        {
            string tr = t.Code;
            // A non-empty sNkey output is preferred over receive option 2. When HasNext is false
            // the key is empty, and that empty value becomes chart_cts_date, telling the caller
            // there is nothing more.
            string nkey = Out(tr, "sNkey");
            string next = t.HasNext ? (nkey.Length > 0 ? nkey : t.NextKey) : "";
            int n = Rows(tr);
            for (int i = 0; i < n; i++)
            {
                string sDate = Out2(tr, "sDate", i), sTime = Out2(tr, "sTime", i);
                DateTime d;
                // Rows whose date is not yyyyMMdd are skipped. For intraday rows the time is
                // left-padded to six digits, so "93000" becomes "093000", which is 09:30:00 on
                // that date.
                if (!DateTime.TryParseExact(sDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) continue;
                if (job.Intraday)
                {
                    DateTime tm;
                    if (!DateTime.TryParseExact(sTime.PadLeft(6, '0'), "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out tm)) continue;
                    d = d.Date.Add(tm.TimeOfDay);
                }
                // Rows after the Until date are dropped, so a request for a past day keeps only
                // that day and earlier.
                if (job.Until.HasValue && d.Date > job.Until.Value) continue;
                job.Bars.Add((d, Math.Abs(Num(Out2(tr, "sOpen", i))), Math.Abs(Num(Out2(tr, "sHigh", i))), Math.Abs(Num(Out2(tr, "sLow", i))),
                              Math.Abs(Num(Out2(tr, "sClose", i))), Num(Out2(tr, "sVolume", i))));
            }
            // 지난 날짜의 분봉: 그 날짜까지 거슬러 가며 요청한 개수를 채운다
            if (job.Until.HasValue && job.Bars.Count < job.Cnt && next.Length > 0 && ++job.Pages < 차트최대연속)
            {
                RequestChartPage(job, next);
                return;
            }

            var items = new ChartItems();
            items.shcode = job.Shcode;
            items.xaqNumber = job.Intraday ? 8412 : 8413;      // LsBroker 와 같은 값
            // sTerm "6" gives 0. An intraday tick string gives its number, so "005" gives 5.
            // Daily, weekly and monthly give 2, 3 and 4 from sTerm.
            items.joogi = job.Term == "6" ? 0 : int.Parse(job.Intraday ? job.Tick : job.Term);   // 일/주/월 2/3/4, 분 단위 (30초 0)
            items.chart_cts_date = next;
            items.chart_cts_time = "";
            bool intraday = job.Intraday;
            var bars = job.Bars;
            // Sorting newest first makes the output order independent of the order in which pages
            // arrived.
            bars.Sort((a, b) => b.dt.CompareTo(a.dt));     // 최근 봉부터 (LsBroker 출력과 같은 순서)

            for (int i = 0; i < bars.Count; i++)
            {
                var b = bars[i];
                // The change rate compares each bar with the next older one. A close of 10250
                // after 10000 gives 2.5. The oldest bar has no predecessor and gets 0.
                double prev = i + 1 < bars.Count ? bars[i + 1].c : 0;
                double rate = prev > 0 ? Math.Round((b.c - prev) / prev * 100.0, 2) : 0;
                DataRow row = items.chartTable.NewRow();
                row["date"] = b.dt;
                row["open"] = b.o;
                row["high"] = b.h;
                row["low"] = b.l;
                row["close"] = b.c;
                row["jdiff_vol"] = b.v;
                // For example, a close of 50000 and a volume of 120000 give 6,000,000,000 won,
                // stored as 6000.
                row["value"] = Math.Round(b.c * b.v / 1000000.0);     // 백만원 (msvctstk 에 거래대금이 없어 종가×거래량으로 잡음)
                row["jongchk"] = 0L;
                row["rate"] = rate;
                row["pricechk"] = intraday ? -1 : 0;
                row["ratevalue"] = 0.0;
                // The sign code follows the computed rate: "2" when it rose, "5" when it fell, "3"
                // when it is unchanged.
                row["sign"] = rate > 0 ? "2" : rate < 0 ? "5" : "3";
                items.chartTable.Rows.Add(row);
            }

            if (intraday) MinuteChartReceived?.Invoke(items);
            else DailyChartReceived?.Invoke(items);
        }

        // ============================================================
        //  실시간 시세 — S00(체결) / S01(우선호가)
        // ============================================================

        public void SubscribeReal(string shcode)
        {
            // Only codes present in jmDic can be subscribed. The reference count itself is kept on
            // the UI thread.
            if (string.IsNullOrEmpty(shcode) || !GlobalValue.jmDic.ContainsKey(shcode)) return;
            Ui(delegate { AddRealRef(shcode); });
        }

        /// <summary>구독 해제 — 같은 종목을 여러 화면이 구독하므로 참조수가 0 이 될 때만 해제</summary>
        public void UnsubscribeReal(string shcode)
        {
            if (string.IsNullOrEmpty(shcode)) return;
            Ui(delegate
            {
                int n;
                // Unknown codes are ignored. While other subscribers remain, only the count drops.
                // The last release unregisters both the quote and the tick feed.
                if (!_realRefs.TryGetValue(shcode, out n)) return;
                if (n > 1) { _realRefs[shcode] = n - 1; return; }
                _realRefs.Remove(shcode);
                var ax = Ax;
                if (ax == null) return;
                ax.UnRegisterReal(REAL_HOGA, shcode);
                ax.UnRegisterReal(REAL_TICK, shcode);
            });
        }

        /// <summary>
        /// The count is raised before registering, and registration happens only when it goes from
        /// 0 to 1. If both registrations fail the entry is removed so the next subscriber tries
        /// again. If only one fails the count stays and that feed is not retried.
        /// </summary>
        private void AddRealRef(string shcode)
        {
            var ax = Ax;
            if (ax == null || !_loggedIn) return;
            int n;
            _realRefs.TryGetValue(shcode, out n);
            _realRefs[shcode] = n + 1;
            if (n > 0) return;
            int r1 = ax.RegisterReal(REAL_HOGA, shcode);
            int r2 = ax.RegisterReal(REAL_TICK, shcode);
            if (r1 < 0 || r2 < 0)
            {
                MyLog.AddLogMM($"[유진.실시간] {shcode} 등록 실패 호가={r1} 체결={r2} {ax.GetLastErrMsg()}");
                if (r1 < 0 && r2 < 0) _realRefs.Remove(shcode);      // 다음 구독 때 다시 등록
            }
        }

        /// <summary>호가창이 종목을 고를 때 — 실시간(호가·체결)이 걸려 있게 하고, 호가를 곧바로 한 번 조회해 채운다</summary>
        public void EnsureHogaSelected(string code)
        {
            if (string.IsNullOrEmpty(code) || !GlobalValue.jmDic.ContainsKey(code)) return;
            Ui(delegate
            {
                // A ref is added only when none exists, so selecting the same code repeatedly does
                // not keep raising its count.
                if (!_realRefs.ContainsKey(code)) AddRealRef(code);
                // The stpbid snapshot fills the order book at once, instead of waiting for the
                // first S01 update.
                Request(TR_HOGA, new Tran
                {
                    OnData = t => OnHogaSnapshot(t, code),
                    OnError = (t, m) => MyLog.AddLogMM("[유진.호가조회] " + code + " 실패 " + m)
                }, "", "sCode", code);
            });
        }

        /// <summary>실시간 수신 (YujinHostForm ← OnGetRealData, UI 스레드)</summary>
        public void OnRealData(_DChampionCommAgentEvents_OnGetRealDataEvent e)
        {
            if (e == null || Ax == null) return;
            try
            {
                // Dispatches on the real-time id. Ids other than the three registered kinds are
                // ignored, and any exception from a handler is logged so the event source keeps
                // running.
                switch (e.nPBID)
                {
                    case REAL_TICK: OnTick(e.nPBID); break;
                    case REAL_HOGA: OnHoga(e.nPBID); break;
                    case REAL_ORDER: OnOrderNotice(e.nPBID); break;
                }
            }
            catch (Exception ex)
            {
                MyLog.AddLogMM("[유진.실시간] " + e.nPBID + " 처리 예외: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads one item of the current real-time record. Ax is not checked here, because
        /// OnRealData checked it before dispatching.
        /// </summary>
        private string R(short pbid, string item) { return (Ax.GetRealOutputData(pbid, item) ?? "").Trim(); }

        /// <summary>S00 체결 — JM 현재가(KRX·통합) 갱신, ChegyulReceived. 등락률·거래대금 단위는 LsBroker(S3_)와 같게(%, 백만원)</summary>
        private void OnTick(short pbid)
        {
            // Ticks for codes missing from jmDic, or with a price that is not positive, are
            // dropped before anything is updated.
            string shcode = Shcode(R(pbid, "SCODE"));
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            double price = Math.Abs(Num(R(pbid, "LCPRICE")));
            if (price <= 0) return;
            string sign = R(pbid, "CPCHECK");                       // 1 상한 2 상승 3 보합 4 하한 5 하락
            // The rate comes as a whole number scaled by 100, with its sign carried separately.
            // LDIFFRATE 215 with CPCHECK "5" becomes -2.15.
            double drate = Math.Abs(Num(R(pbid, "LDIFFRATE"))) / 100.0;   // ×100 정수(%) → %
            if (sign == "4" || sign == "5") drate = -drate;
            double open = Math.Abs(Num(R(pbid, "LOPRICE")));
            double high = Math.Abs(Num(R(pbid, "LHPRICE")));
            double low = Math.Abs(Num(R(pbid, "LLPRICE")));
            double volume = Num(R(pbid, "LVOLUME"));
            double value = Num(R(pbid, "LVALUE"));                  // 백만원
            string 장구분 = R(pbid, "CMARKETGUBUN");                 // 1 장중 2 장전시간외 3 장후시간외

            jm.현재가Krx = price;
            jm.현재가U = price;                                     // 유진은 KRX 한 곳 — 통합 현재가도 KRX
            // The VI expected-price update runs only in the regular session, market code "1".
            if (장구분 == "1") LsBroker.VI예상가갱신(jm, price);
            jm.SetCheValue(price, drate, high, low, volume, value, open);
            ChegyulReceived?.Invoke(new RealChegyul
            {
                종목코드 = shcode,
                현재가 = price,
                등락률 = drate,
                고가 = high,
                저가 = low,
                누적거래량 = (long)volume,
                누적거래대금 = (long)value,
                체결구분 = "",
                장정보 = 장구분 == "1" ? "00" : 장구분,
                거래소 = "KRX"
            });
        }

        /// <summary>S01 우선호가 — KRX 호가와 통합 호가(유진은 KRX 한 곳)를 채우고 HogaReceived</summary>
        private void OnHoga(short pbid)
        {
            string shcode = Shcode(R(pbid, "SCODE"));
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;
            Func<string, string> get = item => R(pbid, item);
            // The same S01 record fills both the KRX book and the unified book, and the event
            // carries the KRX book.
            FillHoga(jm.hogaKrx, get, "LTOTOFFERREST", "LTOTBIDREST");
            FillHoga(jm.hogaU, get, "LTOTOFFERREST", "LTOTBIDREST");
            HogaReceived?.Invoke(new RealHoga { 종목코드 = shcode, 거래소 = "KRX", 호가 = jm.hogaKrx });
        }

        private void OnHogaSnapshot(Tran t, string code)
        {
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(code, out jm)) return;
            string tr = t.Code;
            Func<string, string> get = item => Out(tr, item);
            // The snapshot TR reads its totals from LTOTOFFER and LTOTBID, while the real-time
            // feed uses LTOTOFFERREST and LTOTBIDREST.
            FillHoga(jm.hogaKrx, get, "LTOTOFFER", "LTOTBID");
            FillHoga(jm.hogaU, get, "LTOTOFFER", "LTOTBID");
            HogaReceived?.Invoke(new RealHoga { 종목코드 = code, 거래소 = "KRX", 호가 = jm.hogaKrx });
        }

        /// <summary>호가 10단계·총잔량·금액 (항목: LOFFERn, LBIDn, LOFFERRESTn, LBIDRESTn, LTIME, DONGSI_GU)</summary>
        private static void FillHoga(HOGA hoga, Func<string, string> get, string totOffer, string totBid)
        {
            // The time is left-padded to six digits and stamped with today's date. An unparsable
            // or out-of-range time leaves the previous 호가시각 unchanged.
            string hotime = get("LTIME").PadLeft(6, '0');
            int hh, mm, ss;
            if (hotime.Length >= 6 && int.TryParse(hotime.Substring(0, 2), out hh) && int.TryParse(hotime.Substring(2, 2), out mm) && int.TryParse(hotime.Substring(4, 2), out ss)
                && hh < 24 && mm < 60 && ss < 60)
                hoga.호가시각 = DateTime.Today.Add(new TimeSpan(hh, mm, ss));
            long 매도금액 = 0, 매수금액 = 0;
            // Ten levels are read, with item suffixes 1 to 10. Each level adds price × quantity to
            // its side's amount, so an ask of 10000 with 300 shares adds 3,000,000.
            for (int i = 0; i < 10; i++)
            {
                string no = (i + 1).ToString();
                hoga.매도호가[i] = Math.Abs(Lng(get("LOFFER" + no)));
                hoga.매수호가[i] = Math.Abs(Lng(get("LBID" + no)));
                hoga.매도잔량[i] = Lng(get("LOFFERREST" + no));
                hoga.매수잔량[i] = Lng(get("LBIDREST" + no));
                매도금액 += hoga.매도호가[i] * hoga.매도잔량[i];
                매수금액 += hoga.매수호가[i] * hoga.매수잔량[i];
            }
            hoga.총매도잔량 = Lng(get(totOffer));
            hoga.총매수잔량 = Lng(get(totBid));
            hoga.총매도금액원단위 = 매도금액;
            hoga.총매수금액원단위 = 매수금액;
            hoga.동시호가구분 = get("DONGSI_GU");
            // Cleared on every fill.
            hoga.배분적용구분 = "";
        }

        // ============================================================
        //  예수금 / 잔고 / 미체결
        // ============================================================

        /// <summary>예수금(주문가능현금) — OTD3205Q. 받은 뒤 잔고·미체결까지 다시 조회한다 (LsBroker 와 같다)</summary>
        public void RequestCash()
        {
            // A successful reply stores the orderable cash and then chains into the holdings and
            // the not-filled queries, so one call refreshes all three.
            bool sent = Ui(delegate
            {
                Request(TR_CASH, new Tran
                {
                    OnData = t =>
                    {
                        long cash = Lng(Out(t.Code, "ORD_ABLE_CSH_A"));
                        Boyoo.SetCash(0, cash);
                        CashReceived?.Invoke(true, "");
                        RequestHave();
                        RequestNone();
                    },
                    OnError = (t, m) => CashReceived?.Invoke(false, m)
                }, "", "ACNO", Boyoo.현재계좌번호 ?? "", "AC_PWD", Boyoo.현재계좌비밀번호 ?? "");
            });
            // Ui fails only without a host, and then the failure is raised synchronously on the
            // caller's thread.
            if (!sent) CashReceived?.Invoke(false, "유진 미접속");
        }

        /// <summary>보유 — OTD3108Q (연속조회). CRD_TCD 010 보통은 현금 보유, 020/030 융자·040/050 대주는 신용 슬라이스(구분 = CRD_TCD)</summary>
        public void RequestHave()
        {
            bool sent = Ui(delegate { RequestHavePage(""); });
            if (!sent) HaveReceived?.Invoke(false, "유진 미접속");
        }

        /// <summary>
        /// Each page sends the account, the password and the same fixed flag. The next key comes
        /// from the previous reply.
        /// </summary>
        private void RequestHavePage(string nextKey)
        {
            Request(TR_HAVE, new Tran { OnData = OnHave, OnError = (t, m) => HaveReceived?.Invoke(false, m) }, nextKey,
                "ACNO", Boyoo.현재계좌번호 ?? "", "AC_PWD", Boyoo.현재계좌비밀번호 ?? "", "CMSN_ICLN_YN", "N");
        }

        /// <summary>
        /// Handles one holdings page. Codes missing from jmDic are skipped. HaveReceived(true)
        /// fires only after the last page, while an error on any page raises HaveReceived(false).
        /// </summary>
        private void OnHave(Tran t)
        {
            string tr = t.Code;
            string acc = Boyoo.현재계좌번호;
            int n = Rows(tr);
            for (int i = 0; i < n; i++)
            {
                JM jm;
                if (!GlobalValue.jmDic.TryGetValue(Shcode(Out2(tr, "ITEM_COD", i)), out jm)) continue;
                string crd = Out2(tr, "CRD_TCD", i);
                long janqty = Lng(Out2(tr, "BNS_BAL_Q", i));
                long mdposqt = Lng(Out2(tr, "BNS_ABLE_Q", i));
                long pamt = Lng(Out2(tr, "BUY_UPR", i));
                long mamt = Lng(Out2(tr, "ACBK_A", i));
                long appamt = Lng(Out2(tr, "STK_EA", i));
                long dtsunik = Lng(Out2(tr, "EV_PL_A", i));
                // 수익률 % (소수 8자리) → 비율로 보유생성에 전달 (LsBroker 와 같은 단위)
                string ern = Out2(tr, "ERN_R", i);
                double pct = Num(ern);
                // A value without a decimal point is read as scaled by 10^8, so "1250000000"
                // becomes 12.5%. A value such as "12.5" is used as is. Either way the ratio passed
                // on is 0.125.
                if (ern.Length > 0 && !ern.Contains(".")) pct /= 100000000.0;
                double ratio = pct / 100.0;

                // An empty code or "010" is a cash holding. Every other code becomes a credit
                // slice carrying its normalised loan date, due date and credit amount.
                if (crd.Length == 0 || crd == "010")
                {
                    Boyoo.보유생성(acc, jm, janqty, mdposqt, pamt, mamt, appamt, dtsunik, ratio);
                }
                else
                {
                    string loandt = LsBroker.NormalizeLoanDt(Out2(tr, "LN_DT", i));
                    Boyoo.보유생성신용(acc, jm, janqty, mdposqt, pamt, mamt, appamt, dtsunik, ratio,
                        crd, loandt, Out2(tr, "DUE_DT", i), Lng(Out2(tr, "CRD_A", i)));
                    // For codes 040 and 050 the slice just created is looked up by its slice key
                    // and marked as a stock loan.
                    if (crd == "040" || crd == "050")
                    {
                        HAVE h = jm.FindHave(HAVE.MakeSliceKey(true, crd, loandt));
                        if (h != null) h.is대주 = true;
                    }
                }
            }
            if (t.HasNext) RequestHavePage(t.NextKey);
            else HaveReceived?.Invoke(true, "");
        }

        /// <summary>미체결 — OTD4105Q(체결구분 02 미체결, 연속조회)</summary>
        public void RequestNone()
        {
            bool sent = Ui(delegate { RequestNonePage(""); });
            if (!sent) NoneReceived?.Invoke(false, "유진 미접속");
        }

        private void RequestNonePage(string nextKey)
        {
            // Each page sends the same filter inputs, including the screen code "02". Only the
            // continuation key changes.
            Request(TR_NONE, new Tran { OnData = OnNone, OnError = (t, m) => NoneReceived?.Invoke(false, m) }, nextKey,
                "ACNO", Boyoo.현재계좌번호 ?? "", "AC_PWD", Boyoo.현재계좌비밀번호 ?? "",
                "ORD_NO", "", "BUY_SEL_TR_TCD", "%", "ITEM_COD", "%", "SORT_TURN_IO1CD", "1", "SCR_QRY_TCD", "02");
        }

        /// <summary>
        /// Handles one not-filled page. Codes missing from jmDic are skipped, and
        /// NoneReceived(true) fires only after the last page.
        /// </summary>
        private void OnNone(Tran t)
        {
            string tr = t.Code;
            string acc = Boyoo.현재계좌번호;
            int n = Rows(tr);
            for (int i = 0; i < n; i++)
            {
                JM jm;
                if (!GlobalValue.jmDic.TryGetValue(Shcode(Out2(tr, "ITEM_COD", i)), out jm)) continue;
                string ordno = OrdNo(Out2(tr, "ORD_NO", i));
                string orgno = OrdNo(Out2(tr, "OORD_NO", i));
                // "10" is a sell and any other value a buy. This matches SendOrderCore, which
                // sends "10" for sells.
                MDMSGB 매도수 = Out2(tr, "BUY_SEL_TR_TCD", i) == "10" ? MDMSGB.매도 : MDMSGB.매수;
                long qty = Lng(Out2(tr, "ORD_Q", i));
                long price = Lng(Out2(tr, "ORD_UPR", i));
                long cheqty = Lng(Out2(tr, "CLSN_Q", i));
                long remqty = Lng(Out2(tr, "ORD_RQ", i));
                string hogagb = 호가유형(Out2(tr, "ORD_BNS_TCD", i));
                // Only "2" maps to NXT. Any other value, including empty, maps to KRX.
                거래소 exch = Out2(tr, "TR_MKT_CHOC_TCD", i) == "2" ? 거래소.NXT : 거래소.KRX;
                NONE none = Boyoo.미체결생성(acc, jm, ordno, orgno, 매도수, qty, cheqty, remqty, price, hogagb, exch);
                // Credit codes are folded into the "020" or "030" slice. A cash order gets "" and
                // is left unmarked.
                string gub = 신용슬라이스구분(Out2(tr, "CRDTR_TCD", i));
                if (gub.Length > 0)
                    LsBroker.MarkNoneCreditSlice(none, jm, 매도수, gub, LsBroker.NormalizeLoanDt(Out2(tr, "CLN_DT", i)));
            }
            if (t.HasNext) RequestNonePage(t.NextKey);
            else NoneReceived?.Invoke(true, "");
        }

        /// <summary>신용거래구분코드(CRDTR_TCD) → 슬라이스 구분: 020 계열 유통융자 "020", 030 계열 자기융자·합산 "030", 현금 ""</summary>
        private static string 신용슬라이스구분(string crdtr)
        {
            switch ((crdtr ?? "").Trim())
            {
                // For example "220" maps to "020", "990" to "030", and "010" or an unknown code to
                // "".
                case "020": case "060": case "070": case "220": return "020";
                case "030": case "080": case "090": case "330": case "990": return "030";
                default: return "";
            }
        }

        /// <summary>유진 주문매매구분(ORD_BNS_TCD/memegb) → 프로그램 호가유형코드(LS 코드: 00 지정가, 03 시장가 …)</summary>
        private static string 호가유형(string bns)
        {
            switch ((bns ?? "").Trim())
            {
                // Unknown or blank values fall back to "00".
                case "020": return "03";
                case "030": return "05";
                case "040": return "06";
                case "050": return "07";
                default: return "00";
            }
        }

        /// <summary>프로그램 호가유형코드 → 유진 ORD_BNS_TCD</summary>
        private static string 주문매매구분(string 호가유형코드)
        {
            switch ((호가유형코드 ?? "").Trim())
            {
                // The inverse of 호가유형. An unknown code falls back to "010", so "03" turns into
                // "020" and back into "03".
                case "03": return "020";
                case "05": return "030";
                case "06": return "040";
                case "07": return "050";
                default: return "010";
            }
        }

        // ============================================================
        //  주문 — OTD1101U 신규 / OTD1102U 정정·취소
        // ============================================================

        public void SendOrder(ORDER ord)
        {
            // A null order is ignored. Errors after this point revert the pre-deduction in one of
            // three ways: here when Ui fails, in the catch below when SendOrderCore throws, and in
            // OnOrderReject when Request fails or the TR is rejected.
            if (ord == null) return;
            bool sent = Ui(delegate
            {
                try { SendOrderCore(ord); }
                catch (Exception ex)
                {
                    MyLog.WriteYujinOrder($"[주문송신예외] {ord.종목코드} 구분:{ord.신규정정취소구분} ex:{ex.Message}");
                    try { LsBroker.RevertOrderPreDeduction(ord, "유진 송신예외 " + ex.Message); } catch { }
                }
            });
            if (!sent)
            {
                MyLog.WriteYujinOrder($"[주문송신실패] 유진 미접속 {ord.종목코드} 구분:{ord.신규정정취소구분}");
                LsBroker.RevertOrderPreDeduction(ord, "유진 미접속");
            }
        }

        private void SendOrderCore(ORDER ord)
        {
            string acc = Boyoo.현재계좌번호 ?? "", pwd = Boyoo.현재계좌비밀번호 ?? "";
            string bns = 주문매매구분(ord.호가유형코드);
            // A price is sent only for ORD_BNS_TCD 010 and 030. Every other kind sends "0", and a
            // null price on those two kinds becomes "0".
            string price = (bns == "010" || bns == "030") ? (ord.주문가격 ?? "0") : "0";
            // The inputs carry no exchange choice, so an NXT request is only logged and then sent
            // like any other.
            if (ord.거래소 == "NXT") MyLog.WriteYujinOrder($"[주문] {ord.종목코드} NXT 요청 — 유진은 KRX 로 보냄");
            MyLog.WriteYujinOrder($"[OnSendOrder진입] 구분:{ord.신규정정취소구분} 종목:{ord.종목코드} 매도수:{ord.매도수구분} 수량:{ord.주문수량} 가격:{ord.주문가격} 호가:{ord.호가유형코드}→{bns} 원주문:{ord.원주문번호} 신용:{ord.신용구분코드} 대출일:{ord.대출일} 계좌:{acc} 로직:{ord.로직}");

            // The ORDER travels inside the Tran, so the reply can record it by order number and a
            // reject can revert it.
            var tran = new Tran { Order = ord, OnData = OnOrderReply, OnError = OnOrderReject };
            switch (ord.신규정정취소구분)
            {
                case 신정취.신규주문:
                    string crd = "010", lnDt = "";
                    // Cash orders use "010" with no loan date. A credit buy ("2") uses "030" with
                    // today's date. A credit sell with a loan date uses "220" when the order's
                    // code is "020" and "330" otherwise. A credit sell without a loan date uses
                    // "990".
                    if (!string.IsNullOrEmpty(ord.신용구분코드) && ord.신용구분코드 != "000")
                    {
                        if (ord.매도수구분 == "2") { crd = "030"; lnDt = DateTime.Today.ToString("yyyyMMdd"); }   // 신용매수: 오늘일자
                        else if (!string.IsNullOrEmpty(ord.대출일)) { crd = ord.신용구분코드 == "020" ? "220" : "330"; lnDt = ord.대출일; }         // 신용매도(개별): 잔고 대출일
                        else { crd = "990"; lnDt = "99991231"; }                                                 // 신용매도(합산): 오래된 대출부터
                    }
                    Request(TR_ORDER, tran, "",
                        "ACNO", acc, "AC_PWD", pwd,
                        "ITEM_COD", ord.종목코드,
                        "ORD_Q", ord.주문수량,
                        "STK_BD_ORD_UPR", price,
                        "BUY_SEL_TR_TCD", ord.매도수구분 == "1" ? "10" : "20",
                        "ORD_BNS_TCD", bns,
                        "CRDTR_TCD", crd,
                        "LN_DT", lnDt,
                        "ORD_COND_TCD", "0");
                    break;

                case 신정취.정정주문:
                case 신정취.취소주문:
                    // A cancel sends "30", price "0" and kind "010". A modify sends "20" with the
                    // mapped kind and price.
                    bool 취소 = ord.신규정정취소구분 == 신정취.취소주문;
                    Request(TR_MODIFY, tran, "",
                        "ACNO", acc, "AC_PWD", pwd,
                        "OORD_NO", ord.원주문번호,
                        "ORD_MDFY_CNCL_TCD", 취소 ? "30" : "20",
                        "PAT_ALL_TCD", ord.주문수량int > 0 ? "10" : "20",     // 10 일부(수량 지정) / 20 전부
                        "ITEM_COD", ord.종목코드,
                        "ORD_Q", ord.주문수량,
                        "STK_BD_ORD_UPR", 취소 ? "0" : price,
                        "ORD_BNS_TCD", 취소 ? "010" : bns,
                        "ORD_COND_TCD", "0");
                    break;
            }
        }

        /// <summary>주문 TR 응답 — 주문번호로 ORDER 를 기억한다 (통보의 신용 정보, 거부 환원용)</summary>
        private void OnOrderReply(Tran t)
        {
            // The number is normalised the same way as in notices, so OnOrderNotice finds this
            // ORDER. An empty number is not stored.
            string ordNo = OrdNo(Out(t.Code, "ORD_NO"));
            if (ordNo.Length > 0) _orders[ordNo] = t.Order;
            MyLog.WriteYujinOrder($"[주문응답] TR={t.Code} 주문번호={ordNo} 종목={t.Order.종목코드} 구분={t.Order.신규정정취소구분}");
        }

        /// <summary>주문 TR 거부/실패 — 송신 전 차감한 자금·수량 환원 (LsBroker.RevertOrderPreDeduction 그대로)</summary>
        private void OnOrderReject(Tran t, string msg)
        {
            // Runs for local send failures and for TR-level rejects alike, and reverts the amounts
            // taken off before sending.
            ORDER ord = t.Order;
            MyLog.WriteYujinOrder($"[주문거부] TR={t.Code} 종목={ord.종목코드} 구분={ord.신규정정취소구분} 매도수={ord.매도수구분} 차감현금={ord.사전차감현금} 사유={msg}");
            LsBroker.RevertOrderPreDeduction(ord, "유진 주문거부 " + msg);
            // Only a rejected new credit-buy order ("2") also shows a message box. The name falls
            // back to empty when the code is not in jmDic.
            if (ord.신규정정취소구분 == 신정취.신규주문 && ord.매도수구분 == "2")
            {
                JM jm;
                string nm = GlobalValue.jmDic.TryGetValue(ord.종목코드 ?? "", out jm) && jm != null ? jm.종목명 : "";
                UiNotify.ShowAsync("매수 주문이 거부되었습니다.\n\n종목: " + nm + "(" + ord.종목코드 + ")  " + ord.주문수량 + "주 × " + ord.주문가격
                    + "\n사유: " + (msg ?? "").Trim(), "유진 매수주문 거부");
            }
        }

        // ============================================================
        //  주문/체결 통보 (RSC 191) — LsBroker SC0~SC4 와 같은 규칙
        // ============================================================

        private void OnOrderNotice(short pbid)
        {
            // Notices for any account other than the current one are ignored, as are codes missing
            // from jmDic.
            string accno = R(pbid, "ACCNO");
            if (accno != Boyoo.현재계좌번호) return;
            string shcode = Shcode(R(pbid, "EXPCODE"));
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            string ordst = R(pbid, "ORDST");               // 25 접수, 21 체결, 22 정정확인, 23 취소확인, 24 거부
            string ordno = OrdNo(R(pbid, "ORDERNO"));
            string orgno = OrdNo(R(pbid, "ORGORDERNO"));
            MDMSGB 매도수 = R(pbid, "MEDOSU") == "1" ? MDMSGB.매도 : MDMSGB.매수;
            long qty = Lng(R(pbid, "JQTY"));
            long prc = Lng(R(pbid, "JPRC"));
            string hogagb = 호가유형(R(pbid, "MEMEGB"));
            string jugb = R(pbid, "JUGB");                 // 03 신용매도, 04 신용매수
            // JUGB "03" or "04" marks a credit order even when no ORDER was remembered for it.
            bool wire신용 = jugb == "03" || jugb == "04";
            bool 외부주문 = R(pbid, "CONNCHK") != 주문매체_OPENAPI;
            ORDER ord;
            // ord stays null for orders not placed through this API in this session, and for
            // orders whose reply carried no number.
            _orders.TryGetValue(ordno, out ord);

            switch (ordst)
            {
                case "25": 접수(accno, jm, shcode, ordno, orgno, 매도수, qty, prc, hogagb, wire신용, 외부주문, ord); break;
                case "21": 체결(pbid, accno, jm, shcode, ordno, orgno, 매도수, qty, prc, hogagb, wire신용, ord); break;
                case "22":
                    // Modify and cancel confirmations are counted once per account and order
                    // number. Accept, fill and reject keep their own guards in their handlers.
                    if (!_processed.TryAdd("RSC22:" + accno + ":" + ordno, true)) return;
                    LsBroker.정정확인반영(accno, jm, ordno, orgno, 매도수, qty, prc, hogagb);
                    Report(OrderReportType.정정확인, ordno, orgno, shcode, 매도수, qty, prc, hogagb);
                    break;
                case "23":
                    if (!_processed.TryAdd("RSC23:" + accno + ":" + ordno, true)) return;
                    LsBroker.취소확인반영(accno, jm, orgno, qty, 매도수 == MDMSGB.매도);
                    Report(OrderReportType.취소확인, ordno, orgno, shcode, 매도수, qty, prc, hogagb);
                    break;
                case "24": 거부(pbid, accno, jm, shcode, ordno, orgno, 매도수, qty, prc, hogagb, wire신용, ord); break;
            }
        }

        /// <summary>통보의 신용 슬라이스 구분·대출일 — 이 API 의 주문이면 ORDER 에서, 아니면 통보의 주문구분(jugb)으로. 통보에는 대출일이 없다</summary>
        private static void 신용정보(ORDER ord, MDMSGB 매도수, bool wire신용, out string 구분, out string 대출일)
        {
            // Three cases. A buy gets slice "030" with today's date. A tracked credit sell with
            // code "020" or "030" keeps that code and its normalised loan date. Any other credit
            // sell gets "030" with an empty loan date.
            구분 = ""; 대출일 = "";
            bool 신용 = (ord != null && !string.IsNullOrEmpty(ord.신용구분코드) && ord.신용구분코드 != "000") || wire신용;
            if (!신용) return;
            if (매도수 == MDMSGB.매수) { 구분 = "030"; 대출일 = DateTime.Today.ToString("yyyyMMdd"); return; }
            구분 = ord != null && (ord.신용구분코드 == "020" || ord.신용구분코드 == "030") ? ord.신용구분코드 : "030";
            대출일 = ord != null ? LsBroker.NormalizeLoanDt(ord.대출일) : "";
        }

        /// <summary>접수 (SC0 과 같다) — 신규는 미체결 생성, 다른 매체 주문이면 매도가능수량/현금 사전 차감, 정정·취소 접수는 원주문 수정가능수량 차감</summary>
        private void 접수(string accno, JM jm, string shcode, string ordno, string orgno, MDMSGB 매도수, long qty, long prc, string hogagb,
            bool wire신용, bool 외부주문, ORDER ord)
        {
            if (!_processed.TryAdd("RSC25:" + accno + ":" + ordno, true)) return;
            // An empty original number means a new order. Only a new order creates or reuses the
            // not-filled entry and marks its credit slice.
            bool 신규 = orgno.Length == 0;
            NONE none = null;
            if (신규)
            {
                // An entry already created, for example by a not-filled query, is reused.
                // Otherwise one is built with the full quantity open, none executed, on KRX.
                none = Boyoo.미체결찾기(accno, ordno) ?? Boyoo.미체결생성(accno, jm, ordno, orgno, 매도수, qty, 0, qty, prc, hogagb, 거래소.KRX);
                string 구분, 대출일;
                신용정보(ord, 매도수, wire신용, out 구분, out 대출일);
                if (구분.Length > 0) LsBroker.MarkNoneCreditSlice(none, jm, 매도수, 구분, 대출일);
            }
            MyLog.WriteLinkDiag($"RSC-ACCEPT 주문번호={ordno} 원주문={orgno} 종목={shcode} 매도수={매도수} 수량={qty} 외부={외부주문} 신용={none?.is신용}");

            // Only orders from other channels are adjusted here. A new one has its quantity or
            // cash taken off through 외부신규접수차감. A modify or cancel lowers the original order's
            // modifiable quantity by qty.
            if (외부주문)
            {
                if (신규 && none != null)
                    LsBroker.외부신규접수차감(jm, none, 매도수, qty, prc, none.is신용, none.신용구분코드, none.대출일자);
                else if (!신규)
                {
                    NONE orgNone = Boyoo.미체결찾기(accno, orgno);
                    if (orgNone != null) orgNone.수정가능수량조정(-1, qty);
                }
            }
            Report(OrderReportType.접수, ordno, orgno, shcode, 매도수, qty, prc, hogagb);
        }

        /// <summary>체결 (SC1 과 같다 — LsBroker.체결반영)</summary>
        private void 체결(short pbid, string accno, JM jm, string shcode, string ordno, string orgno, MDMSGB 매도수, long ordqty, long ordprc,
            string hogagb, bool wire신용, ORDER ord)
        {
            string cheno = R(pbid, "CHENO");
            long execqty = Lng(R(pbid, "CHEQTY"));
            long execprc = Lng(R(pbid, "CHEPRICE"));
            // Notices without a positive execution quantity are ignored before the duplicate guard
            // is touched.
            if (execqty <= 0) return;
            // The execution number keys the guard when present. Without one, the time, quantity
            // and price stand in, so two fills that share all three are treated as one.
            string key = cheno.Length > 0 ? $"RSC21:{accno}:{ordno}:{cheno}" : $"RSC21:{accno}:{ordno}:{R(pbid, "CHETIME")}:{execqty}:{execprc}";
            if (!_processed.TryAdd(key, true))
            {
                MyLog.AddLogMM("[유진.체결] 중복 체결통보 스킵 " + key);
                return;
            }

            // If no not-filled entry exists yet, for instance because the fill arrived before the
            // accept notice, one is created from the notice so the fill can be applied.
            NONE none = Boyoo.미체결찾기(accno, ordno)
                ?? Boyoo.미체결생성(accno, jm, ordno, orgno, 매도수, ordqty, 0, ordqty, ordprc, hogagb, 거래소.KRX);
            if (none == null) return;
            string w구분, w대출일;
            신용정보(ord, 매도수, wire신용, out w구분, out w대출일);
            // A fill counts as credit when the entry is already credit or the ORDER or JUGB says
            // so. The slice is marked only when the entry was not credit before.
            bool is신용 = none.is신용 || w구분.Length > 0;
            if (is신용 && !none.is신용) LsBroker.MarkNoneCreditSlice(none, jm, 매도수, w구분, w대출일);

            // A missing slice code defaults to "030". The loan date is empty for cash, today for a
            // credit buy, and the entry's normalised loan date for a credit sell.
            string 구분 = string.IsNullOrEmpty(none.신용구분코드) ? "030" : none.신용구분코드;
            string 상환구분 = none.신용구분코드;
            string loandt = !is신용 ? "" : 매도수 == MDMSGB.매수 ? DateTime.Today.ToString("yyyyMMdd") : LsBroker.NormalizeLoanDt(none.대출일자);

            LsBroker.체결반영(accno, jm, none, ordno, shcode, 매도수, is신용, 구분, 상환구분, loandt, execqty, execprc);

            OrderReported?.Invoke(new OrderReport
            {
                종류 = OrderReportType.체결,
                주문번호 = ordno,
                원주문번호 = orgno,
                종목코드 = shcode,
                매도수구분 = 매도수,
                주문수량 = ordqty,
                주문가격 = ordprc,
                미체결수량 = Lng(R(pbid, "MICHEQTY")),
                체결번호 = cheno,
                단위체결수량 = execqty,
                단위체결가 = execprc,
                호가유형코드 = hogagb,
                거래소 = "KRX"
            });
        }

        /// <summary>거부 (SC4 와 같다) — 이 API 의 주문이면 송신 전 차감분을 그대로 환원(RevertOrderPreDeduction, 트리거 복원 포함),
        /// 다른 매체 주문이면 접수 때 차감한 만큼(신규거부환원), 정정·취소 거부는 원주문 수정가능수량 복구</summary>
        private void 거부(short pbid, string accno, JM jm, string shcode, string ordno, string orgno, MDMSGB 매도수, long qty, long prc,
            string hogagb, bool wire신용, ORDER ord)
        {
            // The guard key includes quantity and price, so two rejects of one order number with
            // different amounts are both processed.
            if (!_processed.TryAdd($"RSC24:{accno}:{ordno}:{qty}:{prc}", true)) return;
            bool 신규 = orgno.Length == 0;
            string 사유 = R(pbid, "REJMSG");
            MyLog.WriteYujinOrder($"[거부통보] 주문번호={ordno} 원주문={orgno} 종목={shcode} 매도수={매도수} 수량={qty} 추적={(ord != null)} 사유={사유}");

            // Three cases. A tracked order reverts its pre-deduction and drops its not-filled
            // entry if it was new. An untracked new order undoes what 접수 deducted. An untracked
            // modify or cancel gives back the quantity that 접수 subtracted from the original order.
            if (ord != null)
            {
                LsBroker.RevertOrderPreDeduction(ord, "유진 거부통보 " + ordno + " " + 사유);
                if (신규) Boyoo.미체결제거(accno, ordno);
            }
            else if (신규)
            {
                // An untracked credit order is undone as slice "030", a cash order with an empty
                // slice.
                LsBroker.신규거부환원(accno, jm, ordno, 매도수 == MDMSGB.매도, qty, prc, wire신용 ? "030" : "", "");
            }
            else
            {
                NONE orgNone = Boyoo.미체결찾기(accno, orgno);
                if (orgNone != null) orgNone.수정가능수량조정(1, qty);
            }

            OrderReported?.Invoke(new OrderReport
            {
                종류 = OrderReportType.거부,
                주문번호 = ordno,
                원주문번호 = 신규 ? ordno : orgno,
                종목코드 = shcode,
                매도수구분 = 매도수,
                주문수량 = qty,
                주문가격 = prc,
                주문구분 = 신규 ? "신규" : "정정취소",
                호가유형코드 = hogagb,
                거래소 = "KRX"
            });
        }

        /// <summary>
        /// Shared by accept, modify-confirm and cancel-confirm. The exchange is always reported as
        /// KRX.
        /// </summary>
        private void Report(OrderReportType kind, string ordno, string orgno, string shcode, MDMSGB 매도수, long qty, long prc, string hogagb)
        {
            OrderReported?.Invoke(new OrderReport
            {
                종류 = kind,
                주문번호 = ordno,
                원주문번호 = orgno,
                종목코드 = shcode,
                매도수구분 = 매도수,
                주문수량 = qty,
                주문가격 = prc,
                호가유형코드 = hogagb,
                거래소 = "KRX"
            });
        }

        // ============================================================
        //  신용증거금율 — OTD4757Q, 자동매매용 스윕
        // ============================================================

        private readonly object _marginLock = new object();
        /// <summary>
        /// Codes waiting for a margin query, in FIFO order, one per timer tick.
        /// </summary>
        private readonly Queue<string> _marginQueue = new Queue<string>();
        /// <summary>
        /// Mirrors the queue so a code already waiting is not added twice.
        /// </summary>
        private readonly HashSet<string> _marginQueued = new HashSet<string>();
        /// <summary>
        /// Time of the last query sent per code. It is recorded when the request goes out, so
        /// unanswered codes also wait out the freshness window.
        /// </summary>
        private readonly Dictionary<string, DateTime> _marginAsked = new Dictionary<string, DateTime>();
        /// <summary>
        /// A WinForms timer ticks on the UI thread, so MarginSweepTick can call Request directly.
        /// </summary>
        private System.Windows.Forms.Timer _marginTimer;
        /// <summary>
        /// Volatile because MarginSweepActive can be read from any thread while the sweep methods
        /// change it under the lock.
        /// </summary>
        private volatile bool _sweepActive;

        /// <summary>스윕이 돌고 있는가 (대기열이 비면 꺼진다)</summary>
        public bool MarginSweepActive { get { return _sweepActive; } }

        /// <summary>종목 하나의 신용증거금율을 바로 조회 → jm.신용증거금율 (%, 신용 불가면 100)</summary>
        public void RequestMargin(string code)
        {
            if (string.IsNullOrEmpty(code)) return;
            Ui(delegate { RequestMarginCore(code); });
        }

        private void RequestMarginCore(string code)
        {
            // The time is recorded before sending, even when Request then fails.
            lock (_marginLock) _marginAsked[code] = DateTime.Now;
            Request(TR_MARGIN, new Tran
            {
                OnData = t =>
                {
                    JM jm;
                    if (!GlobalValue.jmDic.TryGetValue(code, out jm)) return;
                    long rate = Lng(Out(t.Code, "CRD_MA_R"));
                    // Only values strictly between 0 and 100 are kept. A missing value, 0, or 100
                    // and above all store 100, for example 45 stays 45 and 0 becomes 100.
                    jm.신용증거금율 = rate > 0 && rate < 100 ? rate : 100;
                    MyLog.WriteYujinOrder($"[증거금율] {code} {jm.신용증거금율}%");
                },
                OnError = (t, m) => MyLog.WriteYujinOrder($"[증거금율] {code} 조회 실패 {m}")
            }, "", "ACNO", Boyoo.현재계좌번호 ?? "", "AC_PWD", Boyoo.현재계좌비밀번호 ?? "", "ITEM_COD", code);
        }

        /// <summary>돌고 있는 스윕에 종목을 더한다 (최근 {증거금재시도초}초 안에 물은 종목은 빼고)</summary>
        public void EnqueueMarginCodes(string[] codes)
        {
            if (Enqueue(codes, TimeSpan.FromSeconds(증거금재시도초))) StartMarginSweep();
        }

        /// <summary>아직 받지 않았거나 {증거금재조회분}분이 지난 종목이 있으면 스윕을 시작한다</summary>
        public void EnsureMarginSweep(string[] codes)
        {
            if (Enqueue(codes, TimeSpan.FromMinutes(증거금재조회분))) StartMarginSweep();
        }

        /// <summary>
        /// Adds each code not already queued and not asked within the window, and reports whether
        /// anything was added. Example: a code asked 2 minutes ago is added by EnqueueMarginCodes
        /// (60 s) but skipped by EnsureMarginSweep (30 min). A null list or a dropped connection
        /// adds nothing.
        /// </summary>
        private bool Enqueue(string[] codes, TimeSpan fresh)
        {
            if (codes == null || !IsConnected) return false;
            bool any = false;
            DateTime now = DateTime.Now;
            lock (_marginLock)
            {
                foreach (string c in codes)
                {
                    if (string.IsNullOrEmpty(c) || _marginQueued.Contains(c)) continue;
                    DateTime last;
                    if (_marginAsked.TryGetValue(c, out last) && now - last < fresh) continue;
                    _marginQueue.Enqueue(c);
                    _marginQueued.Add(c);
                    any = true;
                }
                if (any) _sweepActive = true;
            }
            return any;
        }

        private void StartMarginSweep()
        {
            // The timer is created once, on the UI thread, and started only if it is stopped. If
            // marshalling fails, the queue is discarded so MarginSweepActive does not report a
            // sweep that cannot run.
            if (!Ui(delegate
            {
                if (_marginTimer == null)
                {
                    _marginTimer = new System.Windows.Forms.Timer { Interval = 증거금조회간격ms };
                    _marginTimer.Tick += delegate { MarginSweepTick(); };
                }
                if (!_marginTimer.Enabled) _marginTimer.Start();
            }))
                lock (_marginLock) { _marginQueue.Clear(); _marginQueued.Clear(); _sweepActive = false; }
        }

        /// <summary>
        /// Sends one query per tick. When the queue is empty the flag is cleared and the timer
        /// stops, and a later Enqueue restarts it.
        /// </summary>
        private void MarginSweepTick()
        {
            string code = null;
            lock (_marginLock)
            {
                if (_marginQueue.Count > 0)
                {
                    code = _marginQueue.Dequeue();
                    _marginQueued.Remove(code);
                }
                else _sweepActive = false;
            }
            if (code == null) { _marginTimer?.Stop(); return; }
            RequestMarginCore(code);
        }

        /// <summary>
        /// Called by Logout on the UI thread. The queue is emptied, but _marginAsked keeps its
        /// times for the next session.
        /// </summary>
        private void StopMarginSweep()
        {
            _marginTimer?.Stop();
            lock (_marginLock) { _marginQueue.Clear(); _marginQueued.Clear(); _sweepActive = false; }
        }
    }
}
