// 대역(stand-in): 유진투자증권 Champion OpenAPI 너머의 유진 서버 — 조회 TR, 실시간 시세와 주문체결통보.
// 시장과 계좌는 LS xingAPI 대역과 같은 StandIn.Market(stubs/Market)에서 온다. 이 파일은 그 상태를 유진 TR/실시간
// 항목 이름으로 옮길 뿐 시장을 따로 갖지 않는다.
// TR 코드와 항목 이름: stpbid, msvctstk, OTD1101U, OTD1102U, OTD3108Q, OTD3205Q, OTD4105Q 와 실시간 S01(1)·S00(21)·RSC(191)은
// 유진 TRAN/Real 서비스 IO 문서(pyEugene catalog) 그대로. OTD4757Q(신용증거금율)는 HEALER 첫 커밋이 이름만 남겨
// 항목(ITEM_COD → CRD_MA_R)은 정한 것이고, 종목 마스터 stjmmst 는 문서에서 찾지 못해 이름과 항목을 정한 것이다.
// 숫자는 문서처럼 소수점 없는 정수 문자열(등락율은 ×100), 금액은 원, 거래대금은 백만원.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn.Market;

namespace AxChampionCommAgentLib
{
    internal sealed class TranReply
    {
        public string TrCode = "";
        public Dictionary<string, string> Single = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<Dictionary<string, string>> Multi = new List<Dictionary<string, string>>();
        public string NextGb = "0", NextKey = "", Msg = "", SubMsg = "";
        public bool IsError;
        public int Length => 30 + Single.Values.Sum(v => v.Length) + Multi.Sum(r => r.Values.Sum(v => v.Length));

        public static TranReply Error(string tr, string msg) => new TranReply { TrCode = tr, IsError = true, Msg = msg };

        public Dictionary<string, string> AddRow()
        {
            var r = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Multi.Add(r);
            return r;
        }
    }

    internal sealed class RealPacket
    {
        public short Pbid;
        public string Key = "";
        public Dictionary<string, string> Items = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public int Length => 30 + Items.Values.Sum(v => v.Length);
    }

    internal static class ChampionServer
    {
        internal const short REAL_HOGA = 1, REAL_TICK = 21, REAL_ORDER = 191;

        private static readonly object _lock = new object();
        private static readonly List<AxChampionCommAgent> _agents = new List<AxChampionCommAgent>();
        private static readonly Dictionary<AxChampionCommAgent, Dictionary<string, int>> _watch = new Dictionary<AxChampionCommAgent, Dictionary<string, int>>();

        static ChampionServer()
        {
            Market.Traded += OnTraded;
            Market.BookChanged += OnBook;
            Market.OrderChanged += OnOrder;
        }

        internal static string AccountNo => Market.AccountNo;

        internal static void Attach(AxChampionCommAgent a) { lock (_lock) _agents.Add(a); }

        internal static void Detach(AxChampionCommAgent a)
        {
            var drop = new List<string>();
            lock (_lock)
            {
                _agents.Remove(a);
                if (_watch.TryGetValue(a, out var w)) { drop.AddRange(w.Keys); _watch.Remove(a); }
            }
            foreach (var code in drop) Market.Unwatch(code);      // Market.Sync 는 _lock 밖에서 (발생기 스레드와 잠금 순서)
        }

        private static AxChampionCommAgent[] Agents() { lock (_lock) return _agents.ToArray(); }

        /// <summary>종목이 실시간에 처음 등록되면 시장 체결 발생기에 알린다 (호가·체결 어느 쪽이든 종목당 한 번)</summary>
        internal static void Watch(AxChampionCommAgent a, string code)
        {
            int n;
            lock (_lock)
            {
                if (!_watch.TryGetValue(a, out var w)) _watch[a] = w = new Dictionary<string, int>();
                w.TryGetValue(code, out n);
                w[code] = n + 1;
            }
            if (n == 0) Market.Watch(code);      // Market.Sync 는 _lock 밖에서 (발생기 스레드와 잠금 순서)
        }

