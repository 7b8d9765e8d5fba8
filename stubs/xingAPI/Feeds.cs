// 대역(stand-in): LS 거래 서버가 xingAPI.dll 을 거쳐 보내는 실시간 — 여기서는 LS 서버에 닿을 수 없다.
// StandIn.Market 의 사건을 실시간 TR 로 옮긴다: 체결 S3_/K3_/NS3/US3, 호가 H1_/HA_/NH1/UH1, VI_, 지수 IJ_, 주문 SC0~SC4.
// 실시간 패킷의 실수 필드(drate, 지수)는 점 없이 자릿수만 보낸다: 등락율 6.2 의 -1.43% 는 "-143" (HEALER LsBroker 가 /100 한다).
using System;
using System.Linq;
using StandIn.Market;

namespace XingApiStandIn
{
    internal static class Feeds
    {
        private static bool _hooked;
        private static long _line;

        public static void Hook()
        {
            lock (Market.Sync)
            {
                if (_hooked) return;
                _hooked = true;
                Market.Traded += OnTrade;
                Market.BookChanged += OnBook;
                Market.ViChanged += OnVi;
                Market.IndexTicked += OnIndex;
                Market.OrderChanged += OnOrder;
            }
        }

        private static string Now => DateTime.Now.ToString("HHmmss");
        private static string Sign(Instrument i) => !i.IsIndex && i.Price >= i.Upper ? "1" : !i.IsIndex && i.Price <= i.Lower ? "4" : i.Price > i.BasePrice ? "2" : i.Price < i.BasePrice ? "5" : "3";
        private static double Rate(Instrument i) => i.BasePrice > 0 ? Math.Round((i.Price - i.BasePrice) / i.BasePrice * 100, 2) : 0;

        private static void OnTrade(Instrument i, TradePrint t)
        {
            Row Make(string exch)
            {
                var d = i.Today;
                return new Row { ["chetime"] = t.Time.ToString("HHmmss"), ["sign"] = Sign(i), ["change"] = Math.Abs(i.Price - i.BasePrice), ["drate"] = Rate(i), ["price"] = i.Price,
                    ["opentime"] = "090000", ["open"] = d.Open, ["high"] = d.High, ["low"] = d.Low, ["cgubun"] = t.BuySide ? "+" : "-", ["cvolume"] = t.Volume,
                    ["volume"] = d.Volume, ["value"] = d.Amount / 1e6, ["offerho"] = i.Ask(0), ["bidho"] = i.Bid(0), ["status"] = "00",
                    ["jnilvolume"] = i.Days[i.Days.Count - 2].Volume, ["shcode"] = i.Code, ["exchname"] = exch };
            }
            // Each trade is posted on all three feeds with the same price and volume: the KRX
            // feed, the NXT feed (code with an N prefix) and the unified feed (code with a U
            // prefix). A live market differs, since its NXT feed carries only trades made on NXT.
            Etk.PostReal(i.Gb == "1" ? "S3_" : "K3_", i.Code, l => l.Encode(l.Outputs.First(), Make("KRX"), true));
            Etk.PostReal("NS3", "N" + i.Code, l => l.Encode(l.Outputs.First(), Make("NXT"), true));
            Etk.PostReal("US3", "U" + i.Code, l => l.Encode(l.Outputs.First(), Make("KRX"), true));
        }

        private static void OnBook(Instrument i)
        {
            Row Book(params string[] prefixes)
            {
                var r = new Row { ["hotime"] = Now, ["shcode"] = i.Code, ["donsigubun"] = "0", ["krx_donsigubun"] = "0", ["nxt_donsigubun"] = "0", ["alloc_gubun"] = "0" };
                for (int k = 0; k < 10; k++)
                {
                    r["offerho" + (k + 1)] = i.Ask(k);
                    r["bidho" + (k + 1)] = i.Bid(k);
                    foreach (var p in prefixes)
                    {   // NXT 잔량은 KRX 의 1/5, 통합은 둘의 합
                        double f = p == "nxt_" ? 0.2 : p == "unt_" ? 1.2 : 1;
                        r[p + "offerrem" + (k + 1)] = Math.Floor(i.AskQty[k] * f);
                        r[p + "bidrem" + (k + 1)] = Math.Floor(i.BidQty[k] * f);
                        r[p + "totofferrem"] = (r.TryGetValue(p + "totofferrem", out var a) ? (double)a : 0) + Math.Floor(i.AskQty[k] * f);
                        r[p + "totbidrem"] = (r.TryGetValue(p + "totbidrem", out var b) ? (double)b : 0) + Math.Floor(i.BidQty[k] * f);
                    }
                }
                return r;
            }
            Etk.PostReal(i.Gb == "1" ? "H1_" : "HA_", i.Code, l => l.Encode(l.Outputs.First(), Book("")));
            Etk.PostReal("NH1", "N" + i.Code, l => l.Encode(l.Outputs.First(), Book("")));
            Etk.PostReal("UH1", "U" + i.Code, l => l.Encode(l.Outputs.First(), Book("krx_", "nxt_", "unt_")));
        }

