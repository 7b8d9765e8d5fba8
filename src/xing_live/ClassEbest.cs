/*
 * Holds the one LS xingAPI client and routes its callbacks to RawQuery dispatch, login handling
 * and HTS stock links. The first successful login sets up the LsBroker queries and realtime feeds
 * once, then Bridge forwards a broker's tick and chart events onto this class's static events.
 * Loading the stock master sets off a chain: once the t8436 rows are stored, KOSPI daily index
 * bars are requested, their reply requests KOSDAQ, and IJ_ is subscribed for both indices. Index
 * minute bars chain the same way. Each cached query object and _jisu* field is shared between a
 * request and its reply handler, so requests of one kind must not overlap. Chart and account
 * requests go to Broker.Current, and CheckRequestTime limits each TR number to one send per
 * second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XingApiLib;

namespace HEALER
{
    /// <summary>
    /// LS증권(xingAPI) 세션 허브 — 접속·로그인, 로그인 후 LsBroker 쿼리/실시간 초기화, 종목 마스터(t8436),
    /// 지수 일봉(t8419)·분봉(t8418)·실시간(IJ_), 차트 요청 창구(Get8410/Get8412), 증권사 이벤트 → 화면 이벤트 브리지.
    /// </summary>
    public static class ClassEbest
    {
        /// <summary>
        /// Created on the first TryEbestLogin and kept after that; GetJmMaster, GetJisuMinute and
        /// Get8407 return at once while it is null.
        /// </summary>
        public static XingApiClient client;

        public delegate void MyDelegateLogin(bool _isLogined);
        public static event MyDelegateLogin EbestLogined;

        public delegate void MyDelegateRealChegyul(string _code, double _price, double _high, double _low, double _volume);
        public static event MyDelegateRealChegyul EbestRealChegyul;             // 체결 틱마다

        public static event Action<ChartItems> EbestChartReceive8410;           // 일/주/월봉
        public static event Action<ChartItems> EbestChartReceive8412;           // 분/초봉
        public static event Action<string, string, string, string> EbestJisuUpdated;                         // 코스피, 등락률, 코스닥, 등락률
        public static event Action<bool, DateTime[], double[], double[], double[], double[]> EbestJisuMinuteUpdated;  // isKospi, 시각, OHLC

        private const string RES_DIR = "C:\\LS_SEC\\xingAPI\\Res\\";
        private const string KOSPI = "001", KOSDAQ = "301";                     // 업종코드

        /// <summary>
        /// Set by the first successful login, so the LsBroker init calls below run once even if the
        /// user logs in again.
        /// </summary>
        private static bool _lsReady;
        /// <summary>
        /// The broker whose events are already wired. Bridge compares by reference so it never
        /// attaches a second set of handlers, which would raise every tick and chart event twice.
        /// </summary>
        private static IBroker _bridged;
        private static RawQuery _q8436, _q8419, _q8418;
        /// <summary>
        /// Records which index the pending t8419/t8418 request asked for; the reply handler checks
        /// it to choose between storing KOSPI and chaining KOSDAQ.
        /// </summary>
        private static string _jisuDayCode, _jisuMinCode;
        /// <summary>
        /// Set by GetJisuMinute and reused for both the KOSPI request and the KOSDAQ request that
        /// follows it.
        /// </summary>
        private static int _jisuMinN;
        private static DateTime _jisuMinDate;
        private static ResLayout _layoutIJ;
        /// <summary>
        /// Last IJ_ values for each index. Every update reports both indices, so the index that did
        /// not just change repeats its previous value, which is 0 until its first tick.
        /// </summary>
        private static double _kospi, _kospiRate, _kosdaq, _kosdaqRate;
        /// <summary>
        /// Keyed by TR number and read from more than one caller, so it doubles as the lock object
        /// in CheckRequestTime.
        /// </summary>
        private static readonly Dictionary<int, DateTime> _lastRequest = new Dictionary<int, DateTime>();

        // ───────────────── 접속 / 로그인 ─────────────────
        /// <summary>접속 후 로그인 요청. 결과는 EbestLogined 로 온다. 반환: 요청 실패 사유("" = 요청 보냄)</summary>
        public static string TryEbestLogin(bool isReal, string id, string pw, string certPw)
        {
            // Handlers are attached only when the client is created, so later logins reuse them
            // instead of adding duplicates.
            if (client == null)
            {
                client = new XingApiClient();
                client.OnReceiveData += (s, e) => RawQuery.DispatchResponse(e.Packet, e.RawData);
                client.OnMessage += (s, e) => RawQuery.DispatchMessage(e.RequestID, e.MsgCode, e.Message, e.IsError);
                client.OnReleaseData += (s, reqId) => RawQuery.DispatchRelease(reqId);
                client.OnLogin += Client_OnLogin;
                // A stock picked in HTS changes the current stock only while
                // GlobalSetting.isFromHts is set; null link data becomes an empty code.
                client.OnReceiveLinkData += (s, e) => { if (GlobalSetting.isFromHts) GlobalCurrent.종목선정((e.sLinkData ?? "").Trim()); };   // HTS에서 고른 종목
            }

            string host = isReal ? "hts.ebestsec.co.kr" : "demo.ebestsec.co.kr";
            // An existing connection is reused, so the host chosen by isReal only matters when the
            // client is not yet connected. Both hosts use port 20001.
            if (!client.IsConnected() && !client.Connect(host, 20001))
                return LoginFailed("서버 접속 실패: " + client.GetLastErrorMessage());
            // A true return only means the request was sent; success or failure arrives later in
            // Client_OnLogin.
            if (!client.Login(id, pw, certPw ?? ""))
                return LoginFailed("로그인 요청 실패: " + client.GetLastErrorMessage());
            return "";
        }

        /// <summary>
        /// Used both for failures detected here and for rejections reported later by the server, so
        /// EbestLogined(false) fires on either path and the message goes to the network log.
        /// </summary>
        private static string LoginFailed(string msg)
        {
            MyLog.WriteNetLog("[LS로그인] " + msg);
            EbestLogined?.Invoke(false);
            return msg;
        }

        private static void Client_OnLogin(object sender, LoginEventArgs e)
        {
            if (!e.IsSuccess)
            {
                LoginFailed("로그인 실패 [" + e.Code + "] " + e.Message);
                return;
            }

            // The account list is refreshed on every successful login, not only the first.
            Boyoo.계좌리스트 = client.GetAccountList();
            if (!_lsReady)
            {
                _lsReady = true;
                // These calls run only on the first successful login. Bridge wires
                // LsBroker.Instance directly, not Broker.Current.
                LsBroker ls = LsBroker.Instance;
                ls.InitChartQueries(client);
                ls.InitCashQuery();
                ls.InitHaveQuery();
                ls.InitNoneQuery();
                ls.InitOrderQueries();
                ls.InitRealtime(client);
                ls.SubscribeOrderReal();
                ls.SubscribeRealVI();
                Bridge(ls);
            }
            EbestLogined?.Invoke(true);
        }

        public static void Disconnect()
        {
            client?.Disconnect();
        }

        // ───────────────── 증권사 이벤트 브리지 ─────────────────
        /// <summary>LS 외 증권사: 체결/차트 이벤트를 화면용 이벤트와 알람에 연결</summary>
        public static void WireBrokerEventBridge()
        {
            // Returns without effect when Broker.Current is null or is the broker already bridged.
            Bridge(Broker.Current);
        }

        private static void Bridge(IBroker b)
        {
            if (b == null || ReferenceEquals(b, _bridged)) return;
            _bridged = b;
            // Each tick first raises the screen event and then runs the alarm check.
            b.ChegyulReceived += c =>
            {
                EbestRealChegyul?.Invoke(c.종목코드, c.현재가, c.고가, c.저가, c.누적거래량);
                AlarmOperation.OnChegyul(c);
            };
            b.DailyChartReceived += items => EbestChartReceive8410?.Invoke(items);
            b.MinuteChartReceived += items => EbestChartReceive8412?.Invoke(items);
        }

        /// <summary>LS 외 증권사: 접수 후 거부 통보를 자동매매 설정 확인 알림에 연결 (LS는 SC4 에서 직접 호출)</summary>
        public static void WireOrderTrigger()
        {
            IBroker b = Broker.Current;
            if (b == null) return;
            // There is no guard here: each call adds one more handler, so one call per broker
            // gives one alert per rejection.
            b.OrderReported += r =>
            {
                // Only rejection reports are acted on. The sell flag passed on is true when the
                // report's side is 매도.
                if (r.종류 == OrderReportType.거부)
                    TradingOperation.접수후거부확인알림(r.종목코드, r.매도수구분 == MDMSGB.매도, "거부 " + r.주문수량 + "주 org=" + r.원주문번호);
            };
        }

        // ───────────────── 종목 마스터 (t8436 주식종목조회) ─────────────────
        public static void GetJmMaster()
        {
            if (client == null) return;
            // The query is created once and reused; its input field is rewritten before every
            // request.
            if (_q8436 == null) _q8436 = NewQuery("t8436", On8436);
            _q8436.SetFieldData("t8436InBlock", "gubun", 0, "0");   // 0 전체
            _q8436.Request(false);
        }

        private static void On8436(string trCode)
        {
            int cnt = _q8436.GetBlockCount("t8436OutBlock");
            for (int i = 0; i < cnt; i++)
            {
                string code = _q8436.GetFieldData("t8436OutBlock", "shcode", i).Trim();
                string name = _q8436.GetFieldData("t8436OutBlock", "hname", i).Trim();
                string gb = _q8436.GetFieldData("t8436OutBlock", "gubun", i).Trim();            // 1 코스피, 2 코스닥
                string etf = _q8436.GetFieldData("t8436OutBlock", "etfgubun", i).Trim();
                double 기준가 = _q8436.GetFieldDataDouble("t8436OutBlock", "recprice", i);
                double 상한가 = _q8436.GetFieldDataDouble("t8436OutBlock", "uplmtprice", i);
                double 하한가 = _q8436.GetFieldDataDouble("t8436OutBlock", "dnlmtprice", i);
                if (code.Length == 0) continue;
                // Only rows that AddJm returns non-null for are also added to GlobalCurrent.
                if (GlobalValue.AddJm(code, name, gb, etf, 기준가, 상한가, 하한가) != null)
                    GlobalCurrent.종목넣기(code, name, gb, 기준가, 상한가, 하한가);
            }
            // Set after the whole block is processed and before the index requests below are sent.
            GlobalCurrent.초기로딩완료 = true;

            // Starts the KOSPI-then-KOSDAQ chain through On8419. The IJ_ subscriptions below are
            // sent right away without waiting for that reply.
            GetJisuDay(KOSPI);                 // 이어서 코스닥
            client.AdviseReal("IJ_", KOSPI);
            client.AdviseReal("IJ_", KOSDAQ);
        }

        // ───────────────── 다종목 현재가 (t8407) ─────────────────
        // 북마크·테마 목록에 보이는 종목: 실시간을 받지 않는(차트에 띄운 적 없는) 종목도 현재가·등락률을 채운다
        private static RawQuery _q8407;
        /// <summary>
        /// Each code appears in the queue only once, because Get8407 skips codes already queued. A
        /// code already sent and still awaiting its reply can be queued again.
        /// </summary>
        private static readonly List<string> _8407대기 = new List<string>();
        /// <summary>
        /// Every callback runs after each returned batch and is cleared only after the last batch.
        /// A call with 120 codes is sent as 50, 50 and 20, so its callback runs three times.
        /// </summary>
        private static readonly List<Action> _8407받음 = new List<Action>();
        /// <summary>
        /// A WinForms timer, so the retry Tick runs on the UI thread. It is created once and
        /// started again whenever a request is throttled.
        /// </summary>
        private static System.Windows.Forms.Timer _8407재시도;

        /// <summary>LS 만: 종목들을 t8407 로 조회해 JM 에 채우고 onFilled. 50종목씩, CheckRequestTime 에 걸리면 1초 뒤 (UI 스레드에서)</summary>
        public static void Get8407(IEnumerable<string> codes, Action onFilled = null)
        {
            // With any other broker the call is ignored and onFilled is never invoked.
            if (client == null || !(Broker.Current is LsBroker)) return;
            foreach (string c in codes)
                if (!string.IsNullOrEmpty(c) && !_8407대기.Contains(c)) _8407대기.Add(c);
            if (onFilled != null) _8407받음.Add(onFilled);
            Request8407();
        }

        private static void Request8407()
        {
            if (_8407대기.Count == 0) return;
            // When throttled, the queue is kept and the request is retried one second later
            // instead of being dropped.
            if (!CheckRequestTime(8407))
            {
                if (_8407재시도 == null)
                {
                    _8407재시도 = new System.Windows.Forms.Timer { Interval = 1000 };
                    _8407재시도.Tick += (s, e) => { _8407재시도.Stop(); Request8407(); };
                }
                _8407재시도.Start();
                return;
            }
            if (_q8407 == null) _q8407 = NewQuery("t8407", On8407);
            // Takes up to 50 codes and removes exactly those from the queue; with 70 queued, 50
            // are sent and 20 stay.
            List<string> codes = _8407대기.Take(50).ToList();
            _8407대기.RemoveRange(0, codes.Count);
            _q8407.SetFieldData("t8407InBlock", "nrec", 0, codes.Count.ToString());
            // Codes are joined with no separator, so every code must have the same length; nrec
            // gives the server the count.
            _q8407.SetFieldData("t8407InBlock", "shcode", 0, string.Concat(codes));
            _q8407.Request(false);
        }

        private static void On8407(string trCode)
        {
            const string B = "t8407OutBlock1";
            int cnt = _q8407.GetBlockCount(B);
            for (int i = 0; i < cnt; i++)
            {
                // Rows whose code is not in jmDic are skipped without notice.
                if (!GlobalValue.jmDic.TryGetValue(_q8407.GetFieldData(B, "shcode", i).Trim(), out JM jm)) continue;
                jm.SetCheValueT8407(_q8407.GetFieldDataDouble(B, "price", i), _q8407.GetFieldDataDouble(B, "diff", i),       // diff: 등락율(%)
                    _q8407.GetFieldDataDouble(B, "open", i), _q8407.GetFieldDataDouble(B, "high", i), _q8407.GetFieldDataDouble(B, "low", i),
                    _q8407.GetFieldDataDouble(B, "volume", i), _q8407.GetFieldDataDouble(B, "value", i));
            }
            // A copy is iterated so a callback can call Get8407 and add to the list without
            // breaking the loop.
            foreach (Action a in _8407받음.ToList()) a();
            // The next batch is throttled by CheckRequestTime again and may go through the retry
            // timer.
            if (_8407대기.Count > 0) Request8407();
            else _8407받음.Clear();
        }

        // ───────────────── 지수 일봉 (t8419 업종챠트 일주월) ─────────────────
        private static void GetJisuDay(string upcode)
        {
            if (_q8419 == null) _q8419 = NewQuery("t8419", On8419);
            _jisuDayCode = upcode;
            _q8419.SetFieldData("t8419InBlock", "shcode", 0, upcode);
            _q8419.SetFieldData("t8419InBlock", "gubun", 0, "2");
            // Asks for up to 500 bars ending today, with sdate and cts_date left empty.
            _q8419.SetFieldData("t8419InBlock", "qrycnt", 0, "500");
            _q8419.SetFieldData("t8419InBlock", "sdate", 0, "");
            _q8419.SetFieldData("t8419InBlock", "edate", 0, DateTime.Today.ToString("yyyyMMdd"));
            _q8419.SetFieldData("t8419InBlock", "cts_date", 0, "");
            _q8419.SetFieldData("t8419InBlock", "comp_yn", 0, "N");
            _q8419.Request(false);
        }

        private static void On8419(string trCode)
        {
            ReadBars(_q8419, "t8419OutBlock1", false, out DateTime[] d, out double[] o, out double[] h, out double[] l, out double[] c);
            // The reply is told apart only by _jisuDayCode. KOSPI is stored first, and then the
            // same query object is reused to request KOSDAQ.
            if (_jisuDayCode == KOSPI)
            {
                GlobalChart.SetKospi(d, o, h, l, c);
                GetJisuDay(KOSDAQ);
            }
            else
            {
                GlobalChart.SetKosdaq(d, o, h, l, c);
            }
        }

        // ───────────────── 지수 분봉 (t8418 업종챠트 N분) ─────────────────
        public static void GetJisuMinute(int n, DateTime date)
        {
            if (client == null) return;
            _jisuMinN = n;
            _jisuMinDate = date;
            RequestJisuMinute(KOSPI);          // 이어서 코스닥
        }

        private static void RequestJisuMinute(string upcode)
        {
            if (_q8418 == null) _q8418 = NewQuery("t8418", On8418);
            _jisuMinCode = upcode;
            string day = _jisuMinDate.ToString("yyyyMMdd");
            _q8418.SetFieldData("t8418InBlock", "shcode", 0, upcode);
            _q8418.SetFieldData("t8418InBlock", "ncnt", 0, _jisuMinN.ToString());
            _q8418.SetFieldData("t8418InBlock", "qrycnt", 0, "500");
            _q8418.SetFieldData("t8418InBlock", "nday", 0, "0");
            _q8418.SetFieldData("t8418InBlock", "sdate", 0, day);
            _q8418.SetFieldData("t8418InBlock", "edate", 0, day);
            _q8418.SetFieldData("t8418InBlock", "cts_date", 0, "");
            _q8418.SetFieldData("t8418InBlock", "cts_time", 0, "");
            _q8418.SetFieldData("t8418InBlock", "comp_yn", 0, "N");
            _q8418.Request(false);
        }

        private static void On8418(string trCode)
        {
            ReadBars(_q8418, "t8418OutBlock1", true, out DateTime[] d, out double[] o, out double[] h, out double[] l, out double[] c);
            // A KOSPI reply raises the event and then requests KOSDAQ, and a KOSDAQ reply ends the
            // chain, so listeners get two events per GetJisuMinute call.
            bool isKospi = _jisuMinCode == KOSPI;
            EbestJisuMinuteUpdated?.Invoke(isKospi, d, o, h, l, c);
            if (isKospi) RequestJisuMinute(KOSDAQ);
        }

        // 봉 블록 → 날짜 오름차순 배열
        private static void ReadBars(RawQuery q, string block, bool withTime,
            out DateTime[] dates, out double[] opens, out double[] highs, out double[] lows, out double[] closes)
        {
            var bars = new List<(DateTime t, double o, double h, double l, double c)>();
            int cnt = q.GetBlockCount(block);
            for (int i = 0; i < cnt; i++)
            {
                // For minute bars the 8-digit date and 6-digit time are joined and parsed as
                // yyyyMMddHHmmss. Any row that fails to parse, for example one with a blank time,
                // is dropped.
                string s = q.GetFieldData(block, "date", i).Trim() + (withTime ? q.GetFieldData(block, "time", i).Trim() : "");
                if (!DateTime.TryParseExact(s, withTime ? "yyyyMMddHHmmss" : "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime t))
                    continue;
                bars.Add((t, q.GetFieldDataDouble(block, "open", i), q.GetFieldDataDouble(block, "high", i),
                          q.GetFieldDataDouble(block, "low", i), q.GetFieldDataDouble(block, "close", i)));
            }
            // Sorting makes the output ascending whatever order the server sends rows in; the five
            // arrays stay aligned by index.
            bars.Sort((a, b) => a.t.CompareTo(b.t));
            dates = bars.Select(b => b.t).ToArray();
            opens = bars.Select(b => b.o).ToArray();
            highs = bars.Select(b => b.h).ToArray();
            lows = bars.Select(b => b.l).ToArray();
            closes = bars.Select(b => b.c).ToArray();
        }

        // ───────────────── 지수 실시간 (IJ_) ─────────────────
        public static void Handle_IJ(byte[] raw, string key)
        {
            // The layout is read from the .res file on first use and then cached.
            if (_layoutIJ == null) _layoutIJ = ResParser.Load(RES_DIR + "IJ_.res");
            byte[] data = StripRealAttrSeparators(_layoutIJ, raw);
            if (data == null) return;

            // A non-empty realtime key is taken as the index code; the packet's upcode field is
            // read only when the key is empty.
            string upcode = key.Length > 0 ? key : RealGetField(_layoutIJ, data, "upcode");
            double jisu = RealGetDouble(_layoutIJ, data, "jisu", true);
            double rate = RealGetDouble(_layoutIJ, data, "drate", true);
            string sign = RealGetField(_layoutIJ, data, "sign");
            // For sign codes 4 and 5 the rate is made negative whatever its parsed sign; any other
            // code leaves it as parsed.
            if (sign == "4" || sign == "5") rate = -Math.Abs(rate);
            double open = RealGetDouble(_layoutIJ, data, "openjisu", true);
            double high = RealGetDouble(_layoutIJ, data, "highjisu", true);
            double low = RealGetDouble(_layoutIJ, data, "lowjisu", true);
            // A zero or unparseable index value drops the packet before any stored value changes.
            if (jisu <= 0) return;

            // Codes other than KOSPI and KOSDAQ are ignored and raise no event.
            if (upcode == KOSPI) { _kospi = jisu; _kospiRate = rate; GlobalChart.UpdateTodayKospi(open, high, low, jisu); }
            else if (upcode == KOSDAQ) { _kosdaq = jisu; _kosdaqRate = rate; GlobalChart.UpdateTodayKosdaq(open, high, low, jisu); }
            else return;

            // The index uses N2, with group separators, and the rate uses F2; for example 2650.5
            // and -0.3 become "2,650.50" and "-0.30" in a culture that uses a comma and a dot.
            EbestJisuUpdated?.Invoke(_kospi.ToString("N2"), _kospiRate.ToString("F2"), _kosdaq.ToString("N2"), _kosdaqRate.ToString("F2"));
        }

        // ───────────────── 차트 요청 창구 ─────────────────
        /// <summary>TR 초당 1건 제한 — 보낼 수 있으면 시각을 기록하고 true</summary>
        public static bool CheckRequestTime(int tr)
        {
            lock (_lastRequest)
            {
                DateTime now = DateTime.Now;
                // Counted per TR: a second call for the same tr 999 ms after the first returns
                // false, while a different tr is not blocked. A refused call does not move the
                // stored time.
                if (_lastRequest.TryGetValue(tr, out DateTime last) && (now - last).TotalMilliseconds < 1000) return false;
                _lastRequest[tr] = now;
                return true;
            }
        }

        /// <summary>일/주/월봉 (gubun 2/3/4)</summary>
        public static void Get8410(string code, string gubun, string cnt, bool isNext, string ctsDate)
        {
            // gubun and cnt go through int.Parse, so non-numeric text throws here; gubun is cast
            // straight to 차트주기.
            Broker.Current?.RequestDailyChart(code, (차트주기)int.Parse(gubun), int.Parse(cnt), isNext, new ChartCursor { CtsDate = ctsDate ?? "" });
        }

        /// <summary>N분봉 (ncnt 0 = 30초)</summary>
        public static void Get8412(string code, string ncnt, bool isToday, DateTime date, string cnt, bool isNext, string ctsDate, string ctsTime)
        {
            // ncnt and cnt must be numeric text or int.Parse throws; null cursor parts become
            // empty strings.
            Broker.Current?.RequestMinuteChart(code, int.Parse(ncnt), isToday, date, int.Parse(cnt), isNext,
                new ChartCursor { CtsDate = ctsDate ?? "", CtsTime = ctsTime ?? "" });
        }

        /// <summary>계좌 선택 후 예수금·보유·미체결 재조회</summary>
        public static void RequestToLS_T0424Have()
        {
            IBroker b = Broker.Current;
            if (b == null) return;
            b.RequestCash();
            b.RequestHave();
            b.RequestNone();
        }

        /// <summary>지금 대표 시세 거래소: NXT 프리(08:00~09:00)·애프터(15:30~20:00) 시간대는 NXT, 그 밖은 KRX</summary>
        public static string 현재거래소확인()
        {
            TimeSpan t = DateTime.Now.TimeOfDay;
            // Both windows are half-open: 08:00:00 and 15:30:00 give NXT, while 09:00:00 and
            // 20:00:00 give KRX. The day of the week is not checked.
            bool nxt = (t >= new TimeSpan(8, 0, 0) && t < new TimeSpan(9, 0, 0)) || (t >= new TimeSpan(15, 30, 0) && t < new TimeSpan(20, 0, 0));
            return nxt ? "NXT" : "KRX";
        }

        // ───────────────── 실시간 필드 읽기 ─────────────────
        /// <summary>attr 레이아웃이면 필드마다 붙은 속성 1바이트를 걷어낸다. 길이가 모자라면 null</summary>
        public static byte[] StripRealAttrSeparators(ResLayout layout, byte[] raw)
        {
            if (raw == null) return null;
            if (layout == null || !layout.HasAttr) return raw;
            ResBlockDef blk = layout.OutputBlocks.FirstOrDefault();
            if (blk == null) return raw;
            // Raw data must hold the record plus one attribute byte per field; a 14-byte record
            // with 2 fields needs at least 16 raw bytes. Any bytes beyond that are ignored.
            if (raw.Length < blk.RecordSize + blk.Fields.Count) return null;

            byte[] data = new byte[blk.RecordSize];
            int r = 0, w = 0;
            foreach (ResFieldDef f in blk.Fields)
            {
                // After each field the read position skips one extra byte. With fields of 6 and 8
                // bytes, raw bytes 0–5 and 7–14 become data bytes 0–5 and 6–13.
                Array.Copy(raw, r, data, w, f.ByteSize);
                r += f.ByteSize + 1;
                w += f.ByteSize;
            }
            return data;
        }

        /// <summary>출력 블록의 필드 값(대소문자 무시, 앞뒤 공백 제거). 없으면 ""</summary>
        public static string RealGetField(ResLayout layout, byte[] data, string field)
        {
            if (layout == null || data == null) return "";
            // Output blocks are searched before input blocks, and the first block holding the
            // field is used.
            foreach (ResBlockDef blk in layout.OutputBlocks.Concat(layout.InputBlocks))
            {
                if (!blk.FieldMap.TryGetValue(field, out ResFieldDef f)) continue;
                if (f.Offset >= data.Length) return "";
                // A field that runs past the end of the data is cut short instead of rejected.
                int len = Math.Min(f.ByteSize, data.Length - f.Offset);
                // Spaces are trimmed, then trailing NULs, then spaces again, so padding of either
                // kind is removed.
                return System.Text.Encoding.Default.GetString(data, f.Offset, len).Trim().TrimEnd('\0').Trim();
            }
            return "";
        }

        public static long RealGetLong(ResLayout layout, byte[] data, string field)
        {
            // Truncates toward zero and never applies decimal scaling, so 12.9 becomes 12.
            return (long)RealGetDouble(layout, data, field);
        }

        /// <summary>패킷의 숫자 그대로 (소수 자리 미적용: LsBroker 체결은 drate 를 직접 /100 한다).
        /// 소수적용이면 소수 자리가 있는 필드에 점이 없을 때 자리수만큼 나눈다 (지수 IJ_)</summary>
        public static double RealGetDouble(ResLayout layout, byte[] data, string field, bool 소수적용 = false)
        {
            string s = RealGetField(layout, data, field);
            // Empty or unparseable text gives 0, which looks the same as a real zero.
            if (!double.TryParse(s, out double v)) return 0;
            if (!소수적용) return v;
            ResFieldDef f = layout.OutputBlocks.Concat(layout.InputBlocks)
                .Select(b => b.FieldMap.TryGetValue(field, out ResFieldDef x) ? x : null).FirstOrDefault(x => x != null);
            // Scaling applies only when the text has no point. With 2 decimal digits, "265050"
            // becomes 2650.50, while "2650.50" is kept as it is.
            if (f != null && f.DecDigits > 0 && !s.Contains(".")) v /= Math.Pow(10, f.DecDigits);
            return v;
        }

        /// <summary>
        /// Every query is bound to the current client and its TR's .res file. The handlers here
        /// ignore the TR code they receive and read from the cached query fields.
        /// </summary>
        private static RawQuery NewQuery(string tr, Action<string> onData)
        {
            RawQuery q = new RawQuery(client);
            q.ResFileName = RES_DIR + tr + ".res";
            q.ReceiveData += onData;
            return q;
        }
    }
}