        internal static void Unwatch(AxChampionCommAgent a, string code)
        {
            bool last;
            lock (_lock)
            {
                if (!_watch.TryGetValue(a, out var w) || !w.TryGetValue(code, out int n)) return;
                last = n <= 1;
                if (last) w.Remove(code); else w[code] = n - 1;
            }
            if (last) Market.Unwatch(code);
        }

        // ───────────────── 코드 ─────────────────

        internal static Instrument FindStock(string code)
        {
            var i = Market.Get(ShortCode(code));
            return i != null && !i.IsIndex ? i : null;
        }

        /// <summary>"KR7005930003" / "A005930" / "005930" → "005930"</summary>
        internal static string ShortCode(string code)
        {
            string c = (code ?? "").Trim();
            if (c.Length == 12 && c.StartsWith("KR")) return c.Substring(3, 6);
            if (c.Length == 7 && (c[0] == 'A' || c[0] == 'J' || c[0] == 'Q')) return c.Substring(1);
            return c;
        }

        /// <summary>단축코드 → 표준코드(ISIN): "KR7" + 단축코드 + "00" + 검사숫자</summary>
        internal static string ExpCode(string shcode)
        {
            string body = "KR7" + shcode + "00";
            var digits = new System.Text.StringBuilder();
            foreach (char ch in body) digits.Append(char.IsLetter(ch) ? (ch - 'A' + 10).ToString() : ch.ToString());
            int sum = 0; bool dbl = true;
            for (int i = digits.Length - 1; i >= 0; i--)
            {
                int d = digits[i] - '0';
                if (dbl) { d *= 2; if (d > 9) d -= 9; }
                sum += d; dbl = !dbl;
            }
            return body + ((10 - sum % 10) % 10);
        }

        private static string N(double v) => Math.Round(v).ToString("0", CultureInfo.InvariantCulture);
        private static string N(long v) => v.ToString(CultureInfo.InvariantCulture);
        private static long L(Dictionary<string, string> d, string k) => long.TryParse(Get(d, k), NumberStyles.Any, CultureInfo.InvariantCulture, out long v) ? v : 0;
        private static double D(Dictionary<string, string> d, string k) => double.TryParse(Get(d, k), NumberStyles.Any, CultureInfo.InvariantCulture, out double v) ? v : 0;
        private static string Get(Dictionary<string, string> d, string k) => d.TryGetValue(k, out var v) ? (v ?? "").Trim() : "";

        /// <summary>전일대비부호 1 상한 2 상승 3 보합 4 하한 5 하락</summary>
        private static string Sign(Instrument i, double price) =>
            price >= i.Upper ? "1" : price > i.BasePrice ? "2" : price <= i.Lower ? "4" : price < i.BasePrice ? "5" : "3";

        // ───────────────── TR ─────────────────

        private static readonly HashSet<string> Trs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "stjmmst", "msvctstk", "stpbid", "OTD3205Q", "OTD3108Q", "OTD4105Q", "OTD1101U", "OTD1102U", "OTD4757Q" };

        internal static bool KnowsTran(string tr) => tr != null && Trs.Contains(tr.Trim());

        internal static TranReply Execute(AxChampionCommAgent agent, string tr, Dictionary<string, string> inp, string nextKey, int reqCnt)
        {
            lock (Market.Sync)
            {
                switch (tr.Trim().ToUpperInvariant())
                {
                    case "STJMMST": return JmMaster();
                    case "MSVCTSTK": return Chart(inp);
                    case "STPBID": return HogaSnapshot(inp);
                    case "OTD3205Q": return Deposit(inp);
                    case "OTD3108Q": return Balance(inp);
                    case "OTD4105Q": return OpenOrders(inp);
                    case "OTD1101U": return NewOrder(inp);
                    case "OTD1102U": return ModifyCancel(inp);
                    case "OTD4757Q": return MarginRate(inp);
                }
                return TranReply.Error(tr, "지원하지 않는 TR 입니다.");
            }
        }