        private static void OnVi(Instrument i) =>
            Etk.PostReal("VI_", i.Code, l => l.Encode(l.Outputs.First(), new Row { ["vi_gubun"] = i.ViActive ? "1" : "0", ["svi_recprice"] = i.ViRef,
                ["vi_trgprice"] = i.ViActive ? i.ViTrigger : 0, ["shcode"] = i.Code, ["ref_shcode"] = i.Code, ["time"] = Now, ["exchname"] = "KRX" }));

        private static void OnIndex(Instrument i)
        {
            var d = i.Today;
            Etk.PostReal("IJ_", i.Code, l => l.Encode(l.Outputs.First(), new Row { ["time"] = Now, ["jisu"] = i.Price, ["sign"] = Sign(i), ["change"] = Math.Abs(i.Price - i.BasePrice),
                ["drate"] = Rate(i), ["volume"] = d.Volume, ["value"] = d.Amount / 1e6, ["openjisu"] = d.Open, ["highjisu"] = d.High, ["lowjisu"] = d.Low, ["upcode"] = i.Code }, true));
        }

        // 주문 사건 → SC0 접수 / SC1 체결 / SC2 정정확인 / SC3 취소확인 / SC4 거부
        private static void OnOrder(OrderEvent e)
        {
            var o = e.Order; var i = Market.Get(o.Code);
            var r = new Row { ["lineseq"] = ++_line, ["accno"] = e.Account.No, ["ordno"] = o.No, ["orgordno"] = o.OrgNo, ["bnstp"] = o.Buy ? "2" : "1",
                ["Isunm"] = i.Name, ["hname"] = i.Name };
            string tr;
            switch (e.Kind)
            {
                case OrderEventKind.Accepted:
                    tr = "SC0";
                    r["trcode"] = e.Action == OrderAction.New ? (o.IsMarket ? "SONAT003" : "SONAT000") : e.Action == OrderAction.Modify ? "SONAT001" : "SONAT002";
                    r["tongsingb"] = o.ViaApi ? "41" : "00";   // 41: API 주문 (앱이 송신 전에 이미 차감)
                    r["shtcode"] = "A" + o.Code; r["ordqty"] = e.Qty; r["ordprice"] = e.Price; r["etfhogagb"] = o.PriceType;
                    r["singb"] = o.CreditCode; r["loandt"] = o.LoanDate; r["ordtime"] = o.Time.ToString("HHmmssfff"); r["exchname"] = "KRX";
                    break;
                case OrderEventKind.Filled:
                    tr = "SC1";
                    r["execno"] = e.ExecNo; r["ordqty"] = o.Qty; r["ordprc"] = o.Price; r["execqty"] = e.Qty; r["execprc"] = e.Price;
                    r["ordprcptncode"] = o.PriceType; r["shtnIsuno"] = "A" + o.Code; r["mgntrncode"] = o.CreditCode;
                    r["Loandt"] = o.IsCreditBuy ? Market.SessionDay.ToString("yyyyMMdd") : o.LoanDate;
                    r["exectime"] = DateTime.Now.ToString("HHmmssfff"); r["ordablemny"] = e.Account.OrderableCash;
                    break;
                case OrderEventKind.Modified:
                    tr = "SC2";
                    r["shtnIsuno"] = "A" + o.Code; r["mdfycnfqty"] = e.Qty; r["mdfycnfprc"] = e.Price; r["ordprcptncode"] = o.PriceType;
                    break;
                case OrderEventKind.Cancelled:
                    tr = "SC3";
                    r["shtnIsuno"] = "A" + o.Code; r["canccnfqty"] = e.Qty; r["ordprc"] = e.Price;
                    break;
                default:
                    tr = "SC4";
                    r["orgordno"] = o.No;   // 거부된 주문 자체
                    r["isuno"] = "A" + o.Code; r["rjtqty"] = e.Qty; r["ordprc"] = e.Price; r["mgntrncode"] = o.CreditCode; r["Loandt"] = o.LoanDate;
                    r["trcode"] = o.Action == OrderAction.New ? "SONAT000" : o.Action == OrderAction.Modify ? "SONAT001" : "SONAT002"; r["rjtrsn"] = e.Reason;
                    break;
            }
            Etk.PostReal(tr, "", l => l.Encode(l.Outputs.First(), r));
        }
    }
}
