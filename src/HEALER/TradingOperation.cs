/*
 * Runs automated trading rules once a second. A WinForms timer copies the 매매설정 array under its
 * lock, asks a YujinBroker margin-rate sweep for missing credit rates, then runs reserved buy,
 * staged take-profit and stop-loss for each setting, gated by the global 매수가능/익절가능/손절가능 switches.
 * Each firing turns off its switch or marks its stage done and saves immediately. Sells are split
 * by 매도분배주문 across holding slices, credit first and cash last. When a tagged new order is
 * rejected, 주문거부트리거복원 undoes the flag and stamps 거부복원시각, which every check treats as a 10-minute
 * cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Runtime.InteropServices;
using System.Timers;
using System.Collections.Concurrent;


namespace HEALER
{
    public partial class FrmHoga : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Row model for one price level of the order-book grid: order and remaining quantities on
        /// each side, the price with its rate and display text, and the grid row index.
        /// </summary>
        private class HOGAUNITDISP
        {
            public long cntMdOrd { get; set; }
            public long cntMdHogaJan { get; set; }
            public long HogaPrice { get; set; }
            public double HogaRate { get; set; }
            public string inforPrice { get; set; }
            public long cntMsHogaJan { get; set; }
            public long cntMsOrd { get; set; }
            public long cntMsNone { get; set; }
            public long cntMsJumun { get; set; }
            public int indexOfGrid { get; set; }
        }
    }

    // ════════════════════════════════════════════════════════════════
    // 매매 작전: 조건 엔진 — 예약매수 / 익절 / 손절
    //  - 발동 즉시 스위치/단계 상태를 저장 → 재시작 후 중복 발동 방지
    //  - 주문 거부 시 트리거 복원 후 쿨다운 경과 뒤 재발동
    // ════════════════════════════════════════════════════════════════
    public static class TradingOperation
    {
        /// <summary>
        /// Fixed capacity of 1000 settings; slots 0..Cnt매매설정-1 are filled and are read or changed
        /// only under Obj매매설정.
        /// </summary>
        public static 매매설정[] Array매매설정 { get; set; } = new 매매설정[1000];
        public static int Cnt매매설정 { get; set; } = 0;
        static object Obj매매설정 { get; set; } = new object();

        /// <summary>
        /// Global gates checked on every tick; switching one off stops that rule for all symbols
        /// without touching the per-symbol switches.
        /// </summary>
        public static bool 매수가능 { get; set; }   // 예약매수
        public static bool 익절가능 { get; set; }
        public static bool 손절가능 { get; set; }
        /// <summary>
        /// A Windows Forms timer, so Tick and all checks run on the UI thread.
        /// </summary>
        static System.Windows.Forms.Timer tiCheck = new System.Windows.Forms.Timer();

        /// <summary>
        /// Makes sure the save-failure popup appears only once per process; the log line is still
        /// written on every failure.
        /// </summary>
        static bool _저장실패알림됨;
        /// <summary>
        /// Codes already warned about by 접수후거부확인알림; TryAdd lets only the first report per code show
        /// a popup.
        /// </summary>
        static readonly ConcurrentDictionary<string, bool> _접수후거부알림된 = new ConcurrentDictionary<string, bool>();

        public static void Init()
        {
            // An interval of 1000 ms, so each enabled rule is evaluated about once a second per
            // setting.
            tiCheck.Interval = 1000;
            tiCheck.Tick += TiCheck_Tick;
            tiCheck.Start();
        }

        private static void TiCheck_Tick(object sender, EventArgs e)
        {
            매매설정[] snapshot;
            int cnt;
            // 체결/잔고 갱신과 동시 접근 방지
            lock (Obj매매설정)
            {
                // Copies the references under the lock and evaluates outside it, so additions or
                // swap-removals during evaluation cannot shift indexes; the setting objects
                // themselves are shared, not copied.
                cnt = Cnt매매설정;
                snapshot = new 매매설정[cnt];
                Array.Copy(Array매매설정, snapshot, cnt);
            }

            // Runs every tick regardless of the buy and sell switches.
            Check신용율선조회(snapshot, cnt);

            for (int i = 0; i < cnt; i++)
            {
                매매설정 m = snapshot[i];
                if (m == null || m.jm == null) continue;

                if (매수가능) Check예약매수(m);
                if (익절가능) Check익절(m);
                if (손절가능) Check손절(m);
            }
        }

        // 신용증거금율 수집 스윕(예약매수용) — 매수/매도 스위치와 무관하게 매 틱 요청.
        //   스윕 동작 중이면 증거금율 미수신(0 이하·100 이상) 종목만 대기열에 추가,
        //   스윕이 꺼져 있으면 설정된 전 종목으로 스윕 시작.
        private static void Check신용율선조회(매매설정[] snapshot, int cnt)
        {
            // Only a YujinBroker gets margin-rate requests; for other brokers this does nothing.
            if (Broker.Current is YujinBroker ycSweep)
            {
                if (ycSweep.MarginSweepActive)
                {
                    string[] codes = null; int nc = 0;
                    for (int i = 0; i < cnt; i++)
                    {
                        매매설정 k = snapshot[i];
                        if (k == null || k.jm == null) continue;
                        // A rate of 0 or below, or 100 or above, counts as not yet received and is
                        // requested again.
                        if (k.jm.신용증거금율 <= 0L || k.jm.신용증거금율 >= 100L)
                        {
                            // The buffer is allocated only when a code needs a request, sized for
                            // the worst case, then trimmed to nc.
                            if (codes == null) codes = new string[cnt];
                            codes[nc++] = k.jm.종목코드;
                        }
                    }
                    if (codes != null)
                    {
                        if (nc != codes.Length) Array.Resize(ref codes, nc);
                        ycSweep.EnqueueMarginCodes(codes);
                    }
                }
                else
                {
                    // With no sweep running, a sweep is started over every configured symbol,
                    // skipping null entries.
                    string[] all = new string[cnt]; int an = 0;
                    for (int i = 0; i < cnt; i++)
                        if (snapshot[i] != null && snapshot[i].jm != null) all[an++] = snapshot[i].jm.종목코드;
                    if (an != cnt) Array.Resize(ref all, an);
                    ycSweep.EnsureMarginSweep(all);
                }
            }
        }

        // ───────────────── 예약 매수 ─────────────────
        // ★ 거부 재발동 쿨다운(분) — 거부된 주문에서 트리거만 복원했을 때 조건 충족→엔진 재시도→
        //   재거부 무한 루프 방지. 쿨다운 경과 후 조건 충족 시 정상 재발동.
        public const int 거부재발동쿨다운분 = 10;

        private static void Check예약매수(매매설정 m)
        {
            // Skips for 10 minutes after a rejected order restored this trigger; the default
            // DateTime.MinValue never blocks.
            if ((DateTime.Now - m.거부복원시각).TotalMinutes < 거부재발동쿨다운분) return;
            // No reserved buy while any quantity is held in the combined holding.
            if (m.jm.통합have.보유수량 > 0) return;  // 이미 보유 → 예약매수 안 함
            if (!m.예약매수스위치) return;
            if (m.예약매수금액 <= 0) return;
            if (m.jm.현재가 <= 0) return;
            // Fires only when the price is strictly above 예약매수호가; equal is not enough.
            if (m.jm.현재가 <= m.예약매수호가) return;  // 호가를 넘어서야 매수(돌파 발주)
            if (Boyoo.운용자금 <= 0) return;            // 운용자금 0 이면 매수 불가

            // Leaves about 3% headroom on the operating funds. Example: 운용자금 1,030,000 / 1.03 =
            // 1,000,000; with 예약매수금액 2,000,000 the budget is 1,000,000; at a price of 15,000 that
            // is 66 shares, the fraction dropped.
            long 수량 = Math.Min(m.예약매수금액, (long)(Boyoo.운용자금 / 1.03)) / (long)m.jm.현재가;
            if (수량 <= 0) return;

            // 발동 시 스위치 OFF 즉시 저장 → 재시작 후 재매수 방지
            m.예약매수스위치 = false;
            // The switch-off is saved before the order is queued, so a restart cannot fire it
            // again; a rejection is undone through 주문거부트리거복원 instead.
            매매설정즉시저장(m.jm.종목코드);

            // Default credit code for cash; "003" is used only when 신용매수스위치 is on and a usable
            // margin rate is present.
            string 신용구분 = "000";
            if (m.신용매수스위치)
            {
                // 증거금율 수신(0 초과 100 미만) 시에만 신용, 나머지는 현금 폴백
                if (m.jm.신용증거금율 > 0L && m.jm.신용증거금율 < 100L)
                    신용구분 = "003";
                else
                    MyLog.AddLogMM($"[예약매수] {m.jm.종목코드} 신용매수 설정이나 증거금율 미수신/불가({m.jm.신용증거금율}) — 현금 매수로 폴백");
            }
            // Tagged with the logic name 예약매수, which 주문거부트리거복원 matches to turn the switch back on.
            MaemaeTime.주문전송해야함("예약매수", "", m.jm, 신정취.신규주문, 수량, 0, "2", "03", "", 신용구분, "");
        }

        // ───────────────── 익절 ─────────────────
        // 단계별 실행 비율(익절실행비율1~4)로 기초보유수량 대비 매도, 5단계는 남은 매도가능 전량
        private static void Check익절(매매설정 m)
        {
            // Same cooldown after a restored rejection as the other rules.
            if ((DateTime.Now - m.거부복원시각).TotalMinutes < 거부재발동쿨다운분) return;
            if (!m.익절스위치) return;

            HAVE h = m.jm.통합have;
            if (h.매도가능수량 <= 0) return;

            double 달성 = h.수익률;
            // 기초보유수량 = 익절 최초 발동 시점 잔량(고정).
            // 기초가 0인데 현재 잔량이 남아 있으면 지금 잔량으로 한 번만 기록.
            if (m.기초보유수량 == 0 && h.보유수량 > 0) m.기초보유수량 = h.보유수량;
            // The base stays fixed once set, so each stage's percentage is taken from the first
            // holding, not from what is left after earlier stages.
            long 기초 = m.기초보유수량;
            long 남은가능 = h.매도가능수량;

            // A stage fires only if its flag is false, its completion time is empty, its rate is
            // positive and the return has reached it. Several stages can fire in one tick when the
            // return passes several thresholds.
            if (!m.익절실행여부1 && string.IsNullOrEmpty(m.익절완료일1) && m.익절실행수익률1 > 0 && 달성 >= m.익절실행수익률1)
            {
                // Example: base 1,000 and 비율1 30 give 300 shares; if only 250 are sellable, 250
                // are sent.
                long qty = (long)(기초 * m.익절실행비율1 / 100.0);
                if (qty > 남은가능) qty = 남은가능;
                // The stage is marked done and saved only when at least one share was actually
                // queued; otherwise it is retried next tick.
                if (qty > 0 && 매도주문(m.jm, qty, "익절1") > 0)
                {
                    m.익절실행여부1 = true;
                    m.익절완료일1 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    남은가능 -= qty;
                    매매설정즉시저장(m.jm.종목코드);
                }
            }
            // Stops early once the locally tracked sellable quantity is used up, so later stages
            // are not evaluated.
            if (남은가능 <= 0) return;

            if (!m.익절실행여부2 && string.IsNullOrEmpty(m.익절완료일2) && m.익절실행수익률2 > 0 && 달성 >= m.익절실행수익률2)
            {
                long qty = (long)(기초 * m.익절실행비율2 / 100.0);
                if (qty > 남은가능) qty = 남은가능;
                if (qty > 0 && 매도주문(m.jm, qty, "익절2") > 0)
                {
                    m.익절실행여부2 = true;
                    m.익절완료일2 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    남은가능 -= qty;
                    매매설정즉시저장(m.jm.종목코드);
                }
            }
            if (남은가능 <= 0) return;

            if (!m.익절실행여부3 && string.IsNullOrEmpty(m.익절완료일3) && m.익절실행수익률3 > 0 && 달성 >= m.익절실행수익률3)
            {
                long qty = (long)(기초 * m.익절실행비율3 / 100.0);
                if (qty > 남은가능) qty = 남은가능;
                if (qty > 0 && 매도주문(m.jm, qty, "익절3") > 0)
                {
                    m.익절실행여부3 = true;
                    m.익절완료일3 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    남은가능 -= qty;
                    매매설정즉시저장(m.jm.종목코드);
                }
            }
            if (남은가능 <= 0) return;

            if (!m.익절실행여부4 && string.IsNullOrEmpty(m.익절완료일4) && m.익절실행수익률4 > 0 && 달성 >= m.익절실행수익률4)
            {
                long qty = (long)(기초 * m.익절실행비율4 / 100.0);
                if (qty > 남은가능) qty = 남은가능;
                if (qty > 0 && 매도주문(m.jm, qty, "익절4") > 0)
                {
                    m.익절실행여부4 = true;
                    m.익절완료일4 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    남은가능 -= qty;
                    매매설정즉시저장(m.jm.종목코드);
                }
            }
            if (남은가능 <= 0) return;

            // The last stage ignores the ratio and sells everything still sellable.
            if (!m.익절실행여부5 && string.IsNullOrEmpty(m.익절완료일5) && m.익절실행수익률5 > 0 && 달성 >= m.익절실행수익률5)
            {
                long qty = 남은가능;
                if (qty > 0 && 매도주문(m.jm, qty, "익절5") > 0)
                {
                    m.익절실행여부5 = true;
                    m.익절완료일5 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    매매설정즉시저장(m.jm.종목코드);
                }
            }
        }

        // 종목코드: 발동·복원으로 바뀐 종목 — 열린 매매설정 창이 다시 그린다
        private static void 매매설정즉시저장(string 종목코드 = null)
        {
            // Saves all settings. A failure is logged, shown once per process, and leaves the
            // in-memory flags as they are.
            try { GlobalSetting.SaveTradeSetting(); }
            catch (Exception e)
            {
                MyLog.AddLogMM("[자동매매] ★매매설정 즉시저장 실패: " + e.Message
                    + " — 비정상 종료 시 발동 트리거 부활(중복 주문) 위험");
                if (!_저장실패알림됨)
                {
                    _저장실패알림됨 = true;
                    UiNotify.ShowAsync("자동매매 설정 저장에 실패했습니다.\n\n" + e.Message
                        + "\n\n비정상 종료 시 이미 발동한 예약매수/익절/손절이 재발화(중복 주문)할 수 있습니다. 디스크/권한을 확인하세요.",
                        "매매설정 저장 실패");
                }
            }
            // Raised even when the save failed, so an open settings window still redraws the
            // changed symbol.
            if (종목코드 != null) On매매설정변경됨(종목코드);
        }

        // ───────────────── 손절 ─────────────────
        // 호가/손실률/5일선 괴리/일간하락율 중 하나라도 충족하면 매도가능 전량 매도.
        // 실제 송신 수량이 0이면 스위치를 유지해 다음 틱에 재발동.
        private static void Check손절(매매설정 m)
        {
            // The first matching reason wins, and a full sell of 매도가능수량 follows.
            if ((DateTime.Now - m.거부복원시각).TotalMinutes < 거부재발동쿨다운분) return;
            if (!m.손절스위치) return;
            if (m.jm.현재가 <= 0) return;

            HAVE h = m.jm.통합have;
            if (h.매도가능수량 <= 0) return;

            string 사유 = null;
            if (사유 == null && m.손절_호가 > 0 && m.jm.현재가 < m.손절_호가)
                사유 = $"현재가:{m.jm.현재가} < 손절호가:{m.손절_호가}";
            // Thresholds are sign-insensitive: 5 and -5 both mean a return of -5% or worse.
            if (사유 == null && m.손절_손실률 != 0 && h.수익률 <= -Math.Abs(m.손절_손실률))
                사유 = $"수익률:{h.수익률:F2}% <= 손절손실률:{-Math.Abs(m.손절_손실률)}%";
            if (사유 == null && m.손절_5일선하락율 != 0 && m.jm.이동평균5일 > 0)
            {
                // Gap from the 5-day average in percent: a price of 9,000 against 10,000 gives
                // -10%, which triggers with a setting of 8 since -10 ≤ -8.
                double 이격률 = (m.jm.현재가 - m.jm.이동평균5일) / m.jm.이동평균5일 * 100;
                if (이격률 <= -Math.Abs(m.손절_5일선하락율))
                    사유 = $"현재가:{m.jm.현재가} 5일선:{m.jm.이동평균5일:F0} 괴리:{이격률:F2}% <= {-Math.Abs(m.손절_5일선하락율)}%";
            }
            if (사유 == null && m.손절_일간하락율 != 0 && m.jm.등락률 <= -Math.Abs(m.손절_일간하락율))
                사유 = $"등락률:{m.jm.등락률:F2}% <= 손절일간하락율:{-Math.Abs(m.손절_일간하락율)}%";
            if (사유 == null) return;

            long 가능 = h.매도가능수량;
            long 송신 = 매도주문(m.jm, 가능, "손절");
            MyLog.AddLogMM($"[손절] {m.jm.종목코드} 발동({사유}) — 매도가능 {가능}주 중 실송신 {송신}주"
                + (송신 <= 0 ? " ★0주 송신=스위치 유지(재발동 대기)" : ""));
            // Only a send of one or more shares turns the switch off; otherwise it stays on to
            // fire again on the next tick.
            if (송신 > 0)
            {
                m.손절스위치 = false;
                매매설정즉시저장(m.jm.종목코드);
            }
        }

        // ───────────────── 주문 ─────────────────
        private static long 매도주문(JM _jm, long _수량, string _로직)
        {
            // Every automated sell goes through the slice splitter with price 0, type "03" and no
            // exchange, tagged with the rule name.
            return 매도분배주문(_jm, _수량, 0, "03", "", _로직);
        }

        // 매도 수량을 슬라이스 순서(신용 상환 → 현금)대로 나누어 송신. 실제 송신 수량을 리턴.
        public static long 매도분배주문(JM _jm, long _수량, long _가격, string _호가유형코드, string _거래소, string _로직)
        {
            string 로직명 = string.IsNullOrEmpty(_로직) ? "호가매도" : _로직;
            // 남은 counts down as slices are used; the difference from _수량 is the amount actually
            // queued.
            long 남은 = _수량;
            foreach (HAVE h in 매도슬라이스순서(_jm))
            {
                if (남은 <= 0) break;
                // Example: 150 requested with credit slices of 100 and 80 and cash of 50 takes
                // 100, then 50, and returns 150.
                long qty = Math.Min(남은, h.매도가능수량);
                if (qty > 0)
                {
                    // The slice's sellable quantity is reduced before the order is queued, so
                    // another check in the same tick sees the reduced amount.
                    h.매도가능수량조정(-qty);
                    남은 -= qty;
                    string 신용구분 = "000";
                    string 대출일 = "";
                    if (h.is신용)
                    {
                        // An empty credit code falls back to a broker-dependent default; the loan
                        // date travels with the order.
                        신용구분 = string.IsNullOrEmpty(h.신용구분코드) ? (Broker.Current is YujinBroker ? "030" : "02") : h.신용구분코드;
                        대출일 = h.대출일자;
                        MyLog.AddLogMM($"[{로직명}] {_jm.종목코드} 상환매도 분배 {qty}주 (구분={신용구분} 대출일={대출일})");
                    }
                    MaemaeTime.주문전송해야함(_로직, _거래소, _jm, 신정취.신규주문, qty, _가격, "1", _호가유형코드, "", 신용구분, 대출일);
                }
            }
            if (남은 > 0)
                MyLog.AddLogMM($"[{로직명}] {_jm.종목코드} 매도 분배 잔여 {남은}주 — 슬라이스 매도가능 부족(판단 스냅샷과 차이)");
            return _수량 - 남은;
        }

        // 신용 슬라이스(대출일 오래된 순) 먼저, 마지막에 현금 슬라이스.
        // 대주·대출일 없는 신용 슬라이스는 상환매도 불가로 제외.
        private static List<HAVE> 매도슬라이스순서(JM jm)
        {
            List<HAVE> list = new List<HAVE>();
            foreach (HAVE h in jm.HaveSlicesSnapshot())
            {
                // Only credit slices with sellable quantity enter here; the cash holding is
                // appended last below.
                if (!h.is신용 || h.매도가능수량 <= 0) continue;
                if (h.is대주)
                    MyLog.AddLogMM($"[매도분배] {jm.종목코드} 대주 슬라이스 제외(상환매도 불가 — 환매수 필요) [{h.신용구분코드}_{h.대출일자}] 가능={h.매도가능수량}");
                else if (string.IsNullOrEmpty(h.대출일자))
                    MyLog.AddLogMM($"[매도분배] {jm.종목코드} 대출일 빈 신용 슬라이스 제외(LoanDt 없는 상환 송신=거부 루프) [{h.신용구분코드}_] 가능={h.매도가능수량} — 잔고 재조회 권장");
                else
                    list.Add(h);
            }
            // Ordinal string order puts older loans first when all dates share one fixed-width
            // digit format.
            list.Sort((a, b) => string.CompareOrdinal(a.대출일자, b.대출일자));
            if (jm.have != null && jm.have.매도가능수량 > 0) list.Add(jm.have);
            return list;
        }

        // 자동매매 신규주문이 거부/실패하면 해당 트리거(스위치·단계)를 복원하고 쿨다운 시각 기록
        public static void 주문거부트리거복원(ORDER ord, string 사유)
        {
            try
            {
                // Only new orders carrying a logic tag and a matching setting are handled; manual
                // orders and modify/cancel orders pass through.
                if (ord == null || ord.신규정정취소구분 != 신정취.신규주문 || string.IsNullOrEmpty(ord.로직)) return;
                매매설정 m = 매매설정찾기(ord.종목코드);
                if (m == null) return;

                string 복원항목 = null;
                switch (ord.로직)
                {
                    case "예약매수":
                        if (!m.예약매수스위치) { m.예약매수스위치 = true; 복원항목 = "예약매수 스위치"; }
                        break;
                    case "손절":
                        if (!m.손절스위치) { m.손절스위치 = true; 복원항목 = "손절 스위치"; }
                        break;
                    case "익절1":
                        if (m.익절실행여부1) { m.익절실행여부1 = false; m.익절완료일1 = ""; 복원항목 = "익절 1단계"; }
                        break;
                    case "익절2":
                        if (m.익절실행여부2) { m.익절실행여부2 = false; m.익절완료일2 = ""; 복원항목 = "익절 2단계"; }
                        break;
                    case "익절3":
                        if (m.익절실행여부3) { m.익절실행여부3 = false; m.익절완료일3 = ""; 복원항목 = "익절 3단계"; }
                        break;
                    case "익절4":
                        if (m.익절실행여부4) { m.익절실행여부4 = false; m.익절완료일4 = ""; 복원항목 = "익절 4단계"; }
                        break;
                    case "익절5":
                        if (m.익절실행여부5) { m.익절실행여부5 = false; m.익절완료일5 = ""; 복원항목 = "익절 5단계"; }
                        break;
                }
                // Nothing happens for an unknown tag or for a trigger that was never fired or is
                // already restored, so a repeated rejection report does not reset the cooldown
                // again.
                if (복원항목 == null) return;

                // Starts the 10-minute cooldown that all three checks compare against.
                m.거부복원시각 = DateTime.Now;
                매매설정즉시저장(ord.종목코드);
                MyLog.AddLogMM($"[자동매매] {ord.종목코드} {ord.로직} 주문 몰수({사유}) → {복원항목} 복원 — {거부재발동쿨다운분}분 유예 후 조건 충족 시 재발동");
                // Falls back to an empty name when the code is not in jmDic.
                string 종목명 = GlobalValue.jmDic.TryGetValue(ord.종목코드 ?? "", out JM jm) && jm != null ? jm.종목명 : "";
                UiNotify.ShowAsync($"자동매매 주문이 거부/실패하여 트리거를 복원했습니다.\n\n종목: {종목명}({ord.종목코드})\n로직: {ord.로직}  {ord.주문수량int}주\n사유: {사유}\n\n{거부재발동쿨다운분}분 후 조건 충족 시 재발동합니다. 원치 않으면 매매설정을 확인하세요.",
                    "자동매매 주문 거부 — 트리거 복원");
            }
            catch (Exception e)
            {
                MyLog.AddLogMM("[자동매매] 거부 트리거 복원 실패(" + ord?.종목코드 + "): " + e.Message);
            }
        }

        // 접수 후 거부(로직 미상)는 자동 복원 불가 — 설정이 있는 종목이면 종목당 1회 알림
        public static void 접수후거부확인알림(string 종목코드, bool is매도, string 사유)
        {
            try
            {
                // Only symbols that have a setting are reported; the log line is written on every
                // call.
                if (string.IsNullOrEmpty(종목코드) || 매매설정찾기(종목코드) == null) return;
                string 구분 = is매도 ? "매도" : "매수";
                MyLog.AddLogMM("[자동매매] " + 종목코드 + " " + 구분 + " 주문 거부(접수 후 — 로직 미상, 자동 복원 불가): " + 사유 + " — "
                    + (is매도 ? "익절/손절 발동분이면 해당 단계가 완료로 남음" : "예약매수 발동분이면 스위치가 꺼진 채 남음") + ", 설정 확인 필요");
                // One popup per code for the process lifetime; later rejections for that code are
                // only logged.
                if (!_접수후거부알림된.TryAdd(종목코드, true)) return;
                UiNotify.ShowAsync(구분 + " 주문이 거부되었습니다.\n\n종목: " + 종목코드 + "\n사유: " + 사유 + "\n\n이 종목에 자동매매 설정이 있습니다. "
                    + (is매도 ? "익절/손절 발동분이 거부된 경우 해당 단계가 완료로 남아 재발동하지 않으니" : "예약매수 발동분이 거부된 경우 스위치가 꺼진 채 남으니")
                    + " 매매설정을 확인하세요.", "주문 거부 — 자동매매 설정 확인");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handlers run on whichever thread raised the event, which is the caller of 매매설정즉시저장 or
        /// 주문거부트리거복원.
        /// </summary>
        public static event Action<string> 매매설정변경됨;
        public static event Action<string> 매매설정삭제됨;
        public static void On매매설정변경됨(string 종목코드) { 매매설정변경됨?.Invoke(종목코드); }
        public static void On매매설정삭제됨(string 종목코드) { 매매설정삭제됨?.Invoke(종목코드); }

        // 모든 Array+Cnt 읽기는 Obj매매설정 하에서 스냅샷 후 사용 — 틱 스레드·UI 동시 읽기 방지
        public static 매매설정[] Snapshot매매설정()
        {
            // Returns a new array of the current references, so callers can iterate without
            // holding the lock.
            lock (Obj매매설정)
            {
                매매설정[] snap = new 매매설정[Cnt매매설정];
                Array.Copy(Array매매설정, snap, Cnt매매설정);
                return snap;
            }
        }

        public static void 매매설정추가(매매설정 _매매설정)
        {
            if (_매매설정 != null)
            {
                lock (Obj매매설정)
                {
                    // Adds are dropped when all 1000 slots are full. There is no duplicate check,
                    // and 매매설정찾기 returns the first entry for a code.
                    if (Cnt매매설정 < Array매매설정.Length)
                    {
                        Array매매설정[Cnt매매설정] = _매매설정;
                        Cnt매매설정++;
                    }
                }
            }
        }

        public static void 매매설정제거(string _종목코드)
        {
            bool 제거됨 = false;
            lock (Obj매매설정)
            {
                for (int i = 0; i < Cnt매매설정; i++)
                {
                    if (Array매매설정[i].jm.종목코드 == _종목코드)
                    {
                        // Swap-remove of the first match; settings order is not kept.
                        if (i != (Cnt매매설정 - 1) && Cnt매매설정 > 1)
                            Array매매설정[i] = Array매매설정[Cnt매매설정 - 1];
                        Cnt매매설정--;
                        제거됨 = true;
                        break;
                    }
                }
            }
            // Saves without a code, so 매매설정변경됨 is not raised for the removal.
            if (제거됨) 매매설정즉시저장();
        }

        public static 매매설정 매매설정찾기(string _종목코드)
        {
            // Linear search under the lock; returns the first setting for the code, or null.
            lock (Obj매매설정)
            {
                for (int i = 0; i < Cnt매매설정; i++)
                {
                    if (Array매매설정[i].jm.종목코드 == _종목코드)
                        return Array매매설정[i];
                }
            }
            return null;
        }
    }
}