        private static TranReply Ok(string tr, string msg = "조회가 완료되었습니다.") => new TranReply { TrCode = tr, Msg = msg };

        private static TranReply CheckAccount(string tr, Dictionary<string, string> inp)
        {
            var a = Market.Account;
            if (Get(inp, "ACNO") != a.No) return TranReply.Error(tr, "계좌번호가 올바르지 않습니다.");
            if (Get(inp, "AC_PWD") != a.Password) return TranReply.Error(tr, "계좌 비밀번호가 일치하지 않습니다.");
            return null;
        }

        /// <summary>stjmmst (정한 이름): 전 종목 마스터 — sCode, sName, cPlaceGubun(1 코스피, 3 코스닥), 기준가·상하한가</summary>
        private static TranReply JmMaster()
        {
            var r = Ok("stjmmst");
            foreach (var i in Market.Stocks)
            {
                var row = r.AddRow();
                row["sCode"] = i.Code;
                row["sName"] = i.Name;
                row["cPlaceGubun"] = i.Gb == "2" ? "3" : "1";
                row["lBPrice"] = N(i.BasePrice);
                row["lULimitPrice"] = N(i.Upper);
                row["lLLimitPrice"] = N(i.Lower);
            }
            r.Single["RECNM"] = N(r.Multi.Count);
            return r;
        }

        /// <summary>msvctstk 주식차트시세: sTerm 1 분 / 2 일 / 3 주 / 4 월 / 6 초, sTick N봉, 최근 봉부터, 다음 조회는 sNxtFlg 1 + sNxtkey</summary>
        private static TranReply Chart(Dictionary<string, string> inp)
        {
            const string tr = "msvctstk";
            var ins = FindStock(Get(inp, "sShcode"));
            if (ins == null) return TranReply.Error(tr, "종목코드를 확인하세요.");
            string term = Get(inp, "sTerm");
            int n = (int)Math.Max(1, L(inp, "sTick"));
            int cnt = (int)L(inp, "sReqcnt");
            if (cnt <= 0 || cnt > 3000) cnt = 3000;
            bool next = Get(inp, "sNxtFlg") == "1";
            string key = Get(inp, "sNxtkey");
            bool todayOnly = Get(inp, "sNowData") == "1";
            DateTime.TryParseExact(Get(inp, "sStrtDate"), "yyyyMMdd", null, DateTimeStyles.None, out DateTime strt);

            var bars = new List<Bar>();      // 최근 봉부터
            if (term == "2" || term == "3" || term == "4")
            {
                var days = Market.DailyBars(ins.Code);
                if (strt != default) days = days.Where(b => b.Time.Date <= strt.Date).ToList();
                List<Bar> agg = term == "2" ? days
                    : days.GroupBy(b => term == "3" ? WeekStart(b.Time) : new DateTime(b.Time.Year, b.Time.Month, 1))
                          .Select(g => Merge(g.ToList(), g.First().Time)).ToList();
                if (term == "2" && n > 1) agg = Chunk(agg, n);
                agg.Reverse();
                bars = agg;
            }
            else if (term == "1" || term == "6")
            {
                bool sec = term == "6";
                foreach (var day in Market.DailyBars(ins.Code).Select(b => b.Time.Date).Reverse())
                {
                    if (todayOnly && day != Market.SessionDay) continue;
                    var mins = Market.MinuteBars(ins.Code, day);
                    List<Bar> dayBars = sec ? Market.HalfMinutes(mins) : Chunk(mins, n);
                    dayBars.Reverse();
                    bars.AddRange(dayBars.Where(b => !next || key.Length == 0 || string.CompareOrdinal(b.Time.ToString("yyyyMMddHHmmss"), key) < 0));
                    if (todayOnly || bars.Count > cnt) break;       // 한 개 더 있으면 다음 조회 있음
                }
            }
            else return TranReply.Error(tr, "조회구분(sTerm)을 확인하세요.");

            if (next && key.Length > 0) bars = bars.Where(b => string.CompareOrdinal(b.Time.ToString("yyyyMMddHHmmss"), key) < 0).ToList();
            var page = bars.Take(cnt).ToList();
            bool more = bars.Count > page.Count;

            var r = Ok(tr);
            bool intraday = term == "1" || term == "6";
            foreach (var b in page)
            {
                var row = r.AddRow();
                row["sDate"] = b.Time.ToString("yyyyMMdd");
                row["sTime"] = intraday ? b.Time.ToString("HHmmss") : "000000";
                row["sOpen"] = N(b.Open); row["sHigh"] = N(b.High); row["sLow"] = N(b.Low); row["sClose"] = N(b.Close);
                row["sVolume"] = N(b.Volume);
                row["sRights"] = "";
            }
            string nkey = more && page.Count > 0 ? page[page.Count - 1].Time.ToString("yyyyMMddHHmmss") : "";
            r.Single["sName"] = ins.Name;
            r.Single["sPrice"] = N(ins.Price);
            r.Single["sSign"] = Sign(ins, ins.Price);
            r.Single["sNkey"] = nkey;
            r.Single["sFcnt"] = N(page.Count);
            r.NextGb = more ? "6" : "0";
            r.NextKey = nkey;
            return r;
        }

