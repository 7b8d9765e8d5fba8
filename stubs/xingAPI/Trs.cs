// 대역(stand-in): LS 거래 서버가 xingAPI.dll 을 거쳐 주는 TR 답 — 여기서는 LS 서버에 닿을 수 없다.
// 다루는 TR: t8410 t8412 t8419 t8418 t8436 t8407 CSPAQ22200 t0424 t0425 CSPAT00600 CSPAT00700 CSPAT00800.
// 값은 모두 StandIn.Market 의 시장·계좌 상태에서 계산한다.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn.Market;

namespace XingApiStandIn
{
    internal sealed class Reply
    {
        public Dictionary<string, List<Row>> Data;     // null: 데이터 없이 메시지만
        public string Code = "00000", Message = "조회가 완료되었습니다.";
        public bool SystemError, Next;
        public string ContKey = "";
        public Reply Add(string block, params Row[] rows) { (Data ?? (Data = new Dictionary<string, List<Row>>()))[block] = rows.ToList(); return this; }
        public Reply Add(string block, List<Row> rows) { (Data ?? (Data = new Dictionary<string, List<Row>>()))[block] = rows; return this; }
        public static Reply Error(string code, string msg, bool sys = false) => new Reply { Code = code, Message = msg, SystemError = sys };
    }

    internal static class Trs
    {
        public static Reply Handle(Layout layout, Dictionary<string, string> q, bool next)
        {
            lock (Market.Sync)
            {
                switch (layout.Tr)
                {
                    case "t8410": return Daily(layout.Tr, q, false);
                    case "t8419": return Daily(layout.Tr, q, true);
                    case "t8412": return Minutes(layout.Tr, q, false);
                    case "t8418": return Minutes(layout.Tr, q, true);
                    case "t8436": return Master(q);
                    case "t8407": return MultiPrice(q);
                    case "CSPAQ22200": return Cash(q);
                    case "t0424": return Holdings(q);
                    case "t0425": return Orders(q);
                    case "CSPAT00600": return NewOrder(q);
                    case "CSPAT00700": return ModifyOrder(q);
                    case "CSPAT00800": return CancelOrder(q);
                }
                // Any TR not in the switch above gets a system error in this stub, while the real
                // server answers many more TRs.
                return Reply.Error("09999", layout.Tr + " 는 이 대역이 다루지 않는 TR 입니다.", true);
            }
        }

        private static string G(Dictionary<string, string> q, string k) => q.TryGetValue(k, out var v) ? v : "";
        private static int I(Dictionary<string, string> q, string k) { int.TryParse(G(q, k), out int v); return v; }
        private static DateTime? D(string s) => DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : (DateTime?)null;
        private static string Ymd(DateTime d) => d.ToString("yyyyMMdd");
        private static string Sign(double p, double prev, Instrument i) =>
            !i.IsIndex && p >= i.Upper && prev == i.BasePrice ? "1" : !i.IsIndex && p <= i.Lower && prev == i.BasePrice ? "4" : p > prev ? "2" : p < prev ? "5" : "3";
        private static int Count(int qrycnt) => qrycnt <= 0 ? 500 : Math.Min(qrycnt, 2000);

