/*
 * Adapts the XingAPI client to the broker-neutral IBroker contract: chart queries, cash, holdings
 * and pending-order queries, order sending and real-time feeds. Request methods fill input blocks
 * of RawQuery objects built by the Init methods, which need a live client; ReceiveData handlers
 * parse the replies and raise the matching events. Sent orders are kept by request id so a
 * rejecting reply can give back the funds or quantity deducted before sending. Order notices SC0
 * to SC4 update pending orders, holdings and cash through static helpers, with _scProcessed
 * blocking repeats. Trade ticks run in arrival order on one background worker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using XingApiLib;

namespace HEALER
{
    /// <summary>증권사 중립 IBroker 의 LS증권(XingAPI) 구현.</summary>
    public sealed class LsBroker : IBroker
    {
        /// <summary>
        /// The only instance; the constructor is private, so every caller shares the same queries,
        /// timers, pending-order map and notice guard below.
        /// </summary>
        public static readonly LsBroker Instance = new LsBroker();
        private LsBroker()
        {
            // Re-raises the login result from ClassEbest as this object's Logined event; the
            // invoke is null-checked, so a login with no subscribers does nothing here.
            ClassEbest.EbestLogined += delegate (bool isOk) { Logined?.Invoke(isOk); };
        }

        public int BrokerId { get { return 1; } }
        public string BrokerName { get { return "LS증권"; } }
        public bool SupportsNxt { get { return true; } }
        /// <summary>
        /// False before any client exists, so callers can poll it before Login without hitting a
        /// null reference.
        /// </summary>
        public bool IsConnected { get { return ClassEbest.client != null && ClassEbest.client.IsConnected(); } }
        /// <summary>
        /// The mode text is taken from the global flag, not from the isReal value passed to Login.
        /// </summary>
        public string ServerModeText { get { return GlobalValue.실서버여부 ? "실서버" : "모의투자"; } }

        public string Login(bool isReal, string id, string pw, string certPw)
        {
            return ClassEbest.TryEbestLogin(isReal, id, pw, certPw);
        }
        public void Logout()
        {
            // The notice guard is cleared before disconnecting so a new session starts with no
            // remembered SC1 to SC4 keys; otherwise a notice whose account, order number and
            // execution number match one from the previous session would be skipped as a
            // duplicate.
            _scProcessed.Clear();
            ClassEbest.Disconnect();
        }
        public event Action<bool> Logined;

        public List<string> GetAccountList()
        {
            // Copies the list, so callers can change the result without altering Boyoo's account
            // list.
            return new List<string>(Boyoo.계좌리스트);
        }
        public void RequestJmMaster() { ClassEbest.GetJmMaster(); }

        /// <summary>차트 쿼리(t8410/t8412) 초기화</summary>
        internal void InitChartQueries(XingApiClient client)
        {
            // Both chart queries share the given client. The period fields _8410Joogi and
            // _8412Joogi hold only the last request's value, so labelling a reply correctly relies
            // on replies to earlier requests being dropped.
            XAQ8410 = new RawQuery(client);
            XAQ8412 = new RawQuery(client);
            XAQ8410.DropSupersededResponses = true;
            XAQ8412.DropSupersededResponses = true;

            // The .res file gives the block and field layout; every block and field name set or
            // read on this query has to exist in it.
            XAQ8410.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\t8410.res";
            // Initial defaults: sdate stays empty on every request because the request methods
            // never set it, while gubun, comp_yn and sujung are rewritten on each call, so sujung
            // is always sent as "Y" despite the "N" here.
            XAQ8410.SetFieldData("t8410InBlock", "gubun", 0, "2");
            XAQ8410.SetFieldData("t8410InBlock", "sdate", 0, "");
            XAQ8410.SetFieldData("t8410InBlock", "comp_yn", 0, "Y");
            XAQ8410.SetFieldData("t8410InBlock", "sujung", 0, "N");
            XAQ8410.ReceiveData += XAQ8410_ReceiveData;
            XAQ8410.ReceiveMessage += delegate { };

            XAQ8412.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\t8412.res";
            // nday and comp_yn are set only here; RequestMinuteChart never changes them.
            XAQ8412.SetFieldData("t8412InBlock", "nday", 0, "0");
            XAQ8412.SetFieldData("t8412InBlock", "comp_yn", 0, "Y");
            XAQ8412.ReceiveData += XAQ8412_ReceiveData;
        }

        /// <summary>일봉 조회 (t8410) — 중립 ChartCursor 를 LS 쿼리 필드로 변환</summary>
        public void RequestDailyChart(string _shcode, 차트주기 joogi, int cnt, bool _isNext, ChartCursor cursor)
        {
            // gubun is the numeric value of the 차트주기 member, e.g. a member with value 2 is sent as
            // "2"; the same number is kept in _8410Joogi so the reply handler can label its
            // ChartItems.
            string strGubun = ((int)joogi).ToString();
            _8410Joogi = (int)joogi;
            string strCnt = cnt.ToString();
            // A null cursor, as on a first request, becomes an empty continuation date.
            string strCursor = cursor?.CtsDate ?? "";

            // A first request rewrites every input field so nothing from an earlier code or page
            // carries over, and asks for bars ending today with an empty cts_date.
            if (_isNext == false)
            {
                XAQ8410.SetFieldData("t8410InBlock", "shcode", 0, _shcode);
                XAQ8410.SetFieldData("t8410InBlock", "gubun", 0, strGubun);
                XAQ8410.SetFieldData("t8410InBlock", "qrycnt", 0, strCnt);
                // edate is set only on a first request; continuations leave it as it was.
                XAQ8410.SetFieldData("t8410InBlock", "edate", 0, DateTime.Now.ToString("yyyyMMdd"));
                XAQ8410.SetFieldData("t8410InBlock", "cts_date", 0, "");
                XAQ8410.SetFieldData("t8410InBlock", "comp_yn", 0, "Y");
                XAQ8410.SetFieldData("t8410InBlock", "sujung", 0, "Y");
                XAQ8410.Request(false);
            }
            else
            {
                // A continuation rewrites code, period and count but sends the caller's CtsDate as
                // cts_date and keeps the edate of the last first request, so it belongs after a
                // first request for the same code and period.
                XAQ8410.SetFieldData("t8410InBlock", "shcode", 0, _shcode);
                XAQ8410.SetFieldData("t8410InBlock", "gubun", 0, strGubun);
                XAQ8410.SetFieldData("t8410InBlock", "qrycnt", 0, strCnt);
                XAQ8410.SetFieldData("t8410InBlock", "cts_date", 0, strCursor);
                XAQ8410.SetFieldData("t8410InBlock", "comp_yn", 0, "Y");
                XAQ8410.SetFieldData("t8410InBlock", "sujung", 0, "Y");
                XAQ8410.Request(true);
            }
        }

        /// <summary>일봉 조회 응답 파싱 (t8410) — 구 ClassEbest.XAQ8410_ReceiveData</summary>
        private void XAQ8410_ReceiveData(string szTrCode)
        {
            // A count of zero or less returns before DailyChartReceived is raised, so an empty or
            // failed reply gives the caller no callback at all.
            int cnt = XAQ8410.Decompress("t8410OutBlock1");
            if (cnt <= 0) return;

            ChartItems chartItems = new ChartItems();
            chartItems.shcode = XAQ8410.GetFieldData("t8410OutBlock", "shcode", 0);
            // The continuation date from the reply header; a caller passes it back as
            // ChartCursor.CtsDate to fetch the next page.
            chartItems.chart_cts_date = XAQ8410.GetFieldData("t8410OutBlock", "cts_date", 0);
            chartItems.xaqNumber = 8413;
            // The period label comes from the last request, not from the reply.
            chartItems.joogi = _8410Joogi;

            int blockCnt = XAQ8410.GetBlockCount("t8410OutBlock1");
            if (blockCnt > 0)
            {
                // Blocks are read from the last index to the first, so rows are added in reverse
                // reply order; with blockCnt 3, rows 2, 1 and 0 are added in that sequence.
                for (int i = blockCnt - 1; i >= 0; i--)
                {
                    DataRow row = chartItems.chartTable.NewRow();

                    string sDt = XAQ8410.GetFieldData("t8410OutBlock1", "date", i).Trim();
                    DateTime dt;
                    // A row whose trimmed date is not exactly yyyyMMdd is dropped whole instead of
                    // being added with blank fields.
                    if (DateTime.TryParseExact(sDt, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt))
                    {
                        row["date"] = dt;

                        // One variable is reused for each numeric field; TryParse sets it to 0 on
                        // failure, so a bad field becomes 0 rather than keeping the previous
                        // field's value.
                        double val; 
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "open", i), out val); 
                        row["open"] = val;
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "high", i), out val); 
                        row["high"] = val;
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "low", i), out val); 
                        row["low"] = val;
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "close", i), out val); 
                        row["close"] = val;
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "jdiff_vol", i), out val); 
                        row["jdiff_vol"] = val;
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "value", i), out val); 
                        row["value"] = val;

                        long lval;
                        // jongchk, rate, pricechk and ratevalue are trimmed before parsing; the
                        // price, volume and value fields above are parsed untrimmed.
                        long.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "jongchk", i).Trim(), out lval); 
                        row["jongchk"] = lval;
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "rate", i).Trim(), out val); 
                        row["rate"] = val;

                        int pricechk;
                        int.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "pricechk", i).Trim(), out pricechk); 
                        row["pricechk"] = pricechk;
                        double.TryParse(XAQ8410.GetFieldData("t8410OutBlock1", "ratevalue", i).Trim(), out val); 
                        row["ratevalue"] = val;
                        // sign is stored as the raw string, untrimmed and unparsed.
                        row["sign"] = XAQ8410.GetFieldData("t8410OutBlock1", "sign", i);

                        chartItems.chartTable.Rows.Add(row);
                    }
                }
            }
            // Raised even when every row was dropped, leaving an empty table with only the header
            // fields set.
            DailyChartReceived?.Invoke(chartItems);
        }

        /// <summary>분봉 조회 (t8412) — 중립 ChartCursor 를 LS 쿼리 필드로 변환</summary>
        public void RequestMinuteChart(string _shcode, int minuteUnit, bool _isToday, DateTime _date, int cnt, bool _isNext, ChartCursor cursor)
        {
            // ncnt is the bar length in minutes, e.g. 5 for five-minute bars; it is also kept in
            // _8412Joogi to label the reply.
            string strNcnt = minuteUnit.ToString();
            _8412Joogi = minuteUnit;
            string strCnt = cnt.ToString();
            string strCursorDate = cursor?.CtsDate ?? "";
            string strCursorTime = cursor?.CtsTime ?? "";

            if (_isNext == false)
            {
                XAQ8412.SetFieldData("t8412InBlock", "shcode", 0, _shcode);
                XAQ8412.SetFieldData("t8412InBlock", "ncnt", 0, strNcnt);
                XAQ8412.SetFieldData("t8412InBlock", "qrycnt", 0, strCnt);

                // With _isToday both sdate and edate are _date, limiting the query to that one
                // day; otherwise sdate is empty and only the end date is given.
                if (_isToday == true)
                {
                    XAQ8412.SetFieldData("t8412InBlock", "sdate", 0, _date.ToString("yyyyMMdd"));
                    XAQ8412.SetFieldData("t8412InBlock", "edate", 0, _date.ToString("yyyyMMdd"));
                }
                else
                {
                    XAQ8412.SetFieldData("t8412InBlock", "sdate", 0, "");
                    XAQ8412.SetFieldData("t8412InBlock", "edate", 0, _date.ToString("yyyyMMdd"));
                }

                // The cursor pair is cleared so a first request never continues a previous cursor.
                XAQ8412.SetFieldData("t8412InBlock", "cts_date", 0, "");
                XAQ8412.SetFieldData("t8412InBlock", "cts_time", 0, "");
                XAQ8412.Request(false);
            }
            else
            {
                // A continuation sets only the count and the cursor pair; code, unit and dates
                // keep the values of the previous first request on this query object, so switching
                // code needs a first request.
                XAQ8412.SetFieldData("t8412InBlock", "qrycnt", 0, strCnt);
                XAQ8412.SetFieldData("t8412InBlock", "cts_date", 0, strCursorDate);
                XAQ8412.SetFieldData("t8412InBlock", "cts_time", 0, strCursorTime);
                XAQ8412.Request(true);
            }
        }

        /// <summary>분봉 조회 응답 파싱 (t8412) — 구 ClassEbest.XAQ8412_ReceiveData</summary>
        private void XAQ8412_ReceiveData(string szTrCode)
        {
            // Same rule as the daily reply: zero or fewer blocks returns without raising
            // MinuteChartReceived.
            int cnt = XAQ8412.Decompress("t8412OutBlock1");
            if (cnt <= 0) return;

            ChartItems chartItems = new ChartItems();
            chartItems.shcode = XAQ8412.GetFieldData("t8412OutBlock", "shcode", 0);
            chartItems.chart_cts_date = XAQ8412.GetFieldData("t8412OutBlock", "cts_date", 0);
            // Minute paging needs both cts_date and cts_time; both go back to the caller through
            // ChartCursor.
            chartItems.chart_cts_time = XAQ8412.GetFieldData("t8412OutBlock", "cts_time", 0);
            chartItems.xaqNumber = 8412;
            chartItems.joogi = _8412Joogi;

            int blockCnt = XAQ8412.GetBlockCount("t8412OutBlock1");
            // 당일 전일종가(jnilclose 부재) — JM.상한가/하한가로 차트 캔들 검증.
            double upDay = 0, dnDay = 0;
            // Limits come from the master entry; an unknown code, or a null code looked up as "",
            // leaves both at 0 and turns the range check below off.
            JM jmDayBound;
            if (GlobalValue.jmDic.TryGetValue(chartItems.shcode ?? "", out jmDayBound))
            { upDay = jmDayBound.상한가; dnDay = jmDayBound.하한가; }
            if (blockCnt > 0)
            {
                // Reverse order, as in the daily handler.
                for (int i = blockCnt - 1; i >= 0; i--)
                {
                    DataRow row = chartItems.chartTable.NewRow();

                    string sDate = XAQ8412.GetFieldData("t8412OutBlock1", "date", i).Trim();
                    string sTime = XAQ8412.GetFieldData("t8412OutBlock1", "time", i).Trim();

                    DateTime dt, tm;
                    // Both the date and the HHmmss time must parse; the row timestamp is the date
                    // plus the time, so time 093000 gives 09:30:00 on that date.
                    if (DateTime.TryParseExact(sDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt) &&
                        DateTime.TryParseExact(sTime, "HHmmss", null, System.Globalization.DateTimeStyles.None, out tm))
                    {
                        row["date"] = dt.Date.Add(new TimeSpan(tm.Hour, tm.Minute, tm.Second));
                        // raw 문자열도 캡처 (찐 LS 원본인지 확인용)
                        string rawO = XAQ8412.GetFieldData("t8412OutBlock1", "open", i);
                        string rawH = XAQ8412.GetFieldData("t8412OutBlock1", "high", i);
                        string rawL = XAQ8412.GetFieldData("t8412OutBlock1", "low", i);
                        string rawC = XAQ8412.GetFieldData("t8412OutBlock1", "close", i);
                        // Each price gets its own variable so the range check below can compare
                        // open, high and close together; val is later reused for volume and value.
                        double val; 
                        double.TryParse(rawO, out val); 
                        row["open"] = val;
                        double valHigh; 
                        double.TryParse(rawH, out valHigh); 
                        row["high"] = valHigh;
                        double valLow; 
                        double.TryParse(rawL, out valLow); 
                        row["low"] = valLow;
                        double valClose; 
                        double.TryParse(rawC, out valClose);
                        row["close"] = valClose;
                        // 상한가 초과 / 하한가 미만 캔들 → TR 원본 + 전 필드 진단기록
                        if (upDay > 0 && dnDay > 0)
                        {
                            // A candle is logged when open, high or close is above the upper
                            // limit, or a positive low is below the lower limit; a low of 0, which
                            // a failed parse gives, is not flagged. With upper 13,000, lower 7,000
                            // and high 13,100 the row is logged, and it is kept either way.
                            bool hiBad = valHigh > upDay || val > upDay || valClose > upDay;
                            bool loBad = valLow > 0 && valLow < dnDay;
                            if (hiBad || loBad)
                                MyLog.WriteNetLog($"[8412 TR 이상] {chartItems.shcode} idx={i}/{blockCnt} date={row["date"]} O={val} H={valHigh} L={valLow} C={valClose} 상한={upDay} 하한={dnDay} | rawO='{rawO}' rawH='{rawH}' rawL='{rawL}' rawC='{rawC}'");
                        }
                        double.TryParse(XAQ8412.GetFieldData("t8412OutBlock1", "jdiff_vol", i), out val); 
                        row["jdiff_vol"] = val;
                        double.TryParse(XAQ8412.GetFieldData("t8412OutBlock1", "value", i), out val); 
                        row["value"] = val;

                        long lval;
                        long.TryParse(XAQ8412.GetFieldData("t8412OutBlock1", "jongchk", i).Trim(), out lval); 
                        row["jongchk"] = lval;
                        double.TryParse(XAQ8412.GetFieldData("t8412OutBlock1", "rate", i).Trim(), out val); 
                        row["rate"] = val;
                        row["sign"] = XAQ8412.GetFieldData("t8412OutBlock1", "sign", i);
                        // No pricechk field is read from t8412 rows; -1 fills the column that the
                        // daily handler fills from its reply.
                        row["pricechk"] = -1;

                        chartItems.chartTable.Rows.Add(row);
                    }
                }
            }
            MinuteChartReceived?.Invoke(chartItems);
        }

        /// <summary>일봉 조회 결과</summary>
        public event Action<ChartItems> DailyChartReceived;

        /// <summary>분봉 조회 결과</summary>
        public event Action<ChartItems> MinuteChartReceived;

        // ============================================================
        //  실시간 체결/호가 어댑터
        // ============================================================

        /// <summary>종목에 대한 실시간(체결·호가) 구독</summary>
        public void SubscribeReal(string shcode)
        {
            JM jm;
            // Codes missing from jmDic are ignored, with nothing subscribed.
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            // Subscribes the trade feed chosen by market plus the combined quote feed;
            // DispatchRealData sends their packets to the trade queue and to HOGA.
            SetRealChegyul(jm);
            SetRealHoga_U(jm);
        }

        /// <summary>종목 실시간 구독 해제 — 해당 기능 없음 (no-op, 호환 유지)</summary>
        public void UnsubscribeReal(string shcode)
        {
        }

        /// <summary>체결 수신 콜백 (KRX 체결)</summary>
        public event Action<RealChegyul> ChegyulReceived;

        /// <summary>호가 수신 콜백 (통합호가)</summary>
        public event Action<RealHoga> HogaReceived;

        // ============================================================
        //  예수금 / 보유 / 미체결 TR 재조회 어댑터
        // ============================================================

        /// <summary>t0424 연속조회 상태와 재요청 타이머</summary>
        private RawQuery XAQ_0424; private string cts0424 = ""; private bool isNext0424 = false;
        /// <summary>
        /// Each paging timer drives one continuation at a time: its Tick handler disables it before
        /// calling the request method, and the receive handler enables it again only while more
        /// pages remain.
        /// </summary>
        private System.Windows.Forms.Timer ti0424 = new System.Windows.Forms.Timer();

        /// <summary>t0425 연속조회 상태와 재요청 타이머</summary>
        private RawQuery XAQ_0425; private string cts0425 = ""; private bool isNext0425 = false;
        /// <summary>
        /// Same paging scheme for the pending-order query.
        /// </summary>
        private System.Windows.Forms.Timer ti0425 = new System.Windows.Forms.Timer();

        /// <summary>
        /// Builds the cash query on ClassEbest.client, so a client must already exist; meant to run
        /// once per client.
        /// </summary>
        internal void InitCashQuery()
        {
            XAQ_CSPAQ22200 = new RawQuery(ClassEbest.client);
            XAQ_CSPAQ22200.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\CSPAQ22200.res";
            XAQ_CSPAQ22200.ReceiveMessage += XAQ_CSPAQ22200_ReceiveMessage;
            XAQ_CSPAQ22200.ReceiveData += XAQ_CSPAQ22200_ReceiveData;
        }

        /// <summary>예수금/잔고 조회 — CSPAQ22200 RawQuery 단발 Request.</summary>
        public void RequestCash()
        {
            // Account and password are read when the request is made, so changing Boyoo's current
            // account affects the next query.
            string strAccNo = Boyoo.현재계좌번호;
            string strPwd = Boyoo.현재계좌비밀번호;

            XAQ_CSPAQ22200.SetFieldData("CSPAQ22200InBlock1", "RecCnt", 0, "1");
            XAQ_CSPAQ22200.SetFieldData("CSPAQ22200InBlock1", "MgmtBrnNo", 0, "");
            XAQ_CSPAQ22200.SetFieldData("CSPAQ22200InBlock1", "AcntNo", 0, strAccNo);
            XAQ_CSPAQ22200.SetFieldData("CSPAQ22200InBlock1", "Pwd", 0, strPwd);
            XAQ_CSPAQ22200.SetFieldData("CSPAQ22200InBlock1", "BalCreTp", 0, "0");

            // A negative id means the send itself failed: the library's error text is reported as
            // a failure and no ReceiveData follows.
            int rqID = XAQ_CSPAQ22200.Request(false);
            if (rqID < 0)
                CashReceived?.Invoke(false, ClassEbest.client.GetErrorMessage(rqID));
        }

        private void XAQ_CSPAQ22200_ReceiveMessage(string msgCode, string szMessage, bool isError)
        {
            // Only error messages are forwarded; success is reported from ReceiveData.
            if (isError)
                CashReceived?.Invoke(false, szMessage);
        }

        private void XAQ_CSPAQ22200_ReceiveData(string szTrCode)
        {
            // Stores the orderable amount through SetCash mode 0; elsewhere in this class mode 1
            // adds refunds and sale proceeds and mode -1 subtracts deductions.
            long lastCash = XAQ_CSPAQ22200.GetFieldDataLong("CSPAQ22200OutBlock2", "RcvblUablOrdAbleAmt", 0);
            Boyoo.SetCash(0, lastCash);
            // Success is raised before the holdings and pending-order refreshes, which report
            // through their own events.
            CashReceived?.Invoke(true, "");

            // 예수금과 함께 보유(t0424)·미체결(t0425)까지 갱신 — 화면을 실계좌에 정렬.
            RequestHave();
            // Each refresh pages on its own and raises HaveReceived or NoneReceived only after its
            // last page.
            RequestNone();
        }

        /// <summary>
        /// Builds the holdings query and its paging timer on ClassEbest.client; meant to run once
        /// per client.
        /// </summary>
        internal void InitHaveQuery()
        {
            XAQ_0424 = new RawQuery(ClassEbest.client);
            XAQ_0424.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\t0424.res";
            XAQ_0424.ReceiveData += XAQ_0424_ReceiveData;
            XAQ_0424.ReceiveMessage += XAQ_0424_ReceiveMessage;

            // 600 ms between continuation pages; the tick disables the timer first, so one enable
            // gives exactly one request.
            ti0424.Interval = 600;
            ti0424.Tick += delegate (object s, EventArgs e)
            {
                ti0424.Enabled = false;
                RequestHave();
            };
        }

        /// <summary>보유종목 조회 — t0424 CONTINUE(isNext0424/cts0424) 보유.</summary>
        public void RequestHave()
        {
            string strAccNo = Boyoo.현재계좌번호;
            string strPwd = Boyoo.현재계좌비밀번호;

            XAQ_0424.SetFieldData("t0424InBlock", "accno", 0, strAccNo);
            XAQ_0424.SetFieldData("t0424InBlock", "passwd", 0, strPwd);
            XAQ_0424.SetFieldData("t0424InBlock", "prcgb", 0, "1");
            XAQ_0424.SetFieldData("t0424InBlock", "chegb", 0, "2");
            XAQ_0424.SetFieldData("t0424InBlock", "dangb", 0, "0");
            XAQ_0424.SetFieldData("t0424InBlock", "charge", 0, "0");
            // cts0424 is empty and isNext0424 false for a first page; on later pages both come
            // from the previous reply.
            XAQ_0424.SetFieldData("t0424InBlock", "cts_expcode", 0, cts0424);

            XAQ_0424.Request(isNext0424);
        }

        private void XAQ_0424_ReceiveMessage(string msgCode, string szMessage, bool isError)
        {
            if (isError)
                HaveReceived?.Invoke(false, szMessage);
        }

        private void XAQ_0424_ReceiveData(string szTrCode)
        {
            // Continuation state is saved before rows are read so the next RequestHave continues
            // from this page.
            isNext0424 = XAQ_0424.IsNext;
            cts0424 = XAQ_0424.GetFieldData("t0424OutBlock", "cts_expcode", 0);

            int cnt = XAQ_0424.GetBlockCount("t0424OutBlock1");

            if (cnt > 0)
            {
                for (int i = 0; i < cnt; i++)
                {
                    string strExpcode = XAQ_0424.GetFieldData("t0424OutBlock1", "expcode", i).Trim();
                    long janqty = XAQ_0424.GetFieldDataLong("t0424OutBlock1", "janqty", i);
                    long mdposqt = XAQ_0424.GetFieldDataLong("t0424OutBlock1", "mdposqt", i);
                    long pamt = XAQ_0424.GetFieldDataLong("t0424OutBlock1", "pamt", i);
                    long mamt = XAQ_0424.GetFieldDataLong("t0424OutBlock1", "mamt", i);
                    long appamt = XAQ_0424.GetFieldDataLong("t0424OutBlock1", "appamt", i);
                    long dtsunik = XAQ_0424.GetFieldDataLong("t0424OutBlock1", "dtsunik", i);

                    // % 값(15.43) → 비율(0.1543)로 환산해 보유생성에 전달
                    double sunikrt;
                    // A sunikrt that fails to parse gives 0, so the ratio passed on is 0.
                    double.TryParse(XAQ_0424.GetFieldData("t0424OutBlock1", "sunikrt", i), out sunikrt);
                    double sunikrtRatio = sunikrt / 100.0;

                    JM jm;
                    // Rows for codes missing from jmDic are skipped.
                    if (GlobalValue.jmDic.TryGetValue(strExpcode, out jm))
                    {
                        // 신용 잔고 판별 — jangb + loandt 로 슬라이스 구분
                        string jangb = XAQ_0424.GetFieldData("t0424OutBlock1", "jangb", i).Trim();
                        string loandt = XAQ_0424.GetFieldData("t0424OutBlock1", "loandt", i).Trim();
                        // A non-empty class from NormalizeJangb makes this a credit slice keyed by
                        // class and normalized loan date; an empty class means a cash holding.
                        string sliceClass = NormalizeJangb(jangb, loandt);
                        if (sliceClass.Length > 0)
                        {
                            string lastdt = XAQ_0424.GetFieldData("t0424OutBlock1", "lastdt", i).Trim(); // 만기일
                            long sinamt = XAQ_0424.GetFieldDataLong("t0424OutBlock1", "sinamt", i);
                            Boyoo.보유생성신용(Boyoo.현재계좌번호, jm, janqty, mdposqt, pamt, mamt, appamt, dtsunik, sunikrtRatio,
                                sliceClass, NormalizeLoanDt(loandt), lastdt, sinamt);
                        }
                        else
                        {
                            // Cash holding, with no slice class or loan date.
                            Boyoo.보유생성(Boyoo.현재계좌번호, jm, janqty, mdposqt, pamt, mamt, appamt, dtsunik, sunikrtRatio);
                        }
                    }
                }
            }

            // While more pages remain, the timer fetches the next one after 600 ms; HaveReceived
            // is raised only after the last page, so listeners get one success per full refresh.
            if (isNext0424)
            {
                ti0424.Enabled = true;
            }
            else
            {
                // Reset so the next RequestHave starts from the first page.
                cts0424 = "";
                isNext0424 = false;
                HaveReceived?.Invoke(true, "");
            }
        }

        // t0424 잔고레코드 → 슬라이스 분류 ("" = 현금).
        // 신용 판별은 JangB('00:현금 01:유통융자 02:자기융자') + LoanDt 기준.
        private static string NormalizeJangb(string jangb, string loandt)
        {
            // Cases in order: "00", "현금", or empty with no loan date give "" for cash; "01" or any
            // code containing 유 gives "01"; "02" or "신용" gives "02"; anything else gives "02". So
            // an empty code with a real loan date counts as "02".
            string j = (jangb ?? "").Trim();
            bool debt = NormalizeLoanDt(loandt).Length > 0;
            if (j == "00" || j == "현금" || (j.Length == 0 && !debt)) return "";   // 현금(=보유이지만 신용 아님)
            if (j == "01" || j.Contains("유")) return "01";                        // 유통/예탁주식 융자
            if (j == "02" || j == "신용") return "02";                             // 자기융자
            if (!debt && j.Length <= 0) return "";
            return "02";
        }

        internal static string NormalizeLoanDt(string loandt)
        {
            string l = (loandt ?? "").Trim();
            // Empty, "00000000" and "0" all mean no loan date and map to ""; anything else is
            // returned trimmed.
            return (l.Length == 0 || l == "00000000" || l == "0") ? "" : l;
        }

        /// <summary>호출부 MARGIN(융자/유통/상환) → 슬라이스 키 구분 "02"/"01" (SC1/SC4용)</summary>
        private static string MgntrnTo슬라이스구분(string code)
        {
            // Only the last character decides: "101" gives "01", "103" and "003" give "02", while
            // empty, "00" and "000" give "" for cash. A single "1" would also give "01".
            string u = (code ?? "").Trim();
            if (u.Length == 0 || u == "000" || u == "00") return "";
            char tail = u[u.Length - 1];
            return tail == '1' ? "01" : "02"; // …01 유통/예탁주식(상환 포함) → 유통, …02/…03 → 융자
        }

        private static long ApplyCreditRatio(long fullAmount, long marRatio)
        {
            // Applies a margin percentage only when it lies between 1 and 99: 1,000,000 at 45
            // gives 450,000, while 0, 100 or more leaves the full amount. Long math truncates, so
            // 333 at 45 gives 149.
            return (marRatio > 0 && marRatio < 100) ? (fullAmount * marRatio / 100) : fullAmount;
        }

        /// <summary>체결 환원용 증거금율 — SC3/SC4 미체결이 신용 식별 전이면 CSPAT 사전차감 율로 보정</summary>
        private static long RefundMarginRatio(NONE none, JM jm, string ctx)
        {
            // With a pending order, a credit order still at 100 or more is corrected to the
            // stock's valid credit ratio, otherwise the order's own ratio is used; without one,
            // the stock's ratio or 100. A pending credit order at 100 with stock ratio 45 gives
            // 45, so a cancel refunds 45% instead of the whole amount.
            long creditMarginRatio = (jm != null && jm.신용증거금율 > 0 && jm.신용증거금율 < 100) ? jm.신용증거금율 : 0L;
            if (none != null)
            {
                if (none.is신용 && none.적용증거금율 >= 100 && creditMarginRatio > 0)
                {
                    MyLog.AddLogMM($"[LS.환원율] 복원 신용 미체결 율 100→{creditMarginRatio} 보정({ctx}) — 전액 환원 방지(6차 P2-1)");
                    return creditMarginRatio;
                }
                return none.적용증거금율;
            }
            return (creditMarginRatio > 0) ? creditMarginRatio : 100;
        }

        /// <summary>
        /// 신용 슬라이스 조회 — 키는 구분+대출일.
        /// 정확한 키가 없으면 보유수량이 남은 신용 슬라이스 중 대출일이 가장 이른 것을 쓴다.
        /// </summary>
        private static HAVE 신용슬라이스찾기(JM jm, string 구분, string 대출일)
        {
            // A null stock gives null.
            if (jm == null) return null;
            if (!string.IsNullOrEmpty(구분) && !string.IsNullOrEmpty(대출일))
            {
                // Exact match on credit flag, class and loan date, tried only when both class and
                // date are given.
                HAVE exact = jm.FindHave(HAVE.MakeSliceKey(true, 구분, 대출일));
                if (exact != null) return exact;
            }

            // 키 불일치 — 보유수량이 남은 신용 슬라이스 중 대출일이 가장 이른 것
            HAVE fallback = null;
            // Falls back to the credit slice with quantity left and the smallest loan-date string;
            // eight-digit yyyyMMdd strings compare in date order, so the earliest loan wins.
            foreach (HAVE h in jm.HaveSlicesSnapshot())
            {
                if (!h.is신용 || h.보유수량 <= 0) continue;
                if (fallback == null || string.CompareOrdinal(h.대출일자, fallback.대출일자) < 0)
                    fallback = h;
            }
            // Null when no credit slice has quantity left, which callers treat as nothing to
            // adjust.
            return fallback;
        }

        /// <summary>
        /// Only orders not yet credit are touched, and the wire code is first mapped to a slice
        /// class; "000" or empty leaves the order unchanged.
        /// </summary>
        private static void MarkNoneCredit(NONE none, JM jm, MDMSGB 매도수구분, string wireCode, string loandtNorm)
        {
            if (none == null || none.is신용) return;
            MarkNoneCreditSlice(none, jm, 매도수구분, MgntrnTo슬라이스구분(wireCode), loandtNorm);
        }

        /// <summary>미체결을 신용 슬라이스(구분 gub) 주문으로 표시 — 유진(YujinBroker) 주문통보와 공용</summary>
        internal static void MarkNoneCreditSlice(NONE none, JM jm, MDMSGB 매도수구분, string gub, string loandtNorm)
        {
            // Returns early for null, already-credit orders or an empty class, so the first
            // marking stands.
            if (none == null || none.is신용) return;
            if (string.IsNullOrEmpty(gub)) return;
            none.is신용 = true;
            none.신용구분코드 = gub;
            // A credit buy opens a loan dated today; a repayment sell keeps the loan date of the
            // slice it repays. The margin ratio is the stock's when between 1 and 99, otherwise
            // 100, the full amount.
            none.대출일자 = (매도수구분 == MDMSGB.매수) ? DateTime.Today.ToString("yyyyMMdd") : loandtNorm;
            none.적용증거금율 = (jm != null && jm.신용증거금율 > 0 && jm.신용증거금율 < 100) ? jm.신용증거금율 : 100;
        }

        /// <summary>
        /// Builds the pending-order query and its paging timer on ClassEbest.client; meant to run
        /// once per client.
        /// </summary>
        internal void InitNoneQuery()
        {
            XAQ_0425 = new RawQuery(ClassEbest.client);
            XAQ_0425.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\t0425.res";
            XAQ_0425.ReceiveData += XAQ_0425_ReceiveData;

            ti0425.Interval = 600;
            ti0425.Tick += delegate (object s, EventArgs e0)
            {
                ti0425.Enabled = false;
                RequestNone();
            };
        }

        /// <summary>미체결 조회 — t0425 CONTINUE(isNext0425/cts0425) 보유.</summary>
        public void RequestNone()
        {
            string strAccNo = Boyoo.현재계좌번호;
            string strPwd = Boyoo.현재계좌비밀번호;

            XAQ_0425.SetFieldData("t0425InBlock", "accno", 0, strAccNo);
            XAQ_0425.SetFieldData("t0425InBlock", "passwd", 0, strPwd);
            XAQ_0425.SetFieldData("t0425InBlock", "expcode", 0, "");
            XAQ_0425.SetFieldData("t0425InBlock", "chegb", 0, "2");
            XAQ_0425.SetFieldData("t0425InBlock", "medosu", 0, "0");
            XAQ_0425.SetFieldData("t0425InBlock", "sortgb", 0, "1");
            // The continuation order number from the last page, empty on a first page.
            XAQ_0425.SetFieldData("t0425InBlock", "cts_ordno", 0, cts0425);

            XAQ_0425.Request(isNext0425);
        }

        private void XAQ_0425_ReceiveData(string szTrCode)
        {
            // As in the holdings reply, continuation state is saved before rows are read.
            isNext0425 = XAQ_0425.IsNext;
            cts0425 = XAQ_0425.GetFieldData("t0425OutBlock", "cts_ordno", 0);

            int cnt = XAQ_0425.GetBlockCount("t0425OutBlock1");

            if (cnt > 0)
            {
                for (int i = 0; i < cnt; i++)
                {
                    string strOrderNo = XAQ_0425.GetFieldData("t0425OutBlock1", "ordno", i).Trim();
                    string strShcode = XAQ_0425.GetFieldData("t0425OutBlock1", "expcode", i).Trim();
                    // The side text "매도" maps to sell; any other text, including empty, maps to
                    // buy.
                    MDMSGB gubun = (XAQ_0425.GetFieldData("t0425OutBlock1", "medosu", i).Trim() == "매도") ? MDMSGB.매도 : MDMSGB.매수;
                    long qty = XAQ_0425.GetFieldDataLong("t0425OutBlock1", "qty", i);
                    long price = XAQ_0425.GetFieldDataLong("t0425OutBlock1", "price", i);
                    long cheqty = XAQ_0425.GetFieldDataLong("t0425OutBlock1", "cheqty", i);
                    long remqty = XAQ_0425.GetFieldDataLong("t0425OutBlock1", "ordrem", i);
                    string strOrgOrderNo = XAQ_0425.GetFieldData("t0425OutBlock1", "orgordno", i).Trim();
                    string strHogagb = XAQ_0425.GetFieldData("t0425OutBlock1", "hogagb", i).Trim();
                    // Exchange name "NXT" maps to NXT; anything else maps to KRX.
                    거래소 exchName = (XAQ_0425.GetFieldData("t0425OutBlock1", "exchname", i).Trim() == "NXT") ? 거래소.NXT : 거래소.KRX;

                    JM jm;
                    if (GlobalValue.jmDic.TryGetValue(strShcode, out jm))
                    {
                        string singb = XAQ_0425.GetFieldData("t0425OutBlock1", "singb", i).Trim();
                        string loandtNorm = NormalizeLoanDt(XAQ_0425.GetFieldData("t0425OutBlock1", "loandt", i));
                        // Each row goes through 미체결생성 for the current account, and the returned
                        // order is marked credit only when singb maps to a slice class.
                        NONE none = Boyoo.미체결생성(Boyoo.현재계좌번호, jm, strOrderNo, strOrgOrderNo, gubun, qty, cheqty, remqty, price, strHogagb, exchName);
                        // SC3(취소확인)/SC4(거부통보)는 TR에 대출일이 없다 — 원장 t0425 의 SingB+LoanDt 로 슬라이스 식별
                        if (MgntrnTo슬라이스구분(singb).Length > 0)
                            MarkNoneCredit(none, jm, gubun, singb, loandtNorm);
                    }
                }
            }

            // While more pages remain the timer continues; NoneReceived is raised only after the
            // last page.
            if (isNext0425)
            {
                ti0425.Enabled = true;
            }
            else
            {
                // Reset so the next RequestNone starts from the first page.
                cts0425 = "";
                isNext0425 = false;
                NoneReceived?.Invoke(true, "");
            }
        }

        /// <summary>예수금/잔고 조회 결과</summary>
        public event Action<bool, string> CashReceived;

        /// <summary>보유종목 조회 결과</summary>
        public event Action<bool, string> HaveReceived;

        /// <summary>미체결 조회 결과</summary>
        public event Action<bool, string> NoneReceived;

        // ============================================================
        //  주문 송신 어댑터
        // ============================================================

        /// <summary>신규/정정/취소 주문 쿼리(CSPAT00600/00700/00800) 초기화</summary>
        internal void InitOrderQueries()
        {
            // Each order query only logs its reply data and message here; the rejection check is
            // attached separately through ReceiveMessageEx, whose request id links a reply back to
            // _pendingOrders.
            XAQ_CSPAT00600 = new RawQuery(ClassEbest.client);
            XAQ_CSPAT00600.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\CSPAT00600.res";
            XAQ_CSPAT00600.ReceiveData += delegate (string tr) {
                                                      string ordNo = XAQ_CSPAT00600.GetFieldData("CSPAT00600OutBlock2", "OrdNo", 0);
                                                      string isuNm = XAQ_CSPAT00600.GetFieldData("CSPAT00600OutBlock2", "IsuNm", 0).Trim();
                                                      MyLog.AddLogMM("[신규주문응답] 주문번호:" + ordNo + " 종목:" + isuNm);
                MyLog.WriteLinkDiag("RESP-DATA TR=CSPAT00600 OrdNo=" + ordNo + " 종목=" + isuNm + " (reqId 미노출 — 직전 SEND/RESP-MSG와 시각·종목으로 상관)");
            };
            XAQ_CSPAT00600.ReceiveMessage += delegate (string tr, string msg, bool isErr) {
                                                        MyLog.AddLogMM($"[신규주문메시지] TR={tr} 에러={isErr} Msg={msg}");
            };

            XAQ_CSPAT00700 = new RawQuery(ClassEbest.client);
            XAQ_CSPAT00700.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\CSPAT00700.res";
            XAQ_CSPAT00700.ReceiveData += delegate (string tr) {
                                                      string ordNo = XAQ_CSPAT00700.GetFieldData("CSPAT00700OutBlock2", "OrdNo", 0);
                                                      MyLog.AddLogMM("[정정주문응답] 주문번호:" + ordNo);
                MyLog.WriteLinkDiag("RESP-DATA TR=CSPAT00700(정정) OrdNo=" + ordNo + " (reqId 미노출)");
            };
            XAQ_CSPAT00700.ReceiveMessage += delegate (string tr, string msg, bool isErr) {
                                                        MyLog.AddLogMM($"[정정주문메시지] TR={tr} 에러={isErr} Msg={msg}");
            };

            XAQ_CSPAT00800 = new RawQuery(ClassEbest.client);
            XAQ_CSPAT00800.ResFileName = "C:\\LS_SEC\\xingAPI\\Res\\CSPAT00800.res";
            XAQ_CSPAT00800.ReceiveData += delegate (string tr) {
                                                      string ordNo = XAQ_CSPAT00800.GetFieldData("CSPAT00800OutBlock2", "OrdNo", 0);
                                                      MyLog.AddLogMM("[취소주문응답] 주문번호:" + ordNo);
                MyLog.WriteLinkDiag("RESP-DATA TR=CSPAT00800(취소) OrdNo=" + ordNo + " (reqId 미노출)");
            };
            XAQ_CSPAT00800.ReceiveMessage += delegate (string tr, string msg, bool isErr) {
                                                        MyLog.AddLogMM($"[취소주문메시지] TR={tr} 에러={isErr} Msg={msg}");
            };

            // 주문 응답 메시지 — 거부/장애면 송신 전 차감한 자금 환원
            XAQ_CSPAT00600.ReceiveMessageEx += OnOrderTrMessage;
            XAQ_CSPAT00700.ReceiveMessageEx += OnOrderTrMessage;
            XAQ_CSPAT00800.ReceiveMessageEx += OnOrderTrMessage;
            // 응답 타임아웃 — 결과 미상이므로 추적만 종료
            ClassEbest.client.OnTimeout += delegate (object s, int reqId) {
                // A timed-out request is removed without any refund, since whether the order was
                // accepted is unknown; TryRemove lets the timeout, the reply message and pruning
                // each take an id at most once.
                if (_pendingOrders.TryRemove(reqId, out var ord))
                {
                    MyLog.AddLogMM($"[주문응답추적] reqId={reqId} 타임아웃 — 결과 미상이라 환원 안함(차감 유지) 종목={ord.Key.종목코드} 구분={ord.Key.신규정정취소구분}");
                }
            };
        }

        /// <summary>신규/정정/취소 주문 송신</summary>
        public void SendOrder(ORDER ord)
        {
            // Account and password come from Boyoo at send time.
            string strAccNo = Boyoo.현재계좌번호;
            string strPwd = Boyoo.현재계좌비밀번호;
            // Codes are sent with an "A" prefix, e.g. "123456" becomes "A123456".
            string strIsuNo = "A" + ord.종목코드;

            MyLog.AddLogMM($"[OnSendOrder진입] 구분:{ord.신규정정취소구분} 종목:{ord.종목코드} isuNo:{strIsuNo} 매도수:{ord.매도수구분} 수량:{ord.주문수량} 가격:{ord.주문가격} 호가유형:{ord.호가유형코드} 원주문:{ord.원주문번호} 계좌:{strAccNo} 거래소:{ord.거래소}");

            // Set only after a request id of zero or more comes back, so the catch block refunds
            // only when the order never went out.
            bool orderSent = false;
            try
            {
                // Only new, modify and cancel are handled; any other 신규정정취소구분 value sends nothing
                // and refunds nothing.
                switch (ord.신규정정취소구분)
                {
                    case 신정취.신규주문:
                        string strMgntrnCode = "000";
                        string strLoanDt = "";
                        // 신용 주문 — 매수는 자기융자 신규(003), 매도는 상환(101 유통/103 자기) + 대출일
                        if (!string.IsNullOrEmpty(ord.신용구분코드) && ord.신용구분코드 != "000")
                        {
                            if (ord.매도수구분 == "2")
                            {
                                strMgntrnCode = "003"; // 자기융자 신규 매수
                            }
                            else
                            {
                                // Any class other than "01", such as "02", repays with "103"; a
                                // null 대출일 is sent as empty.
                                strMgntrnCode = (ord.신용구분코드 == "01") ? "101" : "103";
                                strLoanDt = ord.대출일 ?? "";   // 상환 대상 대출일 (yyyyMMdd)
                            }
                            MyLog.AddLogMM($"[신규주문신용] {ord.종목코드} MgntrnCode={strMgntrnCode} LoanDt={strLoanDt} (ord구분={ord.신용구분코드} 적용증거금율={ord.적용증거금율})");
                        }

                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "AcntNo", 0, strAccNo);         // POST:계좌번호
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "InptPwd", 0, strPwd);          // POST:비밀번호
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "IsuNo", 0, strIsuNo);         // POST:종목번호
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "OrdQty", 0, ord.주문수량);     // POST:주문수량
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "OrdPrc", 0, ord.주문가격);     // POST:주문가
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "BnsTpCode", 0, ord.매도수구분); // 매매구분(1:매도 2:매수)
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "OrdprcPtnCode", 0, ord.호가유형코드); // 호가타입
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "MgntrnCode", 0, strMgntrnCode);  // 신용코드
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "LoanDt", 0, strLoanDt);        // 대출일
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "OrdCndiTpCode", 0, "0");
                        XAQ_CSPAT00600.SetFieldData("CSPAT00600InBlock1", "MbrNo", 0, "");

                        // The returned id is the tracking key; a negative id is a failed send.
                        int reqIDSend = XAQ_CSPAT00600.Request(false);
                        MyLog.AddLogMM($"[신규주문전송] {ord.종목코드} 매도수:{ord.매도수구분} 수량:{ord.주문수량} 가격:{ord.주문가격} 호가:{ord.호가유형코드} res={reqIDSend}");

                        // On a failed send the pre-deduction is given back at once; on success the
                        // order is tracked until a reply message, a timeout or the two-minute
                        // prune.
                        if (reqIDSend < 0)
                        {
                            MyLog.AddLogMM("[신규주문에러] " + ClassEbest.client.GetErrorMessage(reqIDSend));
                            RevertOrderPreDeduction(ord, $"송신실패 res={reqIDSend}");
                        }
                        else
                        {
                            orderSent = true;
                            TrackPendingOrder(reqIDSend, ord);
                        }
                        break;

                    case 신정취.정정주문:
                        // A modify carries the original order number plus the new quantity, price
                        // type and price; no side or credit fields are sent.
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "OrgOrdNo", 0, ord.원주문번호); // 원주문번호
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "AcntNo", 0, strAccNo);         // 계좌번호
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "InptPwd", 0, strPwd);          // 비밀번호
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "IsuNo", 0, strIsuNo);          // 종목번호
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "OrdQty", 0, ord.주문수량);     // 정정수량
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "OrdprcPtnCode", 0, ord.호가유형코드); // 호가타입
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "OrdCndiTpCode", 0, "0");
                        XAQ_CSPAT00700.SetFieldData("CSPAT00700InBlock1", "OrdPrc", 0, ord.주문가격);     // 정정주문가

                        int reqId700 = XAQ_CSPAT00700.Request(false);
                        MyLog.AddLogMM($"[정정주문전송] {ord.종목코드} 원주문:{ord.원주문번호} 수량:{ord.주문수량} 가격:{ord.주문가격} res={reqId700}");

                        if (reqId700 < 0)
                        {
                            MyLog.AddLogMM("[정정주문에러] " + ClassEbest.client.GetErrorMessage(reqId700));
                            RevertOrderPreDeduction(ord, $"송신실패 res={reqId700}");
                        }
                        else
                        {
                            orderSent = true;
                            TrackPendingOrder(reqId700, ord);
                        }
                        break;

                    case 신정취.취소주문:
                        // A cancel sends only the original order number, account, code and
                        // quantity.
                        XAQ_CSPAT00800.SetFieldData("CSPAT00800InBlock1", "OrgOrdNo", 0, ord.원주문번호); // 원주문번호
                        XAQ_CSPAT00800.SetFieldData("CSPAT00800InBlock1", "AcntNo", 0, strAccNo);         // 계좌번호
                        XAQ_CSPAT00800.SetFieldData("CSPAT00800InBlock1", "InptPwd", 0, strPwd);          // 비밀번호
                        XAQ_CSPAT00800.SetFieldData("CSPAT00800InBlock1", "IsuNo", 0, strIsuNo);          // 종목번호
                        XAQ_CSPAT00800.SetFieldData("CSPAT00800InBlock1", "OrdQty", 0, ord.주문수량);     // 정량취소시0

                        int reqId800 = XAQ_CSPAT00800.Request(false);
                        MyLog.AddLogMM($"[취소주문전송] {ord.종목코드} 원주문:{ord.원주문번호} 수량:{ord.주문수량} res={reqId800}");

                        if (reqId800 < 0)
                        {
                            MyLog.AddLogMM("[취소주문에러] " + ClassEbest.client.GetErrorMessage(reqId800));
                            RevertOrderPreDeduction(ord, $"송신실패 res={reqId800}");
                        }
                        else
                        {
                            orderSent = true;
                            TrackPendingOrder(reqId800, ord);
                        }
                        break;
                }
            }
            catch (Exception exSend)
            {
                // The null-conditional access keeps this log line from failing when ord is null.
                MyLog.AddLogMM($"[주문송신예외] {ord?.종목코드} 구분:{ord?.신규정정취소구분} sent:{orderSent} ex:{exSend.Message}");
                // Errors after a successful send keep the deduction, because the order may be
                // live.
                if (!orderSent)
                {
                    // 송신 전 예외 — 사전 차감 환원 (중복 환원은 Try환원클레임이 차단)
                    try { RevertOrderPreDeduction(ord, "송신예외 " + exSend.Message); } catch { }
                }
            }
        }

        /// <summary>
        /// Prunes stale entries first, then records the order with the current time; an existing
        /// entry under the same id is replaced.
        /// </summary>
        private void TrackPendingOrder(int reqId, ORDER ord)
        {
            PrunePendingOrders();
            _pendingOrders[reqId] = new KeyValuePair<ORDER, DateTime>(ord, DateTime.Now);
            // 응답 상관 진단 — 제출 1건 ↔ reqId 결과 1건
            MyLog.WriteLinkDiag($"SEND     reqId={reqId} type={ord.신규정정취소구분} 종목={ord.종목코드} 매도수={ord.매도수구분} 수량={ord.주문수량} 가격={ord.주문가격} 원주문={ord.원주문번호} 차감현금={ord.사전차감현금} 차감운용={ord.사전차감운용자금}");
        }

        private void PrunePendingOrders()
        {
            // 2분 이상 응답 메시지가 없는 주문은 결과 미상으로 추적 종료
            if (_pendingOrders.IsEmpty) return;
            // Entries older than 120 seconds are dropped without a refund, the same outcome as a
            // timeout.
            DateTime cutoff = DateTime.Now.AddSeconds(-120);

            // Removing while iterating a ConcurrentDictionary is allowed; TryRemove returning
            // false means another path took the entry, so it is neither logged nor handled twice.
            foreach (var kv in _pendingOrders)
            {
                if (kv.Value.Value < cutoff)
                {
                    KeyValuePair<ORDER, DateTime> old;
                    if (_pendingOrders.TryRemove(kv.Key, out old))
                        MyLog.AddLogMM($"[주문응답추적] reqId={kv.Key} 응답 메시지 미수신 — 결과 미상(통상 데이터 선처리=성공), 추적 종료 종목={old.Key.종목코드} 구분={old.Key.신규정정취소구분}");
                }
            }
        }

        /// <summary>주문 응답 메시지 — 거부/장애면 송신 전 차감한 자금 환원</summary>
        private void OnOrderTrMessage(int reqId, string msgCode, string msg, bool isSystemError)
        {
            KeyValuePair<ORDER, DateTime> pending;
            // Messages for ids not tracked here, or already handled, are ignored.
            if (!_pendingOrders.TryRemove(reqId, out pending)) return;

            int n;
            // Rejected when the system-error flag is set or the trimmed code parses to 1000 or
            // more: "1234" is rejected, "0040" (40) is not, and a non-numeric code is not.
            bool rejected = isSystemError
                || (int.TryParse((msgCode ?? "").Trim(), out n) && n >= 1000);
            MyLog.WriteLinkDiag($"RESP-MSG  reqId={reqId} 종목={pending.Key.종목코드} type={pending.Key.신규정정취소구분} 매도수={pending.Key.매도수구분} 차감현금={pending.Key.사전차감현금} msgCode={msgCode} 거부={rejected}");
            if (rejected)
            {
                // A rejection refunds first, then shows the buy notice; a non-rejecting message
                // only ends tracking.
                RevertOrderPreDeduction(pending.Key, "원장거부 code=" + msgCode + " " + msg);
                NotifyBuyReject(pending.Key, msgCode, msg);
            }
        }

        /// <summary>매수 주문 거부 시 화면 알림.</summary>
        private static void NotifyBuyReject(ORDER ord, string msgCode, string msg)
        {
            // Only new buy orders, side "2", get a notice; sells, modifies and cancels are
            // refunded without one.
            if (ord == null || ord.신규정정취소구분 != 신정취.신규주문 || ord.매도수구분 != "2") return;
            string nm;
            JM jm;
            // An unknown code shows an empty name.
            nm = (GlobalValue.jmDic.TryGetValue(ord.종목코드 ?? "", out jm) && jm != null) ? jm.종목명 : "";
            UiNotify.ShowAsync("매수 주문이 거부되었습니다.\n\n종목: " + nm + "(" + ord.종목코드 + ")  " + ord.주문수량 + "주 × " + ord.주문가격 + "\n사유: " + (msg ?? "").Trim() + "  [code " + msgCode + "]", "LS 매수주문 거부");
        }

        /// <summary>
        /// Gives back what was deducted before sending. Try환원클레임 lets only the first caller
        /// through, so a send failure, a send exception and a rejection message cannot refund the
        /// same order twice.
        /// </summary>
        internal static void RevertOrderPreDeduction(ORDER ord, string reason)
        {
            if (ord == null) return;
            if (!ord.Try환원클레임())
            {
                MyLog.AddLogMM("[LS.자금환원] 중복 환원 차단(" + reason + ") — 이미 환원된 주문 " + ord.종목코드);
                return;
            }
            try
            {
                switch (ord.신규정정취소구분)
                {
                    case 신정취.신규주문:
                        // New buy: the cash and 운용자금 deducted at send come back; zero amounts are
                        // skipped.
                        if (ord.매도수구분 == "2")
                        {
                            long lCa = ord.사전차감현금;
                            long lUn = ord.사전차감운용자금;
                            if (lCa > 0) Boyoo.SetCash(1, lCa);
                            if (lUn > 0) Boyoo.운용자금원복(lUn);
                            MyLog.AddLogMM($"[LS.자금환원.매수] {reason} 현금+{lCa:#,0} 운용+{lUn:#,0} 종목={ord.종목코드} 수량={ord.주문수량int}");
                        }
                        else
                        {
                            JM jmOb;
                            if (GlobalValue.jmDic.TryGetValue(ord.종목코드 ?? "", out jmOb) && jmOb != null)
                            {
                                long lQty = ord.주문수량int;
                                // A credit sell looks up its slice by class and loan date; an
                                // unknown code or a missing slice changes nothing.
                                HAVE hOb = (!string.IsNullOrEmpty(ord.신용구분코드) && ord.신용구분코드 != "000")
                                    ? 신용슬라이스찾기(jmOb, ord.신용구분코드, ord.대출일)
                                    : jmOb.have; // 현금 슬라이스(빈 슬라이스 신규생성 금지 — KeyMiss 가드)
                                if (hOb != null)
                                {
                                    hOb.매도가능수량조정(lQty);
                                    MyLog.AddLogMM($"[LS.수량환원.매도] {reason} 매도가능+{lQty} 종목={ord.종목코드}{(hOb.is신용 ? " [신용 " + hOb.신용구분코드 + "_" + hOb.대출일자 + "]" : "")}");
                                }
                            }
                        }
                        break;
                    case 신정취.정정주문:
                    case 신정취.취소주문:
                        // Modify and cancel: the original pending order's modifiable quantity is
                        // raised again by the order quantity.
                        NONE nrv = Boyoo.미체결찾기(Boyoo.현재계좌번호, ord.원주문번호);
                        if (nrv != null)
                        {
                            nrv.수정가능수량조정(1, ord.주문수량int);
                            MyLog.AddLogMM($"[LS.예약복구.{ord.신규정정취소구분}] {reason} 수정가능+{ord.주문수량int} 원주문={ord.원주문번호}");
                        }
                        else
                        {
                            MyLog.AddLogMM($"[LS.예약복구] {reason} 원주문 미체결 없음 — 복구 스킵 원주문={ord.원주문번호}");
                        }
                        break;
                }

                // Runs after either branch, including when the original pending order was missing.
                TradingOperation.주문거부트리거복원(ord, reason);
            }
            catch (Exception ex)
            {
                // The claim is already taken, so a refund that throws is logged and not retried.
                MyLog.AddLogMM("[LS.환원예외] " + reason + " " + ex.Message);
            }
        }

        /// <summary>주문 원장 체결/접수/정정/취소/거부 — 실거래 외부주문이 OrderManager에서 동일 조정 경로를 타게 한다.</summary>
        public event Action<OrderReport> OrderReported;

        private void StartChegyulWorker()
        {
            // Starts at most one worker; IsBackground lets the process exit while it waits.
            if (_chegyulWorker != null) return;
            _chegyulWorker = new Thread(delegate ()
            {
                // GetConsumingEnumerable blocks until an item arrives; each item's exception is
                // swallowed so one bad packet cannot stop the worker.
                foreach (ChegyulItem item in _chegyulQueue.GetConsumingEnumerable())
                {
                    try { CHEGYUL(item.Exchange, item.Layout, item.Raw); } catch { }
                }
            })
            { IsBackground = true, Name = "ChegyulWorker" };
            _chegyulWorker.Start();
        }

        private void EnqueueChegyul(string exchange, ResLayout layout, byte[] raw)
        {
            // TryAdd without a timeout on the 50,000-item bounded collection returns false at once
            // when full, so ticks are dropped rather than blocking the receiving thread.
            _chegyulQueue.TryAdd(new ChegyulItem { Exchange = exchange, Layout = layout, Raw = raw });
        }

        /// <summary>
        /// One queued trade tick: exchange label, layout for its TR and the raw packet.
        /// </summary>
        private struct ChegyulItem
        {
            public string Exchange;
            public ResLayout Layout;
            public byte[] Raw;
        }

        /// <summary>실시간 수신 경로 초기화 — 수신 이벤트 연결, 체결 워커 시작, 레이아웃 로드</summary>
        internal void InitRealtime(XingApiClient client)
        {
            // Attaches the dispatcher, starts the trade worker and loads one layout per real-time
            // TR; the handlers read these layout fields for every packet.
            client.OnReceiveRealData += DispatchRealData;
            StartChegyulWorker();

            _layoutK3 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\K3_.res");
            _layoutS3 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\S3_.res");
            _layoutNS3 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\NS3.res");
            _layoutUS3 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\US3.res");
            _layoutSC0 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\SC0.res");
            _layoutSC1 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\SC1.res");
            _layoutSC2 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\SC2.res");
            _layoutSC3 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\SC3.res");
            _layoutSC4 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\SC4.res");
            _layoutH1 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\H1_.res");
            _layoutHA = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\HA_.res");
            _layoutNH1 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\NH1.res");
            _layoutUH1 = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\UH1.res");
            _layoutVI = ResParser.Load("C:\\LS_SEC\\xingAPI\\Res\\VI_.res");
        }

        /// <summary>실시간 TR코드 디스패처 — 체결(S3_/K3_/NS3→CHEGYUL)·통합호가(UH1→HOGA)·VI(VI_→VI)·주문통보(SC0~SC4) 분기</summary>
        internal void DispatchRealData(object sender, ReceiveRealDataEventArgs e)
        {
            // A missing TR code becomes "" and falls to the default branch.
            string trCode = (e.Packet.szTrCode ?? "").Trim();
            byte[] rawData = e.RawData;

            switch (trCode)
            {
                // Trade TRs are queued for the worker, S3_ and K3_ labelled "KRX" and NS3 "NXT";
                // every other TR is handled directly on the receiving thread.
                case "S3_": EnqueueChegyul("KRX", _layoutS3, rawData); break;
                case "K3_": EnqueueChegyul("KRX", _layoutK3, rawData); break;
                case "NS3": EnqueueChegyul("NXT", _layoutNS3, rawData); break;
                case "UH1": HOGA("U", _layoutUH1, rawData); break;
                case "VI_": VI(_layoutVI, rawData); break;
                case "SC0": Handle_SC0(rawData); break;
                case "SC1": Handle_SC1(rawData); break;
                case "SC2": Handle_SC2(rawData); break;
                case "SC3": Handle_SC3(rawData); break;
                case "SC4": Handle_SC4(rawData); break;
                // IJ_ goes to ClassEbest with its trimmed key.
                case "IJ_": ClassEbest.Handle_IJ(rawData, (e.Packet.szKey ?? "").Trim()); break;
                default:
                    // 조건검색 실시간은 RawQuery 정적 핸들러로 전달
                    XingApiLib.RawQuery.DispatchRealSearch(trCode, rawData);
                    break;
            }
        }

        /// <summary>체결 계열(S3_/K3_) 실시간 구독</summary>
        private void SetRealChegyul(JM jm)
        {
            // Market "1" subscribes S3_, anything else K3_, each keyed by the plain code.
            if (jm.시장구분 == "1") ClassEbest.client.AdviseReal("S3_", jm.종목코드);
            else ClassEbest.client.AdviseReal("K3_", jm.종목코드);
        }

        private void SetRealChegyul_Nxt(JM jm)
        {
            // NXT keys are "N" plus the code padded to ten characters, e.g. "123456" becomes
            // "N123456" followed by three spaces.
            ClassEbest.client.AdviseReal("NS3", ("N" + jm.종목코드).PadRight(10));
        }

        private void SetRealChegyul_U(JM jm)
        {
            // Same key shape with "U".
            ClassEbest.client.AdviseReal("US3", ("U" + jm.종목코드).PadRight(10));
        }

        /// <summary>호가 계열(H1_/HA_) 실시간 구독</summary>
        private void SetRealHoga(JM jm)
        {
            if (jm.시장구분 == "1") ClassEbest.client.AdviseReal("H1_", jm.종목코드);
            else ClassEbest.client.AdviseReal("HA_", jm.종목코드);
        }

        private void SetRealHoga_Nxt(JM jm)
        {
            ClassEbest.client.AdviseReal("NH1", ("N" + jm.종목코드).PadRight(10));
        }

        private void SetRealHoga_U(JM jm)
        {
            ClassEbest.client.AdviseReal("UH1", ("U" + jm.종목코드).PadRight(10));
        }

        /// <summary>VI 발동해제 실시간 구독</summary>
        private void SetRealVI()
        {
            ClassEbest.client.AdviseReal("VI_", "");
        }

        /// <summary>NXT 체결(NS3) 실시간 구독</summary>
        internal void SubscribeRealNxt(JM jm) { SetRealChegyul_Nxt(jm); }
        internal void SubscribeRealVI() { SetRealVI(); }

        /// <summary>주문 통보(SC0~SC4) 실시간 등록 — 계좌당 1회.</summary>
        internal void SubscribeOrderReal()
        {
            // The five order notices are registered with an empty key, not per code.
            ClassEbest.client.AdviseReal("SC0", "");
            ClassEbest.client.AdviseReal("SC1", "");
            ClassEbest.client.AdviseReal("SC2", "");
            ClassEbest.client.AdviseReal("SC3", "");
            ClassEbest.client.AdviseReal("SC4", "");
        }

        /// <summary>체결(S3_/K3_/NS3) 수신 — 거래소별 현재가 갱신, KRX 체결은 ChegyulReceived 브로드캐스트</summary>
        private void CHEGYUL(string _거래소, ResLayout layout, byte[] rawData)
        {
            // A null result from stripping drops the packet.
            byte[] data = ClassEbest.StripRealAttrSeparators(layout, rawData);
            if (data == null) return;

            string shcode = ClassEbest.RealGetField(layout, data, "shcode");
            JM jm;
            // Ticks for codes missing from jmDic are ignored.
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            double price = ClassEbest.RealGetDouble(layout, data, "price");
            double drate = ClassEbest.RealGetDouble(layout, data, "drate");
            double open = ClassEbest.RealGetDouble(layout, data, "open");
            double high = ClassEbest.RealGetDouble(layout, data, "high");
            double low = ClassEbest.RealGetDouble(layout, data, "low");
            double volume = ClassEbest.RealGetDouble(layout, data, "Volume");
            double value = ClassEbest.RealGetDouble(layout, data, "Value");
            string cgubun = ClassEbest.RealGetField(layout, data, "cgubun").Trim();
            string status = ClassEbest.RealGetField(layout, data, "status");
            string exchname = ClassEbest.RealGetField(layout, data, "exchname").Trim();
            // "U" would take the exchange from the packet's exchname; "KRX" and "NXT" are used as
            // given.
            string exchange = _거래소 == "U" ? exchname : _거래소;

            // 상한가 초과 / 하한가 미만 체결값 → 원본 필드·raw 진단기록
            if (jm.상한가 > 0 && jm.하한가 > 0 && (price > jm.상한가 || price < jm.하한가))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append($"[체결 이상치] {shcode} layout={layout?.TrCode} price={price} 상한={jm.상한가} 하한={jm.하한가}");
                sb.Append($" rawLen={rawData?.Length} cleanLen={data.Length}");
                sb.Append(" | raw: chetime='" + ClassEbest.RealGetField(layout, data, "chetime") + "'");
                sb.Append(" sign='" + ClassEbest.RealGetField(layout, data, "sign") + "'");
                sb.Append(" change='" + ClassEbest.RealGetField(layout, data, "change") + "'");
                sb.Append(" drate='" + ClassEbest.RealGetField(layout, data, "drate") + "'");
                sb.Append(" price='" + ClassEbest.RealGetField(layout, data, "price") + "'");
                sb.Append(" high='" + ClassEbest.RealGetField(layout, data, "high") + "'");
                sb.Append(" low='" + ClassEbest.RealGetField(layout, data, "low") + "'");
                sb.Append(" volume='" + ClassEbest.RealGetField(layout, data, "volume") + "'");
                sb.Append(" value='" + ClassEbest.RealGetField(layout, data, "value") + "'");
                // The whole raw packet is logged as hex with no separators.
                sb.Append(" | rawHex=" + BitConverter.ToString(rawData ?? new byte[0]).Replace("-", ""));
                MyLog.WriteNetLog(sb.ToString());
            }

            // A zero or negative price stops here, before any price or event is updated.
            if (price <= 0) return;

            string sign = ClassEbest.RealGetField(layout, data, "sign");
            // drate arrives as a percent and becomes a ratio, 2.5 to 0.025; sign "4" or "5" forces
            // it negative, so 2.5 with sign "5" becomes -0.025.
            drate /= 100.0;
            if (sign == "4" || sign == "5") drate = -Math.Abs(drate);   // 하한/하락

            // Price is stored per exchange; 현재가U is set only when the tick's exchange equals the
            // one ClassEbest reports as current.
            if (exchange == "KRX") jm.현재가Krx = price;
            else if (exchange == "NXT") jm.현재가Nxt = price;
            if (ClassEbest.현재거래소확인() == exchange && !string.IsNullOrEmpty(exchange)) jm.현재가U = price;

            if (exchange == "KRX")
            {
                // VI estimates are refreshed only from ticks with empty cgubun and status "00".
                if (string.IsNullOrEmpty(cgubun) && status == "00")
                    VI예상가갱신(jm, price);
                jm.SetCheValue(price, drate, high, low, volume, value, open);
                // Only KRX ticks update the stock's values and raise ChegyulReceived; NXT ticks
                // change only 현재가Nxt and possibly 현재가U.
                ChegyulReceived?.Invoke(new RealChegyul
                {
                    종목코드 = shcode,
                    현재가 = price,
                    등락률 = drate,
                    고가 = high,
                    저가 = low,
                    누적거래량 = (long)volume,
                    누적거래대금 = (long)value,
                    체결구분 = cgubun,
                    장정보 = status,
                    거래소 = exchange
                });
            }
        }

        /// <summary>체결가 기준 정적 VI 예상 발동가(±10%)와 등락률 갱신 — 유진(YujinBroker) 체결 수신과 공용</summary>
        internal static void VI예상가갱신(JM jm, double price)
        {
            // Up trigger: price × 1.1 truncated to two decimals, passed to PriseViUp, and the rate
            // is measured against 기준가. Price 10,000 gives 11,000; if PriseViUp returns 11,000 and
            // 기준가 is 10,000, the rate is 10.0. The down side uses × 0.9 and PriseViDwn the same
            // way.
            jm.vi예상상방발동가 = HOGASYS.PriseViUp(Math.Truncate(price * 1.1 * 100.0) / 100.0);
            jm.vi예상상방발동등락률 = jm.vi예상상방발동가 / jm.기준가 * 100.0 - 100.0;
            jm.vi예상하방발동가 = HOGASYS.PriseViDwn(Math.Truncate(price * 0.9 * 100.0) / 100.0);
            jm.vi예상하방발동등락률 = jm.vi예상하방발동가 / jm.기준가 * 100.0 - 100.0;
        }

        /// <summary>통합호가(UH1) 수신 — KRX/NXT/통합 호가를 한 번에 채우고 HogaReceived 브로드캐스트</summary>
        private void HOGA(string 거래소, ResLayout layout, byte[] rawData)
        {
            byte[] data = ClassEbest.StripRealAttrSeparators(layout, rawData);
            if (data == null) return;

            string shcode = ClassEbest.RealGetField(layout, data, "shcode");
            // Falls back to ex_shcode when shcode is empty.
            if (string.IsNullOrEmpty(shcode))
                shcode = ClassEbest.RealGetField(layout, data, "ex_shcode");
            // A leading "N" or "U" is stripped when the code is longer than six characters, e.g.
            // "N123456 " becomes "123456"; shorter codes are only trimmed.
            if ((shcode.StartsWith("N") || shcode.StartsWith("U")) && shcode.Length > 6)
                shcode = shcode.Substring(1).Trim();
            else
                shcode = shcode.Trim();

            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            DateTime? 호가시각 = null;
            string hotime = ClassEbest.RealGetField(layout, data, "hotime");
            // The first six characters of hotime are read as HHmmss and placed on today's date; a
            // part that fails to parse becomes 0. With fewer than six characters the time stays
            // null and the books keep their previous time.
            if (hotime.Length >= 6)
            {
                DateTime now = DateTime.Now;
                int hh, mm, ss;
                int.TryParse(hotime.Substring(0, 2), out hh);
                int.TryParse(hotime.Substring(2, 2), out mm);
                int.TryParse(hotime.Substring(4, 2), out ss);
                호가시각 = new DateTime(now.Year, now.Month, now.Day, hh, mm, ss);
            }

            string 배분 = ClassEbest.RealGetField(layout, data, "alloc_gubun");
            string krx동시호가 = ClassEbest.RealGetField(layout, data, "krx_donsigubun");
            string nxt동시호가 = ClassEbest.RealGetField(layout, data, "nxt_donsigubun");

            // One packet fills three books: price levels are shared, while remaining quantities
            // use the krx_, nxt_ or unt_ prefix.
            FillHogaFromUH1(jm.hogaKrx, layout, data, "krx_", krx동시호가, 배분, 호가시각);
            FillHogaFromUH1(jm.hogaNxt, layout, data, "nxt_", nxt동시호가, 배분, 호가시각);
            FillHogaFromUH1(jm.hogaU, layout, data, "unt_", krx동시호가, 배분, 호가시각);

            // The event carries only the combined book; the KRX and NXT books are updated in place
            // on jm.
            HogaReceived?.Invoke(new RealHoga { 종목코드 = shcode, 거래소 = "통합", 호가 = jm.hogaU });
        }

        /// <summary>UH1 필드(prefix 별 잔량)로 호가 10단계·총잔량·금액 채움</summary>
        private void FillHogaFromUH1(HOGA hoga, ResLayout layout, byte[] data, string prefix, string 동시호가, string 배분, DateTime? 호가시각)
        {
            // A null time leaves the book's previous time in place.
            if (호가시각.HasValue) hoga.호가시각 = 호가시각.Value;

            long 매도금액 = 0;
            long 매수금액 = 0;
            // Ten levels per side; money amounts are price × remaining summed over them, e.g. an
            // offer at 10,000 with 300 remaining adds 3,000,000.
            for (int i = 0; i < 10; i++)
            {
                string no = (i + 1).ToString();
                hoga.매도호가[i] = ClassEbest.RealGetLong(layout, data, "offerho" + no);
                hoga.매수호가[i] = ClassEbest.RealGetLong(layout, data, "bidho" + no);
                hoga.매도잔량[i] = ClassEbest.RealGetLong(layout, data, prefix + "offerrem" + no);
                hoga.매수잔량[i] = ClassEbest.RealGetLong(layout, data, prefix + "bidrem" + no);
                매도금액 += hoga.매도호가[i] * hoga.매도잔량[i];
                매수금액 += hoga.매수호가[i] * hoga.매수잔량[i];
            }
            // Quantity totals come from the feed, while money totals are summed here from the ten
            // levels only.
            hoga.총매도잔량 = ClassEbest.RealGetLong(layout, data, prefix + "totofferrem");
            hoga.총매수잔량 = ClassEbest.RealGetLong(layout, data, prefix + "totbidrem");
            hoga.총매도금액원단위 = 매도금액;
            hoga.총매수금액원단위 = 매수금액;
            hoga.동시호가구분 = 동시호가;
            hoga.배분적용구분 = 배분;
        }

        /// <summary>VI 발동/해제 수신</summary>
        private void VI(ResLayout layout, byte[] rawData)
        {
            byte[] data = ClassEbest.StripRealAttrSeparators(layout, rawData);
            string shcode = ClassEbest.RealGetField(layout, data, "shcode").Trim();
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            string viGubun = ClassEbest.RealGetField(layout, data, "vi_gubun").Trim();
            long 정적기준가격 = ClassEbest.RealGetLong(layout, data, "svi_recprice");
            long 발동가격 = ClassEbest.RealGetLong(layout, data, "vi_trgprice");

            // Any vi_gubun other than "0" counts as triggered: the up estimate is set to -1, the
            // reference and trigger prices are stored, and release is expected two minutes after
            // the local trigger time. "0" only clears the expected release time.
            if (viGubun != "0")
            {
                jm.vi예상상방발동가 = -1;
                jm.vi예상상방발동등락률 = -1;
                jm.vi정적기준가격 = 정적기준가격;
                jm.vi발동가격 = 발동가격;
                jm.vi발동시각pc = DateTime.Now;
                jm.vi해제예정시각pc = jm.vi발동시각pc.AddMinutes(2);
            }
            else
            {
                jm.vi해제예정시각pc = DateTime.MinValue;
            }
            // The code is stored as received in both cases.
            jm.vi구분 = viGubun;
        }

        /// <summary>SC0 주문접수 — 미체결 생성, 매도가능수량/현금 사전 차감</summary>
        private void Handle_SC0(byte[] raw)
        {
            string accno = ClassEbest.RealGetField(_layoutSC0, raw, "accno");
            // Notices for other accounts are ignored.
            if (accno != Boyoo.현재계좌번호) return;

            // Removes every "A" from the code, e.g. "A123456" becomes "123456".
            string shcode = ClassEbest.RealGetField(_layoutSC0, raw, "shtcode").Replace("A", "").Trim();
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            string trcode = ClassEbest.RealGetField(_layoutSC0, raw, "trcode");
            string ordno = ClassEbest.RealGetField(_layoutSC0, raw, "ordno");
            string bnstp = ClassEbest.RealGetField(_layoutSC0, raw, "bnstp");
            // bnstp must be numeric; int.Parse throws on anything else, and the exception leaves
            // this handler before any state changes.
            MDMSGB 매도수구분 = (MDMSGB)int.Parse(bnstp);
            long ordqty = ClassEbest.RealGetLong(_layoutSC0, raw, "ordqty");
            long ordprice = ClassEbest.RealGetLong(_layoutSC0, raw, "ordprice");
            string orgordno = ClassEbest.RealGetField(_layoutSC0, raw, "orgordno");
            string tongsingb = ClassEbest.RealGetField(_layoutSC0, raw, "tongsingb");
            string hogagb = ClassEbest.RealGetField(_layoutSC0, raw, "etfhogagb").Trim();
            string singb = ClassEbest.RealGetField(_layoutSC0, raw, "singb").Trim();
            string loandt = NormalizeLoanDt(ClassEbest.RealGetField(_layoutSC0, raw, "loandt"));
            // A singb that maps to a slice class marks the notice as credit.
            bool is신용 = MgntrnTo슬라이스구분(singb).Length > 0;

            MyLog.WriteLinkDiag($"SC0-ACCEPT 주문번호={ordno} 원주문={orgordno} 종목={shcode} 매도수={bnstp} 수량={ordqty} 유형={trcode} 통신매체={tongsingb} 신용={is신용}");

            NONE none = null;
            // SONAT000 and SONAT003 are handled as new orders: the pending order is found or
            // created with the full quantity unfilled, then marked credit when needed.
            if (trcode == "SONAT000" || trcode == "SONAT003")
            {
                none = Boyoo.미체결찾기(accno, ordno);
                if (none == null)
                    none = Boyoo.미체결생성(accno, jm, ordno, orgordno, 매도수구분, ordqty, 0, ordqty, ordprice, hogagb, 거래소.KRX);
                if (is신용)
                {
                    MarkNoneCredit(none, jm, 매도수구분, singb, loandt);
                    MyLog.AddLogMM($"[SC0] 신용주문 접수 ordno={ordno} singb={singb}({(매도수구분 == MDMSGB.매수 ? "융자매수" : "상환매도")}) 구분={none?.신용구분코드} 대출일={none?.대출일자} 증거금율={none?.적용증거금율}");
                }
            }

            // Deductions for tongsingb "41" are skipped; for any other value, new orders deduct
            // sellable quantity or cash here, and SONAT001 or SONAT002 lower the original order's
            // modifiable quantity.
            if (tongsingb != "41")
            {
                if (trcode == "SONAT000" || trcode == "SONAT003")
                {
                    외부신규접수차감(jm, none, 매도수구분, ordqty, ordprice, is신용, MgntrnTo슬라이스구분(singb), loandt);
                }
                else if (trcode == "SONAT001" || trcode == "SONAT002")
                {
                    NONE orgNone = Boyoo.미체결찾기(accno, orgordno);
                    // Mode -1 lowers the modifiable quantity by the notice's quantity.
                    if (orgNone != null) orgNone.수정가능수량조정(-1, ordqty);
                }
            }

            // The acceptance report is raised for every notice that passed the account and code
            // checks, whatever its trcode.
            OrderReported?.Invoke(new OrderReport
            {
                종류 = OrderReportType.접수,
                주문번호 = ordno,
                원주문번호 = orgordno,
                종목코드 = shcode,
                매도수구분 = 매도수구분,
                주문수량 = ordqty,
                주문가격 = ordprice,
                호가유형코드 = hogagb,
                거래소 = "KRX"
            });
        }

        /// <summary>SC1 체결 — 미체결 차감, 보유(현금/신용 슬라이스) 반영, 매도 대금 가산</summary>
        private void Handle_SC1(byte[] raw)
        {
            long execno = ClassEbest.RealGetLong(_layoutSC1, raw, "execno");
            long ordqty = ClassEbest.RealGetLong(_layoutSC1, raw, "ordqty");
            long execqty = ClassEbest.RealGetLong(_layoutSC1, raw, "execqty");
            long ordprc = ClassEbest.RealGetLong(_layoutSC1, raw, "ordprc");
            long execprc = ClassEbest.RealGetLong(_layoutSC1, raw, "execprc");
            MDMSGB 매도수구분 = (MDMSGB)int.Parse(ClassEbest.RealGetField(_layoutSC1, raw, "bnstp").Trim());
            string ordno = ClassEbest.RealGetField(_layoutSC1, raw, "ordno").Trim();
            string orgordno = ClassEbest.RealGetField(_layoutSC1, raw, "orgordno").Trim();
            string ordprcptncode = ClassEbest.RealGetField(_layoutSC1, raw, "ordprcptncode");
            string shcode = ClassEbest.RealGetField(_layoutSC1, raw, "shtnIsuno").Replace("A", "").Trim();
            string accno = ClassEbest.RealGetField(_layoutSC1, raw, "accno");

            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;
            // The account check follows the code lookup; both must pass before anything changes.
            if (accno != Boyoo.현재계좌번호) return;

            // With an execution number, the key account:order:execution is recorded once, so a
            // repeated fill such as a second "SC1:acct:100:7" returns here.
            if (execno > 0)
            {
                string key = $"SC1:{accno}:{ordno}:{execno}";
                if (!_scProcessed.TryAdd(key, true))
                {
                    MyLog.AddLogMM($"[SC1] 중복 체결통보 스킵 {key} qty={execqty} prc={execprc}");
                    return;
                }
            }
            else
            {
                MyLog.AddLogMM($"[SC1] ⚠ 체결번호(execno) 누락 — 체결 멱등 미적용(이중발화 시 현금/보유 이중가산 가능) ordno={ordno} qty={execqty} prc={execprc}");
            }

            string mgntrncode = ClassEbest.RealGetField(_layoutSC1, raw, "mgntrncode").Trim();
            string loandt = NormalizeLoanDt(ClassEbest.RealGetField(_layoutSC1, raw, "Loandt"));

            // A fill for an order not yet known, such as one arriving before its SC0, first
            // creates the pending order with the full quantity unfilled.
            NONE none = Boyoo.미체결찾기(accno, ordno);
            if (none == null)
                none = Boyoo.미체결생성(accno, jm, ordno, orgordno, 매도수구분, ordqty, 0, ordqty, ordprc, ordprcptncode, 거래소.KRX);

            // Credit when the pending order is already marked or the notice's mgntrncode maps to a
            // class; the order is marked from the notice only if it was not marked yet.
            bool is신용 = none.is신용 || MgntrnTo슬라이스구분(mgntrncode).Length > 0;
            if (is신용 && !none.is신용)
                MarkNoneCredit(none, jm, 매도수구분, mgntrncode, loandt);

            // Buy slice class: the notice's, else the pending order's, else "02". Repay class: the
            // notice's, else the pending order's, which may be empty and then falls back to the
            // earliest slice.
            string 구분 = MgntrnTo슬라이스구분(mgntrncode);
            if (구분.Length == 0)
                구분 = string.IsNullOrEmpty(none.신용구분코드) ? "02" : none.신용구분코드;
            string 상환구분 = MgntrnTo슬라이스구분(mgntrncode);
            if (상환구분.Length == 0) 상환구분 = none.신용구분코드;

            체결반영(accno, jm, none, ordno, shcode, 매도수구분, is신용, 구분, 상환구분, loandt, execqty, execprc);

            // The report is raised even when the notice carried no execution number.
            OrderReported?.Invoke(new OrderReport
            {
                종류 = OrderReportType.체결,
                주문번호 = ordno,
                원주문번호 = orgordno,
                종목코드 = shcode,
                매도수구분 = 매도수구분,
                주문수량 = ordqty,
                주문가격 = ordprc,
                체결번호 = execno.ToString(),
                단위체결수량 = execqty,
                단위체결가 = execprc,
                호가유형코드 = ordprcptncode,
                거래소 = "KRX"
            });
        }

        /// <summary>
        /// 체결 1건 반영 — 미체결 차감, 보유(현금/신용 슬라이스) 반영, 매도 대금 가산.
        /// SC1 과 유진(YujinBroker) 체결통보가 공용. 구분 = 매수 슬라이스 구분, 상환구분 = 상환매도 대상 슬라이스 구분.
        /// </summary>
        internal static void 체결반영(string accno, JM jm, NONE none, string ordno, string shcode, MDMSGB 매도수구분, bool is신용,
            string 구분, string 상환구분, string loandt, long execqty, long execprc)
        {
            // Pending counts follow the fill, the modifiable quantity is capped at what remains,
            // and the order is removed once nothing remains. Ten ordered with four filled leaves
            // six, and a modifiable eight drops to six.
            none.체결수량 += execqty;
            none.미체결수량 -= execqty;
            if (none.수정가능수량 > none.미체결수량)
                none.수정가능수량조정(0, none.미체결수량);
            if (none.미체결수량 < 1)
                Boyoo.미체결제거(accno, ordno);

            // Loan date for a new credit slice: the notice's, else today.
            string 대출일 = loandt.Length > 0 ? loandt : DateTime.Today.ToString("yyyyMMdd");

            HAVE have;
            if (!is신용)
            {
                // Cash orders use the stock's cash holding.
                have = jm.have;
            }
            else if (매도수구분 == MDMSGB.매수)
            {
                if (loandt.Length == 0)
                    MyLog.AddLogMM("[SC1] ⚠ 신용매수 Loandt 빈값 — 거래일 폴백 키(" + 대출일 + "), t0424 결제일 키와 불일치(유령 슬라이스) 가능 ordno=" + ordno);
                // Credit buys find or create the slice for class and loan date.
                have = jm.GetOrCreateHave(true, 구분, 대출일);
            }
            else
            {
                // Repayment uses the notice's loan date, else the pending order's, and the lookup
                // falls back to the earliest slice with quantity.
                string 상환대출일 = loandt.Length > 0 ? loandt : none.대출일자;
                have = 신용슬라이스찾기(jm, 상환구분, 상환대출일);
                if (have == null)
                {
                    string msg = $"[SC1] ★상환매도 체결인데 신용 슬라이스 미발견 — 보유 미반영(잔고새로고침 필요) ordno={ordno} {shcode} qty={execqty}";
                    MyLog.AddLogMM(msg);
                    MyLog.WriteNetLog(msg);
                }
            }

            if (have != null && have.보유수량 > 0)
            {
                if (매도수구분 == MDMSGB.매수)
                {
                    // Cost is added first and divided by the quantity after the fill: 10 held at
                    // 100,000 cost plus 5 at 12,000 gives 160,000 over 15, an average near 10,667.
                    have.매입금액 += execqty * execprc;
                    have.평균매수단가 = have.매입금액 / (have.보유수량 + execqty);
                    have.보유수량조정(execqty);
                    have.매도가능수량조정(execqty);
                }
                else
                {
                    // Sell: quantity drops; if some remain, cost drops by the filled quantity
                    // times the average, so the average is unchanged; at zero the holding is reset
                    // and removed, a credit slice on its own and a cash holding by code.
                    have.보유수량조정(-execqty);
                    if (have.보유수량 > 0)
                    {
                        have.매입금액 -= execqty * have.평균매수단가;
                    }
                    else if (have.is신용)
                    {
                        have.보유초기화();
                        Boyoo.보유제거슬라이스(accno, have);
                    }
                    else
                    {
                        have.보유초기화();
                        Boyoo.보유제거(accno, shcode);
                    }
                }
            }
            else if (매도수구분 == MDMSGB.매수)
            {
                // No holding with quantity and a buy: a new holding or credit slice is created
                // with the fill as quantity, sellable quantity and cost.
                if (is신용)
                    Boyoo.보유생성신용(accno, jm, execqty, execqty, execprc, execqty * execprc, execqty * execprc, 0, 0, 구분, 대출일, "", 0);
                else
                    Boyoo.보유생성(accno, jm, execqty, execqty, execprc, execqty * execprc, execqty * execprc, 0, 0);
            }
            else if (have != null)
            {
                // A sell against an empty holding changes only the log; a sell with no slice found
                // at all was already logged above.
                MyLog.AddLogMM($"[SC1] ★매도 체결인데 대상 {(have.is신용 ? "슬라이스 [" + have.신용구분코드 + "_" + have.대출일자 + "]" : "현금 보유")} 수량 0 — 보유 미반영(잔고새로고침 필요) ordno={ordno} {shcode} qty={execqty}");
            }

            // Cash sells add 0.982 of the proceeds, truncated, so 10 × 10,000 adds 98,200; credit
            // sells add no cash here.
            if (매도수구분 == MDMSGB.매도)
            {
                if (is신용)
                {
                    string msg = $"[SC1] 상환매도 체결 — 현금가산 생략(대출상환분 미상, 잔고새로고침으로 보정) ordno={ordno} {shcode} qty={execqty} prc={execprc}";
                    MyLog.AddLogMM(msg);
                    MyLog.WriteNetLog(msg);
                }
                else
                {
                    Boyoo.SetCash(1, (long)((double)execqty * (double)execprc * 0.982));
                }
            }
        }

        /// <summary>SC2 정정확인 — 원주문 차감, 정정 미체결 생성, 매수 가격차 현금 조정</summary>
        private void Handle_SC2(byte[] raw)
        {
            string accno = ClassEbest.RealGetField(_layoutSC2, raw, "accno").Trim();
            if (accno != Boyoo.현재계좌번호) return;

            string shcode = ClassEbest.RealGetField(_layoutSC2, raw, "shtnIsuno").Replace("A", "").Trim();
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            string ordno = ClassEbest.RealGetField(_layoutSC2, raw, "ordno").Trim();
            string orgordno = ClassEbest.RealGetField(_layoutSC2, raw, "orgordno").Trim();
            MDMSGB 매도수구분 = (MDMSGB)int.Parse(ClassEbest.RealGetField(_layoutSC2, raw, "bnstp").Trim());
            long mdfyqty = ClassEbest.RealGetLong(_layoutSC2, raw, "mdfycnfqty");
            long mdfyprc = ClassEbest.RealGetLong(_layoutSC2, raw, "mdfycnfprc");
            string ordprcptncode = ClassEbest.RealGetField(_layoutSC2, raw, "ordprcptncode");

            // Each modify order number is applied once; the key holds no quantity or price.
            string key = "SC2:" + accno + ":" + ordno;
            if (!_scProcessed.TryAdd(key, true))
            {
                MyLog.AddLogMM("[SC2] 중복 정정확인 스킵 " + key);
                return;
            }

            정정확인반영(accno, jm, ordno, orgordno, 매도수구분, mdfyqty, mdfyprc, ordprcptncode);

            OrderReported?.Invoke(new OrderReport
            {
                종류 = OrderReportType.정정확인,
                주문번호 = ordno,
                원주문번호 = orgordno,
                종목코드 = shcode,
                매도수구분 = 매도수구분,
                주문수량 = mdfyqty,
                주문가격 = mdfyprc,
                호가유형코드 = ordprcptncode,
                거래소 = "KRX"
            });
        }

        /// <summary>SC3 취소확인 — 미체결 차감, 매도가능수량/현금 환원</summary>
        private void Handle_SC3(byte[] raw)
        {
            string accno = ClassEbest.RealGetField(_layoutSC3, raw, "accno");
            if (accno != Boyoo.현재계좌번호) return;

            string shcode = ClassEbest.RealGetField(_layoutSC3, raw, "shtnIsuno").Replace("A", "").Trim();
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            string orgordno = ClassEbest.RealGetField(_layoutSC3, raw, "orgordno").Trim();
            long cancqty = ClassEbest.RealGetLong(_layoutSC3, raw, "canccnfqty");
            long ordprc = ClassEbest.RealGetLong(_layoutSC3, raw, "ordprc");
            // bnstp "1" is a sell; anything else is a buy.
            string 매도수 = ClassEbest.RealGetField(_layoutSC3, raw, "bnstp").Trim() == "1" ? "매도" : "매수";

            // The key is account, original order, cancelled quantity and price, so a notice
            // repeating all four is skipped.
            string key = $"SC3:{accno}:{orgordno}:{cancqty}:{ordprc}";
            if (!_scProcessed.TryAdd(key, true))
            {
                MyLog.AddLogMM("[SC3] 중복 취소확인 스킵 " + key);
                return;
            }

            취소확인반영(accno, jm, orgordno, cancqty, 매도수 == "매도");

            OrderReported?.Invoke(new OrderReport
            {
                종류 = OrderReportType.취소확인,
                원주문번호 = orgordno,
                종목코드 = shcode,
                매도수구분 = 매도수 == "매도" ? MDMSGB.매도 : MDMSGB.매수,
                주문수량 = cancqty,
                주문가격 = ordprc,
                거래소 = "KRX"
            });
        }

        /// <summary>SC4 거부통보 — 신규 거부는 매도가능수량/현금 환원, 정정·취소 거부는 수정가능수량 복구</summary>
        private void Handle_SC4(byte[] raw)
        {
            string accno = ClassEbest.RealGetField(_layoutSC4, raw, "accno");
            if (accno != Boyoo.현재계좌번호) return;

            string shcode = ClassEbest.RealGetField(_layoutSC4, raw, "isuno").Replace("A", "").Trim();
            JM jm;
            if (!GlobalValue.jmDic.TryGetValue(shcode, out jm)) return;

            string orgordno = ClassEbest.RealGetField(_layoutSC4, raw, "orgordno");
            string 매도수 = ClassEbest.RealGetField(_layoutSC4, raw, "bnstp").Trim() == "1" ? "매도" : "매수";
            long rjtqty = ClassEbest.RealGetLong(_layoutSC4, raw, "rjtqty");
            long ordprc = ClassEbest.RealGetLong(_layoutSC4, raw, "ordprc");
            string trcode = ClassEbest.RealGetField(_layoutSC4, raw, "trcode");
            string mgntrncode = ClassEbest.RealGetField(_layoutSC4, raw, "mgntrncode").Trim();
            string loandt = NormalizeLoanDt(ClassEbest.RealGetField(_layoutSC4, raw, "Loandt"));

            // The key includes trcode, so a new-order reject and a modify reject on the same
            // original order, quantity and price stay apart.
            string key = $"SC4:{accno}:{trcode}:{orgordno}:{rjtqty}:{ordprc}";
            if (!_scProcessed.TryAdd(key, true))
            {
                MyLog.AddLogMM("[SC4] 중복 거부통보 스킵 " + key);
                return;
            }

            // New-order rejects give back sellable quantity or cash and raise an alert; modify and
            // cancel rejects, SONAT001 or SONAT002, only restore the original order's modifiable
            // quantity.
            if (trcode == "SONAT000" || trcode == "SONAT003")
            {
                신규거부환원(accno, jm, orgordno, 매도수 == "매도", rjtqty, ordprc, MgntrnTo슬라이스구분(mgntrncode), loandt);
                TradingOperation.접수후거부확인알림(shcode, 매도수 == "매도", $"SC4 거부 {rjtqty}주 org={orgordno}");
            }
            else if (trcode == "SONAT001" || trcode == "SONAT002")
            {
                NONE orgNone = Boyoo.미체결찾기(accno, orgordno);
                if (orgNone != null) orgNone.수정가능수량조정(1, rjtqty);
            }

            // The reject report is raised for every notice that passed the duplicate check.
            OrderReported?.Invoke(new OrderReport
            {
                종류 = OrderReportType.거부,
                원주문번호 = orgordno,
                종목코드 = shcode,
                매도수구분 = 매도수 == "매도" ? MDMSGB.매도 : MDMSGB.매수,
                주문수량 = rjtqty,
                주문가격 = ordprc,
                주문구분 = trcode,
                거래소 = "KRX"
            });
        }

        /// <summary>다른 매체(HTS 등)에서 낸 신규주문 접수 — 매도는 매도가능수량, 매수는 현금 사전 차감 (SC0 과 유진 주문통보 공용)</summary>
        internal static void 외부신규접수차감(JM jm, NONE none, MDMSGB 매도수구분, long ordqty, long ordprice, bool is신용, string 구분, string loandt)
        {
            // Sells lower the sellable quantity on the matching credit slice or cash holding; a
            // missing slice changes nothing.
            if (매도수구분 == MDMSGB.매도)
            {
                HAVE have = is신용 ? 신용슬라이스찾기(jm, 구분, loandt) : jm.have;
                if (have != null) have.매도가능수량조정(-ordqty);
            }
            else
            {
                // Buys take quantity × price out of cash, using current price × 1.03 for a zero
                // price; a credit buy is scaled by the pending order's ratio, or 100 without one.
                // Ten at 10,000 with ratio 45 deducts 45,000.
                long unitPrice = ordprice > 0 ? ordprice : (long)(jm.현재가 * 1.03);
                long amount = ordqty * unitPrice;
                if (is신용)
                    amount = ApplyCreditRatio(amount, none != null ? none.적용증거금율 : 100);
                Boyoo.SetCash(-1, amount);
            }
        }

        /// <summary>정정확인 반영 — 원주문 차감, 정정 미체결 생성, 매수 가격차 현금 조정 (SC2 와 유진 주문통보 공용)</summary>
        internal static void 정정확인반영(string accno, JM jm, string ordno, string orgordno, MDMSGB 매도수구분, long mdfyqty, long mdfyprc, string ordprcptncode)
        {
            // When the original order is missing nothing happens, and no new pending order is
            // created.
            NONE orgNone = Boyoo.미체결찾기(accno, orgordno);
            if (orgNone != null)
            {
                // Zero prices fall back to current price × 1.03 on either side of the comparison.
                long 원단가 = orgNone.주문가격 > 0 ? orgNone.주문가격 : (long)(jm.현재가 * 1.03);
                long 정정단가 = mdfyprc > 0 ? mdfyprc : (long)(jm.현재가 * 1.03);

                // The modified quantity comes off the original; when it is equal or larger, the
                // original is removed.
                if (orgNone.미체결수량 > mdfyqty)
                    orgNone.미체결수량 -= mdfyqty;
                else
                    Boyoo.미체결제거(accno, orgordno);

                // The new pending order inherits the original's credit class, loan date and ratio.
                NONE newNone = Boyoo.미체결생성(accno, jm, ordno, orgordno, 매도수구분, mdfyqty, 0, mdfyqty, mdfyprc, ordprcptncode, 거래소.KRX);
                if (newNone != null && orgNone.is신용)
                {
                    newNone.is신용 = true;
                    newNone.신용구분코드 = orgNone.신용구분코드;
                    newNone.대출일자 = orgNone.대출일자;
                    newNone.적용증거금율 = orgNone.적용증거금율;
                }

                if (매도수구분 == MDMSGB.매수)
                {
                    // Buy price difference over the modified quantity, scaled by the original's
                    // ratio: 10 shares moved from 10,000 to 9,500 gives 5,000 back to cash and
                    // 운용자금, while raising the price takes the difference out instead. Sells move
                    // no cash.
                    long diff = 원단가 * mdfyqty - 정정단가 * mdfyqty;
                    diff = ApplyCreditRatio(diff, orgNone.적용증거금율);
                    if (diff > 0)
                    {
                        Boyoo.SetCash(1, diff);
                        Boyoo.운용자금원복(diff);
                    }
                    else if (diff < 0)
                    {
                        long 추가 = -diff;
                        Boyoo.SetCash(-1, 추가);
                        Boyoo.운용자금차감(추가);
                    }
                }
            }
        }

        /// <summary>취소확인 반영 — 미체결 차감, 매도가능수량/현금 환원 (SC3 와 유진 주문통보 공용)</summary>
        internal static void 취소확인반영(string accno, JM jm, string orgordno, long cancqty, bool is매도)
        {
            // When the pending order is missing nothing is given back.
            string 매도수 = is매도 ? "매도" : "매수";
            NONE none = Boyoo.미체결찾기(accno, orgordno);
            if (none != null)
            {
                // The cancelled quantity comes off, or the order is removed when it covers the
                // rest.
                if (none.미체결수량 > cancqty)
                    none.미체결수량 -= cancqty;
                else
                    Boyoo.미체결제거(accno, orgordno);

                if (매도수 == "매도")
                {
                    // Sell cancels return the quantity to the order's credit slice or to the cash
                    // holding.
                    HAVE have = none.is신용 ? 신용슬라이스찾기(jm, none.신용구분코드, none.대출일자) : jm.have;
                    if (have != null) have.매도가능수량조정(cancqty);
                }
                else
                {
                    // Buy cancels refund quantity × order price, or current × 1.03 for a zero
                    // price, scaled by RefundMarginRatio: 5 at 10,000 with ratio 45 refunds 22,500
                    // to cash and 운용자금, while a ratio of 0 or 100 refunds the full 50,000.
                    long unitPrice = none.주문가격 > 0 ? none.주문가격 : (long)(jm.현재가 * 1.03);
                    long refund = ApplyCreditRatio(cancqty * unitPrice, RefundMarginRatio(none, jm, "SC3취소 org=" + orgordno));
                    Boyoo.SetCash(1, refund);
                    Boyoo.운용자금원복(refund);
                }
            }
        }

        /// <summary>신규주문 거부 환원 — 매도는 매도가능수량, 매수는 현금/운용자금 (SC4 와 유진 주문통보 공용). wire구분 = 통보의 신용 슬라이스 구분("" = 현금)</summary>
        internal static void 신규거부환원(string accno, JM jm, string orgordno, bool is매도, long rjtqty, long ordprc, string wire구분, string loandt)
        {
            string 매도수 = is매도 ? "매도" : "매수";
            NONE none = Boyoo.미체결찾기(accno, orgordno);
            // Credit when the pending order is credit or the notice carries a class.
            bool is신용 = (none != null && none.is신용) || wire구분.Length > 0;
            if (매도수 == "매도")
            {
                // The slice key prefers the pending order's class and loan date, falling back
                // field by field to the notice's values.
                HAVE have = is신용
                    ? 신용슬라이스찾기(jm,
                        none != null && !string.IsNullOrEmpty(none.신용구분코드) ? none.신용구분코드 : wire구분,
                        none != null && !string.IsNullOrEmpty(none.대출일자) ? none.대출일자 : loandt)
                    : jm.have;
                if (have != null) have.매도가능수량조정(rjtqty);
                // A sell reject restores sellable quantity, then removes the pending order.
                if (none != null) Boyoo.미체결제거(accno, orgordno);
            }
            else
            {
                // The pending order is removed before the refund, but the object read earlier
                // still supplies the ratio.
                if (none != null) Boyoo.미체결제거(accno, orgordno);
                // The refund is quantity × order price, or current × 1.03 for a zero price; only
                // credit orders are scaled.
                long refund = rjtqty * (ordprc > 0 ? ordprc : (long)(jm.현재가 * 1.03));
                if (is신용)
                    refund = ApplyCreditRatio(refund, RefundMarginRatio(none, jm, "SC4거부 org=" + orgordno));
                Boyoo.SetCash(1, refund);
                Boyoo.운용자금원복(refund);
            }
        }

        // 차트 쿼리
        private RawQuery XAQ8410; // 일봉
        private RawQuery XAQ8412; // 분봉
        private int _8410Joogi, _8412Joogi;   // 마지막 요청의 gubun / ncnt (앞 요청의 응답은 DropSupersededResponses 로 버려진다)

        // 계좌 쿼리
        private RawQuery XAQ_CSPAQ22200;

        // 주문 쿼리
        private RawQuery XAQ_CSPAT00600;
        private RawQuery XAQ_CSPAT00700;
        private RawQuery XAQ_CSPAT00800;
        // 실시간 수신 경로 레이아웃 (구 ClassEbest.*_ 필드 이관)
        private ResLayout _layoutK3, _layoutS3, _layoutNS3, _layoutUS3;
        /// <summary>
        /// Layouts read by the five order-notice handlers for every packet.
        /// </summary>
        private ResLayout _layoutSC0, _layoutSC1, _layoutSC2, _layoutSC3, _layoutSC4;
        private ResLayout _layoutH1, _layoutHA, _layoutNH1, _layoutUH1, _layoutVI;
        /// <summary>
        /// Set once by StartChegyulWorker; a non-null value stops a second worker from starting.
        /// </summary>
        private Thread _chegyulWorker;

        /// <summary>주문 응답 추적 — 키=reqId, 값=(주문 스냅샷, 등록 시각). 응답 메시지로 거부 여부를 판정하고,
        /// 2분간 응답이 없거나 타임아웃이면 결과 미상으로 추적을 종료한다.</summary>
        private readonly ConcurrentDictionary<int, KeyValuePair<ORDER, DateTime>> _pendingOrders = new ConcurrentDictionary<int, KeyValuePair<ORDER, DateTime>>();

        /// <summary>
        /// 실시간 주문 통보(SC1~SC4) 중복 가드 — 같은 통보가 이중 수신되면 현금/보유 이중가산되는 것을 막는다.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _scProcessed = new ConcurrentDictionary<string, bool>();

        // 체결(S3_/K3_/NS3) 수신 큐 — 수신 스레드를 막지 않도록 전용 워커에서 체결 순서대로 처리
        private readonly BlockingCollection<ChegyulItem> _chegyulQueue
            = new BlockingCollection<ChegyulItem>(new ConcurrentQueue<ChegyulItem>(), 50000);
    }
}