        private static DateTime WeekStart(DateTime d) { int dow = (int)d.DayOfWeek; return d.Date.AddDays(dow == 0 ? -6 : -(dow - 1)); }

        private static Bar Merge(List<Bar> g, DateTime time) => new Bar
        {
            Time = time, Open = g[0].Open, Close = g[g.Count - 1].Close, High = g.Max(b => b.High), Low = g.Min(b => b.Low),
            Volume = g.Sum(b => b.Volume), Amount = g.Sum(b => b.Amount)
        };

        /// <summary>N개씩 묶음 (분봉: 시각 = 묶음 마지막 봉이 끝나는 시각)</summary>
        private static List<Bar> Chunk(List<Bar> src, int n)
        {
            if (n <= 1) return src.ToList();
            var res = new List<Bar>();
            for (int i = 0; i < src.Count; i += n)
            {
                var g = src.Skip(i).Take(n).ToList();
                res.Add(Merge(g, g[g.Count - 1].Time));
            }
            return res;
        }

        /// <summary>stpbid 주식 종목 우선호가 (10단계)</summary>
        private static TranReply HogaSnapshot(Dictionary<string, string> inp)
        {
            var ins = FindStock(Get(inp, "sCode"));
            if (ins == null) return TranReply.Error("stpbid", "종목코드를 확인하세요.");
            var r = Ok("stpbid");
            FillBook(r.Single, ins);
            r.Single["lTotOffer"] = r.Single["lTotOfferRest"];
            r.Single["lTotBid"] = r.Single["lTotBidRest"];
            r.Single["lCPrice"] = N(ins.Price);
            r.Single["lLstCPrice"] = N(ins.BasePrice);
            return r;
        }

        private static void FillBook(Dictionary<string, string> d, Instrument ins)
        {
            d["sCode"] = ExpCode(ins.Code);
            d["lTime"] = DateTime.Now.ToString("HHmmss");
            long tOffer = 0, tBid = 0;
            for (int k = 0; k < 10; k++)
            {
                double ask = ins.Ask(k), bid = ins.Bid(k);
                long aq = ask > 0 ? ins.AskQty[k] : 0, bq = bid > 0 ? ins.BidQty[k] : 0;
                d["lOffer" + (k + 1)] = N(ask);
                d["lBid" + (k + 1)] = N(bid);
                d["lOfferRest" + (k + 1)] = N(aq);
                d["lBidRest" + (k + 1)] = N(bq);
                tOffer += aq; tBid += bq;
            }
            d["lTotOfferRest"] = N(tOffer);
            d["lTotBidRest"] = N(tBid);
            d["dongsi_gu"] = "40";          // 접속
        }