        // ---------------- 차트 ----------------
        // t8410 (종목) / t8419 (지수) 일·주·월봉: edate(또는 연속 cts_date)까지, sdate 부터, 최근 qrycnt 개, 오래된 것부터
        private static Reply Daily(string tr, Dictionary<string, string> q, bool index)
        {
            var i = Market.Get(G(q, "shcode"));
            if (i == null || i.IsIndex != index) return Reply.Error("01009", "종목(업종)코드가 올바르지 않습니다.", true);
            var days = i.Days;
            string gubun = G(q, "gubun");
            var bars = gubun == "3" ? Group(days, d => d.AddDays(-(((int)d.DayOfWeek + 6) % 7)))
                     : gubun == "4" ? Group(days, d => new DateTime(d.Year, d.Month, 1))
                     : days.Select(b => b.Copy()).ToList();
            var prevClose = new Dictionary<Bar, double>();
            for (int k = 0; k < bars.Count; k++) prevClose[bars[k]] = k > 0 ? bars[k - 1].Close : bars[k].Open;
            DateTime hi = D(G(q, "cts_date")) ?? D(G(q, "edate")) ?? DateTime.MaxValue, lo = D(G(q, "sdate")) ?? DateTime.MinValue;
            var sel = bars.Where(b => b.Time <= hi && b.Time >= lo).ToList();
            int n = Count(I(q, "qrycnt"));
            string cts = sel.Count > n ? Ymd(sel[sel.Count - n - 1].Time) : "";
            sel = sel.Skip(Math.Max(0, sel.Count - n)).ToList();
            var t = i.Today;
            var rows = sel.Select(b => new Row { ["date"] = Ymd(b.Time), ["open"] = b.Open, ["high"] = b.High, ["low"] = b.Low, ["close"] = b.Close,
                ["jdiff_vol"] = b.Volume, ["value"] = b.Amount / 1e6, ["sign"] = Sign(b.Close, prevClose[b], i) }).ToList();
            return new Reply { Next = cts != "", ContKey = cts }
                .Add(tr + "OutBlock", new Row { ["shcode"] = i.Code, ["jiclose"] = i.BasePrice, ["disiga"] = t.Open, ["dihigh"] = t.High, ["dilow"] = t.Low,
                    ["diclose"] = i.Price, ["highend"] = index ? 0 : i.Upper, ["lowend"] = index ? 0 : i.Lower, ["cts_date"] = cts, ["rec_count"] = rows.Count })
                .Add(tr + "OutBlock1", rows);
        }

        private static List<Bar> Group(List<Bar> days, Func<DateTime, DateTime> key) =>
            days.GroupBy(b => key(b.Time)).Select(g => new Bar { Time = g.Last().Time, Open = g.First().Open, High = g.Max(b => b.High), Low = g.Min(b => b.Low),
                Close = g.Last().Close, Volume = g.Sum(b => b.Volume), Amount = g.Sum(b => b.Amount) }).ToList();