        /// <summary>OTD3205Q 위탁 계좌 예수금 현황</summary>
        private static TranReply Deposit(Dictionary<string, string> inp)
        {
            const string tr = "OTD3205Q";
            var bad = CheckAccount(tr, inp);
            if (bad != null) return bad;
            var a = Market.Account;
            var r = Ok(tr);
            r.Single["AC_NM"] = a.Name;
            r.Single["AC_TDA"] = N(a.Cash);
            r.Single["D1_ESTI_DA"] = N(a.Cash);
            r.Single["D2_ESTI_DA"] = N(a.Cash);
            r.Single["MNYO_ABLE_A"] = N(a.OrderableCash);
            r.Single["ORD_ABLE_CSH_A"] = N(a.OrderableCash);
            r.Single["MLN_SUM_A"] = N(a.Holdings.Sum(h => h.Loan));
            return r;
        }

        /// <summary>OTD3108Q 주식 계좌별 잔고 — CRD_TCD 010 보통 / 030 자기융자, 수익률 ERN_R 은 % (소수 8자리)</summary>
        private static TranReply Balance(Dictionary<string, string> inp)
        {
            const string tr = "OTD3108Q";
            var bad = CheckAccount(tr, inp);
            if (bad != null) return bad;
            var a = Market.Account;
            var r = Ok(tr);
            foreach (var h in a.Holdings.Where(x => x.Qty > 0))
            {
                var ins = Market.Get(h.Code);
                double price = ins.Price;
                double book = Math.Round(h.Qty * h.AvgPrice), ev = h.Qty * price;
                var row = r.AddRow();
                row["ITEM_COD"] = "A" + h.Code;
                row["ITEM_NM"] = ins.Name;
                row["CRD_TCD"] = h.Credit ? "030" : "010";
                row["BNS_BAL_Q"] = N(h.Qty);
                row["STL_BAL_Q"] = N(h.Qty);
                row["BNS_ABLE_Q"] = N(a.Sellable(h));
                row["BUY_UPR"] = N(h.AvgPrice);
                row["ACBK_A"] = N(book);
                row["STK_CRPR"] = N(price);
                row["STK_EA"] = N(ev);
                row["EV_PL_A"] = N(ev - book);
                row["ERN_R"] = (book > 0 ? (ev - book) * 100.0 / book : 0).ToString("0.00000000", CultureInfo.InvariantCulture);
                row["LN_DT"] = h.Credit ? h.LoanDate : "";
                row["DUE_DT"] = h.Credit ? h.DueDate : "";
                row["CRD_A"] = N(h.Loan);
            }
            r.Single["AC_TDA"] = N(a.Cash);
            r.Single["ORD_ABLE_CSH"] = N(a.OrderableCash);
            r.Single["RECNM"] = N(r.Multi.Count);
            return r;
        }

        private static string CrdtrCode(Order o) => o.IsCreditBuy ? "030" : o.IsCreditSell ? "330" : "010";

        /// <summary>OTD4105Q 당일 체결/미체결 — SCR_QRY_TCD 01 전체 / 02 미체결, SORT_TURN_IO1CD 1 정순 / 2 역순</summary>
        private static TranReply OpenOrders(Dictionary<string, string> inp)
        {
            const string tr = "OTD4105Q";
            var bad = CheckAccount(tr, inp);
            if (bad != null) return bad;
            var a = Market.Account;
            bool onlyOpen = Get(inp, "SCR_QRY_TCD") != "01";
            string code = Get(inp, "ITEM_COD");
            string side = Get(inp, "BUY_SEL_TR_TCD");
            IEnumerable<Order> q = a.Orders.Where(o => o.Action != OrderAction.Cancel && !o.Rejected && (!onlyOpen || o.Remaining > 0));
            if (code.Length > 0 && code != "%") q = q.Where(o => o.Code == ShortCode(code));
            if (side == "10" || side == "20") q = q.Where(o => o.Buy == (side == "20"));
            q = Get(inp, "SORT_TURN_IO1CD") == "1" ? q.OrderBy(o => o.No) : q.OrderByDescending(o => o.No);
            var r = Ok(tr);
            foreach (var o in q)
            {
                var row = r.AddRow();
                row["ORD_DT"] = o.Time.ToString("yyyyMMdd");
                row["ORD_NO"] = N(o.No);
                row["OORD_NO"] = o.OrgNo > 0 ? N(o.OrgNo) : "";
                row["ITEM_COD"] = "A" + o.Code;
                row["ITEM_ABBR_NM"] = Market.Get(o.Code).Name;
                row["ORD_MDFY_CNCL_TCD"] = o.Action == OrderAction.Modify ? "20" : "10";
                row["ORD_KCD"] = o.IsCreditBuy ? "0040" : o.IsCreditSell ? "0030" : o.Buy ? "0020" : "0010";
                row["ORD_BNS_TCD"] = o.IsMarket ? "020" : "010";
                row["ORD_Q"] = N(o.Qty);
                row["ORD_UPR"] = N(o.Price);
                row["ORD_RQ"] = N(o.Remaining);
                row["CLSN_Q"] = N(o.Filled);
                row["ORD_DTTM"] = o.Time.ToString("HHmmss");
                row["BUY_SEL_TR_TCD"] = o.Buy ? "20" : "10";
                row["CRDTR_TCD"] = CrdtrCode(o);
                row["CLN_DT"] = o.IsCreditBuy ? o.Time.ToString("yyyyMMdd") : o.LoanDate;
                row["TR_MKT_CHOC_TCD"] = "1";
                row["ORD_SCD"] = "010";
            }
            r.Single["AC_NM"] = a.Name;
            r.Single["RECNM"] = N(r.Multi.Count);
            return r;
        }

        /// <summary>OTD1101U 주식 주문 — BUY_SEL_TR_TCD 10 매도/20 매수, ORD_BNS_TCD 010 지정가/020 시장가…, CRDTR_TCD 010 현금/030 신용매수/330 신용매도(개별)/990 신용매도(합산)</summary>
        private static TranReply NewOrder(Dictionary<string, string> inp)
        {
            const string tr = "OTD1101U";
            var bad = CheckAccount(tr, inp);
            if (bad != null) return bad;
            var ins = FindStock(Get(inp, "ITEM_COD"));
            if (ins == null) return TranReply.Error(tr, "종목코드가 올바르지 않습니다.");
            string bs = Get(inp, "BUY_SEL_TR_TCD");
            if (bs != "10" && bs != "20") return TranReply.Error(tr, "매수매도구분을 확인하세요.");
            string bns = Get(inp, "ORD_BNS_TCD");
            string priceType = bns == "020" || bns == "040" || bns == "050" ? "03" : "00";
            string crd = Get(inp, "CRDTR_TCD");
            string credit = "000", loan = "";
            if (crd == "030") credit = "003";
            else if (crd == "330") { credit = "103"; loan = Get(inp, "LN_DT"); }
            else if (crd == "990") credit = "103";          // 합산: 대출일 오래된 것부터 (대역은 첫 신용 슬라이스)
            var res = Market.PlaceOrder(Get(inp, "ACNO"), Get(inp, "AC_PWD"), ins.Code, bs == "20", L(inp, "ORD_Q"),
                D(inp, "STK_BD_ORD_UPR"), priceType, credit, loan, viaApi: true);
            if (!res.Ok) return TranReply.Error(tr, res.Message);
            var r = Ok(tr, res.Message);
            r.Single["ORD_NO"] = N(res.Order.No);
            return r;
        }