        // t8412 (종목) / t8418 (지수) N분봉 (ncnt 0 = 30초봉): edate(또는 연속 cts_date+cts_time)부터 거슬러 영업일마다, sdate 까지, 최근 qrycnt 개
        private static Reply Minutes(string tr, Dictionary<string, string> q, bool index)
        {
            var i = Market.Get(G(q, "shcode"));
            if (i == null || i.IsIndex != index) return Reply.Error("01009", "종목(업종)코드가 올바르지 않습니다.", true);
            int ncnt = I(q, "ncnt"), n = Count(I(q, "qrycnt")), nday = I(q, "nday");
            DateTime? cd = D(G(q, "cts_date"));
            DateTime bound = DateTime.MaxValue;
            if (cd != null && DateTime.TryParseExact(G(q, "cts_time").PadRight(6, '0').Substring(0, 6), "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var ct))
                bound = cd.Value + ct.TimeOfDay;
            DateTime hi = cd ?? D(G(q, "edate")) ?? Market.SessionDay, lo = D(G(q, "sdate")) ?? DateTime.MinValue;
            var got = new List<Bar>();   // 오래된 것부터
            int daysUsed = 0;
            foreach (var day in i.Days.Select(b => b.Time).Where(d => d <= hi && d >= lo).Reverse())
            {
                if (got.Count > n || (nday > 0 && daysUsed >= nday)) break;
                daysUsed++;
                var one = Market.MinuteBars(i.Code, day);
                int close = one.Count > 390 ? int.MaxValue : 390;   // 15:30 에 닫힌 날은 마지막 묶음이 15:30 에 끝난다
                var agg = (ncnt <= 0 ? Market.HalfMinutes(one) : one.GroupBy(b => (int)((b.Time - day.AddHours(9)).TotalMinutes - 1) / ncnt)
                    .Select(g => new Bar { Time = day.AddHours(9).AddMinutes(Math.Min(close, (g.Key + 1) * ncnt)), Open = g.First().Open, High = g.Max(b => b.High),
                        Low = g.Min(b => b.Low), Close = g.Last().Close, Volume = g.Sum(b => b.Volume), Amount = g.Sum(b => b.Amount) }).ToList())
                    .Where(b => b.Time <= bound).ToList();
                got.InsertRange(0, agg);
            }
            string ctsDate = "", ctsTime = "";
            if (got.Count > n) { var c = got[got.Count - n - 1]; ctsDate = Ymd(c.Time); ctsTime = c.Time.ToString("HHmmss"); }
            got = got.Skip(Math.Max(0, got.Count - n)).ToList();
            var t = i.Today;
            var rows = got.Select((b, k) => new Row { ["date"] = Ymd(b.Time), ["time"] = b.Time.ToString("HHmmss"), ["open"] = b.Open, ["high"] = b.High, ["low"] = b.Low,
                ["close"] = b.Close, ["jdiff_vol"] = b.Volume, ["value"] = b.Amount / 1e6, ["sign"] = Sign(b.Close, k > 0 ? got[k - 1].Close : b.Open, i) }).ToList();
            // Session start and end are fixed at 09:00 and 15:30 in this stub rather than taken
            // from the day's actual trading hours.
            return new Reply { Next = ctsDate != "", ContKey = ctsDate + ctsTime }
                .Add(tr + "OutBlock", new Row { ["shcode"] = i.Code, ["jiclose"] = i.BasePrice, ["disiga"] = t.Open, ["dihigh"] = t.High, ["dilow"] = t.Low, ["diclose"] = i.Price,
                    ["highend"] = i.Upper, ["lowend"] = i.Lower, ["cts_date"] = ctsDate, ["cts_time"] = ctsTime, ["s_time"] = "090000", ["e_time"] = "153000", ["rec_count"] = rows.Count })
                .Add(tr + "OutBlock1", rows);
        }

        // t8436 종목 마스터 (gubun 0 전체, 1 코스피, 2 코스닥)
        private static Reply Master(Dictionary<string, string> q)
        {
            string g = G(q, "gubun");
            // expcode is built with a fixed final digit 0, so it is generally not a valid ISIN,
            // whose last character is a check digit. etfgubun is always 0 and memedan always 00001
            // whatever the instrument.
            var rows = Market.Stocks.Where(s => g == "1" || g == "2" ? s.Gb == g : true).Select(s => new Row { ["hname"] = s.Name, ["shcode"] = s.Code,
                ["expcode"] = "KR7" + s.Code + "000", ["etfgubun"] = "0", ["uplmtprice"] = s.Upper, ["dnlmtprice"] = s.Lower, ["jnilclose"] = s.BasePrice,
                ["memedan"] = "00001", ["recprice"] = s.BasePrice, ["gubun"] = s.Gb }).ToList();
            return new Reply().Add("t8436OutBlock", rows);
        }

        // t8407 다종목 현재가: shcode 에 6자리 코드 nrec 개를 이어 붙인다. diff 는 등락율(%)
        private static Reply MultiPrice(Dictionary<string, string> q)
        {
            string s = G(q, "shcode");
            var rows = new List<Row>();
            for (int k = 0; k < Math.Min(I(q, "nrec"), s.Length / 6); k++)
            {
                var i = Market.Get(s.Substring(k * 6, 6));
                if (i == null || i.IsIndex) continue;
                var t = i.Today;
                rows.Add(new Row { ["shcode"] = i.Code, ["hname"] = i.Name, ["price"] = i.Price, ["sign"] = Sign(i.Price, i.BasePrice, i), ["change"] = Math.Abs(i.Price - i.BasePrice),
                    ["diff"] = Math.Round((i.Price - i.BasePrice) / i.BasePrice * 100, 2), ["volume"] = t.Volume, ["open"] = t.Open, ["high"] = t.High, ["low"] = t.Low,
                    ["value"] = t.Amount / 1e6, ["jnilclose"] = i.BasePrice, ["uplmtprice"] = i.Upper, ["dnlmtprice"] = i.Lower });
            }
            return new Reply().Add("t8407OutBlock1", rows);
        }

        // ---------------- 계좌 ----------------
        private static Reply CheckAccount(string acc, string pwd)
        {
            var a = Market.Account;
            if (acc.Trim() != a.No) return Reply.Error("01901", "계좌번호가 올바르지 않습니다.", true);
            if (pwd.Trim() != a.Password) return Reply.Error("01796", "계좌 비밀번호가 일치하지 않습니다.", true);
            return null;
        }

        private static Reply Cash(Dictionary<string, string> q)
        {
            var bad = CheckAccount(G(q, "AcntNo"), G(q, "Pwd"));
            if (bad != null) return bad;
            var a = Market.Account;
            long able = a.OrderableCash;
            // The branch name is fixed here, and deposit, D+2 deposit and the three orderable
            // amounts each repeat one account value, whereas on a real account they can differ
            // through pending settlement and margin.
            return new Reply().Add("CSPAQ22200OutBlock1", new Row { ["RecCnt"] = 1, ["AcntNo"] = a.No, ["BalCreTp"] = G(q, "BalCreTp") })
                .Add("CSPAQ22200OutBlock2", new Row { ["RecCnt"] = 1, ["BrnNm"] = "대역지점", ["AcntNm"] = a.Name, ["MnyOrdAbleAmt"] = able,
                    ["MgnRat100pctOrdAbleAmt"] = able, ["Dps"] = a.Cash, ["D2Dps"] = a.Cash, ["RcvblUablOrdAbleAmt"] = able });
        }

        private static Reply Holdings(Dictionary<string, string> q)
        {
            var bad = CheckAccount(G(q, "accno"), G(q, "passwd"));
            if (bad != null) return bad;
            var a = Market.Account;
            var rows = new List<Row>();
            double tm = 0, ta = 0, loans = 0;
            foreach (var h in a.Holdings)
            {
                var i = Market.Get(h.Code);
                double mamt = Math.Round(h.Qty * h.AvgPrice), app = h.Qty * i.Price;
                tm += mamt; ta += app; loans += h.Loan;
                rows.Add(new Row { ["expcode"] = h.Code, ["jangb"] = h.Credit ? "자기융자" : "현금", ["janqty"] = h.Qty, ["mdposqt"] = a.Sellable(h), ["pamt"] = h.AvgPrice,
                    ["mamt"] = mamt, ["sinamt"] = h.Loan, ["lastdt"] = h.DueDate, ["loandt"] = h.LoanDate, ["hname"] = i.Name, ["price"] = i.Price,
                    ["appamt"] = app, ["dtsunik"] = app - mamt, ["sunikrt"] = mamt > 0 ? (app - mamt) / mamt * 100 : 0 });
            }
            return new Reply().Add("t0424OutBlock", new Row { ["sunamt"] = a.Cash + ta - loans, ["mamt"] = tm, ["sunamt1"] = a.Cash, ["cts_expcode"] = "", ["tappamt"] = ta, ["tdtsunik"] = ta - tm })
                .Add("t0424OutBlock1", rows);
        }

        private static Reply Orders(Dictionary<string, string> q)
        {
            var bad = CheckAccount(G(q, "accno"), G(q, "passwd"));
            if (bad != null) return bad;
            string code = G(q, "expcode"), che = G(q, "chegb"), side = G(q, "medosu");
            var list = Market.Account.Orders.Where(o => (code == "" || o.Code == code) && (side == "1" ? !o.Buy : side == "2" ? o.Buy : true)
                && (che == "1" ? o.Filled > 0 : che == "2" ? o.Remaining > 0 : true)).ToList();
            list = G(q, "sortgb") == "2" ? list.OrderBy(o => o.No).ToList() : list.OrderByDescending(o => o.No).ToList();
            var rows = list.Select(o => new Row { ["ordno"] = o.No, ["expcode"] = o.Code, ["medosu"] = o.Buy ? "매수" : "매도", ["qty"] = o.Qty, ["price"] = o.Price,
                ["cheqty"] = o.Filled, ["cheprice"] = o.FillPrice, ["ordrem"] = o.Remaining, ["orgordno"] = o.OrgNo, ["ordtime"] = o.Time.ToString("HHmmssff"),
                ["status"] = o.Rejected ? "거부" : o.Action == OrderAction.Cancel ? "취소확인" : o.Action == OrderAction.Modify && o.Filled == 0 ? "정정확인" : o.Remaining == 0 && o.Filled > 0 ? "체결" : "접수",
                ["hogagb"] = o.PriceType, ["singb"] = o.CreditCode, ["loandt"] = o.LoanDate, ["exchname"] = "KRX" }).ToList();
            return new Reply().Add("t0425OutBlock", new Row { ["tqty"] = list.Sum(o => o.Qty), ["tcheqty"] = list.Sum(o => o.Filled), ["tordrem"] = list.Sum(o => o.Remaining),
                ["tamt"] = list.Sum(o => o.Qty * o.Price), ["cts_ordno"] = "" }).Add("t0425OutBlock1", rows);
        }

        // ---------------- 주문 ----------------
        private static string RejectCode(RejectReason r)
        {
            switch (r)
            {
                case RejectReason.Account: return "01901";
                case RejectReason.Password: return "01796";
                case RejectReason.Code: return "01009";
                case RejectReason.Quantity: return "02255";
                case RejectReason.Price: return "02607";
                case RejectReason.Cash: return "02714";
                case RejectReason.Sellable: return "02705";
                case RejectReason.NoOrder: return "02252";
                default: return "09999";
            }
        }

        private static string Code(string isuNo) { isuNo = isuNo.Trim(); return isuNo.StartsWith("A") ? isuNo.Substring(1) : isuNo; }
        private static double Num(Dictionary<string, string> q, string k) { double.TryParse(G(q, k), NumberStyles.Float, CultureInfo.InvariantCulture, out double v); return v; }

        private static Reply OrderReply(string tr, Dictionary<string, string> q, OrderResult r, string okCode)
        {
            if (!r.Ok) return Reply.Error(RejectCode(r.Reason), r.Message);
            var o = r.Order; var i = Market.Get(o.Code);
            var echo = new Row { ["RecCnt"] = 1 };
            foreach (var kv in q) echo[kv.Key] = kv.Value;
            return new Reply { Code = okCode, Message = r.Message }.Add(tr + "OutBlock1", echo)
                .Add(tr + "OutBlock2", new Row { ["RecCnt"] = 1, ["OrdNo"] = o.No, ["PrntOrdNo"] = o.OrgNo, ["OrdTime"] = o.Time.ToString("HHmmssfff"),
                    ["OrdMktCode"] = i.Gb == "1" ? "10" : "20", ["ShtnIsuNo"] = "A" + o.Code, ["OrdAmt"] = o.Qty * o.Price, ["AcntNm"] = Market.Account.Name, ["IsuNm"] = i.Name });
        }

        private static Reply NewOrder(Dictionary<string, string> q)
        {
            string bns = G(q, "BnsTpCode");
            if (bns != "1" && bns != "2") return Reply.Error("02701", "매매구분이 올바르지 않습니다.");
            var r = Market.PlaceOrder(G(q, "AcntNo"), G(q, "InptPwd"), Code(G(q, "IsuNo")), bns == "2", (long)Num(q, "OrdQty"), Num(q, "OrdPrc"),
                G(q, "OrdprcPtnCode"), G(q, "MgntrnCode"), G(q, "LoanDt"), viaApi: true);
            return OrderReply("CSPAT00600", q, r, bns == "2" ? "00040" : "00039");
        }

        private static Reply ModifyOrder(Dictionary<string, string> q)
        {
            var r = Market.ModifyOrder(G(q, "AcntNo"), G(q, "InptPwd"), (long)Num(q, "OrgOrdNo"), (long)Num(q, "OrdQty"), Num(q, "OrdPrc"), G(q, "OrdprcPtnCode"), viaApi: true);
            return OrderReply("CSPAT00700", q, r, "00132");
        }

        private static Reply CancelOrder(Dictionary<string, string> q)
        {
            var r = Market.CancelOrder(G(q, "AcntNo"), G(q, "InptPwd"), (long)Num(q, "OrgOrdNo"), (long)Num(q, "OrdQty"), viaApi: true);
            return OrderReply("CSPAT00800", q, r, "00156");
        }
    }
}