        /// <summary>OTD1102U 정정(20)/취소(30) — PAT_ALL_TCD 10 일부 / 20 전부</summary>
        private static TranReply ModifyCancel(Dictionary<string, string> inp)
        {
            const string tr = "OTD1102U";
            var bad = CheckAccount(tr, inp);
            if (bad != null) return bad;
            long org = L(inp, "OORD_NO");
            long qty = Get(inp, "PAT_ALL_TCD") == "20" ? 0 : L(inp, "ORD_Q");
            string kind = Get(inp, "ORD_MDFY_CNCL_TCD");
            OrderResult res;
            if (kind == "20")
            {
                string bns = Get(inp, "ORD_BNS_TCD");
                res = Market.ModifyOrder(Get(inp, "ACNO"), Get(inp, "AC_PWD"), org, qty, D(inp, "STK_BD_ORD_UPR"),
                    bns == "020" || bns == "040" || bns == "050" ? "03" : "00", viaApi: true);
            }
            else if (kind == "30") res = Market.CancelOrder(Get(inp, "ACNO"), Get(inp, "AC_PWD"), org, qty, viaApi: true);
            else return TranReply.Error(tr, "정정취소구분을 확인하세요.");
            if (!res.Ok) return TranReply.Error(tr, res.Message);
            var r = Ok(tr, res.Message);
            r.Single["ORD_NO"] = N(res.Order.No);
            return r;
        }

        /// <summary>OTD4757Q 신용증거금율 (항목 이름은 정한 것: ITEM_COD → CRD_MA_R %, 신용 불가 종목은 100)</summary>
        private static TranReply MarginRate(Dictionary<string, string> inp)
        {
            const string tr = "OTD4757Q";
            if (Get(inp, "ACNO").Length > 0)
            {
                var bad = CheckAccount(tr, inp);
                if (bad != null) return bad;
            }
            var ins = FindStock(Get(inp, "ITEM_COD"));
            if (ins == null) return TranReply.Error(tr, "종목코드를 확인하세요.");
            var r = Ok(tr);
            r.Single["ITEM_COD"] = ins.Code;
            r.Single["ITEM_NM"] = ins.Name;
            // The stub gives every stock the same CRD_MA_R, taken from Account.CreditMarginRate; a
            // live broker sets credit margin rates stock by stock.
            r.Single["CRD_MA_R"] = N(Account.CreditMarginRate * 100);
            return r;
        }

        // ───────────────── 실시간 ─────────────────

        private static void OnBook(Instrument ins)
        {
            if (ins.IsIndex) return;
            RealPacket p = null;
            foreach (var a in Agents())
            {
                if (!a.Subscribed(REAL_HOGA, ins.Code)) continue;
                if (p == null)
                {
                    p = new RealPacket { Pbid = REAL_HOGA, Key = ExpCode(ins.Code) };
                    FillBook(p.Items, ins);
                }
                a.PostReal(p);
            }
        }

        private static void OnTraded(Instrument ins, TradePrint t)
        {
            if (ins.IsIndex) return;
            RealPacket p = null;
            foreach (var a in Agents())
            {
                if (!a.Subscribed(REAL_TICK, ins.Code)) continue;
                if (p == null)
                {
                    var d = ins.Today;
                    double diff = t.Price - ins.BasePrice;
                    p = new RealPacket { Pbid = REAL_TICK, Key = ExpCode(ins.Code) };
                    p.Items["sCode"] = p.Key;
                    p.Items["sName"] = ins.Name;
                    p.Items["cMarketGubun"] = "1";
                    p.Items["lTime"] = t.Time.ToString("HHmmss");
                    p.Items["cPCheck"] = Sign(ins, t.Price);
                    p.Items["lDiff"] = N(Math.Abs(diff));
                    p.Items["lCPrice"] = N(t.Price);
                    p.Items["lOPrice"] = N(d.Open);
                    p.Items["lHPrice"] = N(d.High);
                    p.Items["lLPrice"] = N(d.Low);
                    p.Items["lCurVolume"] = N(t.Volume);
                    p.Items["lVolume"] = N(d.Volume);
                    p.Items["lValue"] = N(d.Amount / 1000000.0);
                    p.Items["lDiffRate"] = N(ins.BasePrice > 0 ? diff * 10000.0 / ins.BasePrice : 0);
                    p.Items["lOffer"] = N(ins.Ask(0));
                    p.Items["lBid"] = N(ins.Bid(0));
                    // Execution strength is always the fixed string 10000 in this stub, whereas a
                    // live tick feed reports a value that changes with trading.
                    p.Items["lCurStrength"] = "10000";
                }
                a.PostReal(p);
            }
        }

        /// <summary>RSC(191) 주식 주문/체결 통보 — ordst 25 접수 / 21 체결 / 22 정정확인 / 23 취소확인 / 24 거부</summary>
        private static void OnOrder(OrderEvent e)
        {
            var o = e.Order;
            var ins = Market.Get(o.Code);
            var p = new RealPacket { Pbid = REAL_ORDER };
            var d = p.Items;
            d["connchk"] = o.ViaApi ? "060" : "010";
            d["type"] = "RSC";
            d["accno"] = e.Account.No;
            d["orderno"] = o.No.ToString("D10");
            d["orgorderno"] = e.Original != null ? e.Original.No.ToString("D10") : o.OrgNo > 0 ? o.OrgNo.ToString("D10") : "";
            d["expcode"] = ExpCode(o.Code);
            d["ordgb"] = ins.Gb == "2" ? "12" : "10";
            d["ordst"] = e.Kind == OrderEventKind.Accepted ? "25" : e.Kind == OrderEventKind.Filled ? "21" : e.Kind == OrderEventKind.Modified ? "22"
                : e.Kind == OrderEventKind.Cancelled ? "23" : "24";
            d["hname"] = ins.Name;
            d["jqty"] = N(e.Kind == OrderEventKind.Filled ? o.Qty : e.Qty);
            d["jprc"] = N(e.Kind == OrderEventKind.Filled ? o.Price : e.Price);
            d["micheqty"] = N(e.Kind == OrderEventKind.Filled ? o.Remaining : e.Kind == OrderEventKind.Accepted && o.Action == OrderAction.New ? o.Qty : 0);
            d["sumprice"] = N(o.Filled * (e.Kind == OrderEventKind.Filled ? e.Price : 0));
            d["jugb"] = o.IsCreditSell ? "03" : o.IsCreditBuy ? "04" : o.Buy ? "02" : "01";
            d["memegb"] = o.IsMarket ? "020" : "010";
            d["ord_cond_tcd"] = "0";
            d["medosu"] = o.Buy ? "2" : "1";
            d["chetime"] = DateTime.Now.ToString("HHmmss") + "00";
            d["cheno"] = e.Kind == OrderEventKind.Filled ? N(e.ExecNo) : "";
            d["cheprice"] = e.Kind == OrderEventKind.Filled ? N(e.Price) : "0";
            d["cheqty"] = e.Kind == OrderEventKind.Filled ? N(e.Qty) : "0";
            d["price"] = N(ins.Price);
            d["exchgbn"] = "1";
            d["rejmsg"] = e.Reason ?? "";           // 정한 항목: 거부 사유 (문서의 RSC 에는 없다)
            foreach (var a in Agents())
            {
                if (!a.LoggedIn || !a.Subscribed(REAL_ORDER, a.UserId.ToUpperInvariant())) continue;
                var pa = new RealPacket { Pbid = REAL_ORDER, Key = a.UserId.ToUpperInvariant(), Items = d };
                a.PostReal(pa);
            }
        }
    }
}
