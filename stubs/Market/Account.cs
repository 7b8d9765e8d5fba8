// 대역(stand-in): LS증권 거래 서버(xingAPI.dll 너머)와 유진 챔피언 서버의 계좌 원장.
// 계좌 하나(현금 1억, 현금 보유 1종목 + 신용 보유 1슬라이스, 미체결 2건), 신규/정정/취소 주문의 검사·접수·체결.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIn.Market
{
    public sealed class Holding
    {
        public string Code;
        public bool Credit;                // 신용(자기융자) 슬라이스
        public string LoanDate = "";       // yyyyMMdd, 현금은 ""
        public string DueDate = "";        // 만기일 yyyyMMdd
        public long Qty;
        public double AvgPrice;
        public long Loan;                  // 신용금액(대출금)
    }

    public enum OrderAction { New, Modify, Cancel }
    public enum OrderEventKind { Accepted, Filled, Modified, Cancelled, Rejected }
    public enum RejectReason { None, Account, Password, Code, Quantity, Price, Cash, Sellable, NoOrder }

    public sealed class Order
    {
        public long No, OrgNo;             // 주문번호, 원주문번호(신규는 0)
        public OrderAction Action;
        public string Code;
        public bool Buy;
        public long Qty;                   // 주문(정정·취소)수량
        public double Price;               // 시장가는 0
        public string PriceType = "00";    // "00" 지정가, "03" 시장가
        public string CreditCode = "000";  // "000" 현금, "003" 융자매수, "101"/"103" 상환매도
        public string LoanDate = "";
        public long Filled, Remaining;
        public double FillPrice;           // 마지막 체결가
        public bool Rejected, ViaApi;
        public DateTime Time;
        public bool IsMarket => PriceType == "03";
        public bool IsCreditBuy => Buy && CreditCode != "000" && CreditCode != "";
        public bool IsCreditSell => !Buy && CreditCode.StartsWith("1");
    }

    public sealed class OrderEvent
    {
        public OrderEventKind Kind;
        public OrderAction Action;
        public Account Account;
        public Order Order;                // 접수/체결/거부된 주문 (정정·취소는 새 주문번호의 기록)
        public Order Original;             // 정정·취소의 원주문
        public long Qty, ExecNo;
        public double Price;
        public string Reason;
    }

    public sealed class OrderResult
    {
        public bool Ok;
        public RejectReason Reason;
        public string Message;
        public Order Order;
    }

    public sealed class Account
    {
        public string No, Password, Name;
        public long Cash;                                  // 예수금
        public List<Holding> Holdings = new List<Holding>();
        public List<Order> Orders = new List<Order>();     // 당일 주문 전부 (정정·취소 기록 포함)
        public const double CreditMarginRate = 0.45;       // 융자매수 증거금율

        internal static double Unit(Order o) => o.IsMarket ? Market.Get(o.Code).Upper : o.Price;

        /// <summary>주문가능현금 = 예수금 - 미체결 매수 주문이 잡고 있는 금액</summary>
        public long OrderableCash => Cash - (long)Orders.Where(o => o.Buy && o.Remaining > 0)
            .Sum(o => o.Remaining * Unit(o) * (o.IsCreditBuy ? CreditMarginRate : 1));

        public Holding FindHolding(string code, bool credit, string loanDate) =>
            Holdings.FirstOrDefault(h => h.Code == code && h.Credit == credit && (!credit || string.IsNullOrEmpty(loanDate) || h.LoanDate == loanDate));

        /// <summary>매도가능수량 = 보유 - 미체결 매도 주문 수량</summary>
        public long Sellable(Holding h) => h == null ? 0 : h.Qty - Orders.Where(o => !o.Buy && o.Remaining > 0 && o.Code == h.Code
            && o.IsCreditSell == h.Credit && (!h.Credit || o.LoanDate == h.LoanDate)).Sum(o => o.Remaining);

        public IEnumerable<Order> OpenOrders => Orders.Where(o => o.Remaining > 0);
    }

    public static partial class Market
    {
        public const string AccountNo = "55501234501", AccountPassword = "0000";
        public static Account Account { get; private set; }
        public static event Action<OrderEvent> OrderChanged;
        private static long _nextOrderNo, _nextExecNo;

        /// <summary>
        /// Every reset rebuilds the same fixed ledger, whereas a real account's balance and
        /// positions come from the broker's records. The ledger has order numbers from 1001 and
        /// execution numbers from 1. It holds 100,000,000 won in cash, one cash holding and one
        /// credit slice borrowed 30 days before the session day. It also has two open limit orders,
        /// priced 5% below and above the current price.
        /// </summary>
        private static void ResetAccount()
        {
            _nextOrderNo = 1001; _nextExecNo = 1;
            var a = new Account { No = AccountNo, Password = AccountPassword, Name = "대역모의", Cash = 100_000_000 };
            a.Holdings.Add(new Holding { Code = "005930", Qty = 100, AvgPrice = 68000 });
            string loan = SessionDay.AddDays(-30).ToString("yyyyMMdd");
            a.Holdings.Add(new Holding { Code = "000660", Credit = true, LoanDate = loan, DueDate = SessionDay.AddDays(120).ToString("yyyyMMdd"), Qty = 20, AvgPrice = 175000, Loan = (long)(20 * 175000 * (1 - Account.CreditMarginRate)) });
            Account = a;
            var naver = Get("035420"); var sam = Get("005930");
            a.Orders.Add(new Order { No = _nextOrderNo++, Code = naver.Code, Buy = true, Qty = 10, Remaining = 10, Price = RoundToTick(naver.Price * 0.95), Time = SessionDay.AddHours(9).AddMinutes(5) });
            a.Orders.Add(new Order { No = _nextOrderNo++, Code = sam.Code, Buy = false, Qty = 30, Remaining = 30, Price = RoundToTick(sam.Price * 1.05), Time = SessionDay.AddHours(9).AddMinutes(7) });
        }

        private static OrderResult Reject(RejectReason r, string msg) => new OrderResult { Reason = r, Message = msg };

        /// <summary>
        /// Only the single account number and password held by Market are accepted, after trimming,
        /// and any other account is rejected, whereas a real broker server checks each of the
        /// client's accounts.
        /// </summary>
        private static OrderResult CheckAccount(string accNo, string pwd, out Account a)
        {
            a = Account;
            if ((accNo ?? "").Trim() != a.No) return Reject(RejectReason.Account, "계좌번호가 올바르지 않습니다.");
            if ((pwd ?? "").Trim() != a.Password) return Reject(RejectReason.Password, "계좌 비밀번호가 일치하지 않습니다.");
            return null;
        }

        private static void Raise(OrderEventKind k, Order o, Order org = null, long qty = 0, double price = 0, long exec = 0, string reason = null) =>
            OrderChanged?.Invoke(new OrderEvent { Kind = k, Action = o.Action, Account = Account, Order = o, Original = org, Qty = qty, Price = price, ExecNo = exec, Reason = reason });

        /// <summary>신규 주문. buy: 매수, priceType "00" 지정가/"03" 시장가, creditCode "000" 현금/"003" 융자매수/"101"·"103" 상환매도(loanDate 대상 대출일)</summary>
        public static OrderResult PlaceOrder(string accNo, string pwd, string code, bool buy, long qty, double price, string priceType = "00", string creditCode = "000", string loanDate = "", bool viaApi = false)
        {
            lock (Sync)
            {
                var bad = CheckAccount(accNo, pwd, out var a);
                if (bad != null) return bad;
                var i = Get(code);
                if (i == null || i.IsIndex) return Reject(RejectReason.Code, "종목코드가 올바르지 않습니다.");
                if (qty <= 0) return Reject(RejectReason.Quantity, "주문수량이 올바르지 않습니다.");
                var o = new Order { Code = i.Code, Buy = buy, Qty = qty, Remaining = qty, Price = priceType == "03" ? 0 : price, PriceType = priceType == "03" ? "03" : "00",
                    CreditCode = string.IsNullOrWhiteSpace(creditCode) ? "000" : creditCode.Trim(), LoanDate = (loanDate ?? "").Trim(), ViaApi = viaApi, Time = DateTime.Now };
                if (!o.IsMarket && (price < i.Lower || price > i.Upper)) return Reject(RejectReason.Price, "주문가격이 상하한가 범위를 벗어났습니다.");
                if (buy)
                {
                    double need = qty * Account.Unit(o) * (o.IsCreditBuy ? Account.CreditMarginRate : 1);
                    if (need > a.OrderableCash) return Reject(RejectReason.Cash, $"주문가능금액이 부족합니다. (주문가능 {a.OrderableCash:#,0}원)");
                }
                else if (qty > a.Sellable(a.FindHolding(i.Code, o.IsCreditSell, o.LoanDate)))
                    return Reject(RejectReason.Sellable, "매도가능수량이 부족합니다.");
                o.No = _nextOrderNo++;
                a.Orders.Add(o);
                Raise(OrderEventKind.Accepted, o, qty: qty, price: o.Price);
                if (!o.IsMarket && !IsOnTick(o.Price))
                {   // 증권사는 받았으나 거래소가 호가단위 위반으로 거부
                    o.Remaining = 0; o.Rejected = true;
                    Raise(OrderEventKind.Rejected, o, qty: qty, price: o.Price, reason: "호가단위 오류로 거래소에서 거부되었습니다.");
                }
                else TryMatch(i, o);
                return new OrderResult { Ok = true, Order = o, Message = buy ? "매수주문이 완료되었습니다." : "매도주문이 완료되었습니다." };
            }
        }

        /// <summary>정정 주문 (qty 0 = 남은 수량 전부)</summary>
        public static OrderResult ModifyOrder(string accNo, string pwd, long orgNo, long qty, double price, string priceType = "00", bool viaApi = false)
        {
            lock (Sync)
            {
                var bad = CheckAccount(accNo, pwd, out var a);
                if (bad != null) return bad;
                var org = a.Orders.FirstOrDefault(x => x.No == orgNo && x.Remaining > 0);
                if (org == null) return Reject(RejectReason.NoOrder, "원주문번호가 존재하지 않거나 정정할 수 없는 주문입니다.");
                if (qty == 0) qty = org.Remaining;
                if (qty < 0 || qty > org.Remaining) return Reject(RejectReason.Quantity, "정정가능수량을 초과하였습니다.");
                var i = Get(org.Code);
                var m = new Order { Action = OrderAction.Modify, OrgNo = org.No, Code = org.Code, Buy = org.Buy, Qty = qty, Remaining = qty, Price = priceType == "03" ? 0 : price,
                    PriceType = priceType == "03" ? "03" : "00", CreditCode = org.CreditCode, LoanDate = org.LoanDate, ViaApi = viaApi, Time = DateTime.Now };
                if (!m.IsMarket && (price < i.Lower || price > i.Upper || !IsOnTick(price))) return Reject(RejectReason.Price, "정정가격이 올바르지 않습니다.");
                if (org.Buy)
                {
                    double extra = qty * (Account.Unit(m) - Account.Unit(org)) * (org.IsCreditBuy ? Account.CreditMarginRate : 1);
                    if (extra > a.OrderableCash) return Reject(RejectReason.Cash, $"주문가능금액이 부족합니다. (주문가능 {a.OrderableCash:#,0}원)");
                }
                m.No = _nextOrderNo++;
                org.Remaining -= qty;
                a.Orders.Add(m);
                Raise(OrderEventKind.Accepted, m, org, qty, m.Price);
                Raise(OrderEventKind.Modified, m, org, qty, m.Price);
                TryMatch(i, m);
                return new OrderResult { Ok = true, Order = m, Message = "정정주문이 완료되었습니다." };
            }
        }

        /// <summary>취소 주문 (qty 0 = 남은 수량 전부)</summary>
        public static OrderResult CancelOrder(string accNo, string pwd, long orgNo, long qty, bool viaApi = false)
        {
            lock (Sync)
            {
                var bad = CheckAccount(accNo, pwd, out var a);
                if (bad != null) return bad;
                var org = a.Orders.FirstOrDefault(x => x.No == orgNo && x.Remaining > 0);
                if (org == null) return Reject(RejectReason.NoOrder, "원주문번호가 존재하지 않거나 취소할 수 없는 주문입니다.");
                if (qty == 0) qty = org.Remaining;
                if (qty < 0 || qty > org.Remaining) return Reject(RejectReason.Quantity, "취소가능수량을 초과하였습니다.");
                var c = new Order { No = _nextOrderNo++, Action = OrderAction.Cancel, OrgNo = org.No, Code = org.Code, Buy = org.Buy, Qty = qty, Price = org.Price,
                    PriceType = org.PriceType, CreditCode = org.CreditCode, LoanDate = org.LoanDate, ViaApi = viaApi, Time = DateTime.Now };
                org.Remaining -= qty;
                a.Orders.Add(c);
                Raise(OrderEventKind.Accepted, c, org, qty, org.Price);
                Raise(OrderEventKind.Cancelled, c, org, qty, org.Price);
                // The cancel is confirmed at once, with no exchange round trip in which a fill
                // could overtake it, as can happen on a real exchange.
                return new OrderResult { Ok = true, Order = c, Message = "취소주문이 완료되었습니다." };
            }
        }

        // 시장가이거나 상대호가에 닿으면 바로 전량 체결 (체결가 = 상대 1호가), 그 체결이 시장에 찍힌다
        private static void TryMatch(Instrument i, Order o)
        {
            // The whole remaining quantity fills at once at the first opposite quote, however
            // little is quoted there. A real exchange instead matches against the queued volume
            // level by level and can leave an order partly filled.
            double ask = i.Ask(0), bid = i.Bid(0);
            double px = o.Buy ? (ask > 0 && (o.IsMarket || o.Price >= ask) ? ask : 0) : (bid > 0 && (o.IsMarket || o.Price <= bid) ? bid : 0);
            if (px <= 0) return;
            long q = o.Remaining;
            Fill(o, px);
            TradeCore(i, px, q, o.Buy);
            FillResting(i, px);
        }

        // 체결가를 가로지르는 미체결 지정가 주문은 주문가로 전량 체결
        private static void FillResting(Instrument i, double tradePrice)
        {
            // A resting limit order crossed by the trade price fills completely at its own price,
            // whereas on a real exchange a resting order fills only against opposite orders that
            // actually reach it.
            foreach (var o in Account.Orders.Where(x => x.Remaining > 0 && x.Code == i.Code && !x.IsMarket
                     && (x.Buy ? x.Price >= tradePrice : x.Price <= tradePrice)).ToList())
                Fill(o, o.Price);
        }

        private static void Fill(Order o, double price)
        {
            var a = Account;
            long q = o.Remaining;
            double amt = q * price;
            o.Filled += q; o.Remaining = 0; o.FillPrice = price;
            if (o.Buy)
            {
                var h = a.FindHolding(o.Code, o.IsCreditBuy, o.IsCreditBuy ? SessionDay.ToString("yyyyMMdd") : "");
                if (h == null)
                {
                    h = new Holding { Code = o.Code, Credit = o.IsCreditBuy };
                    if (h.Credit) { h.LoanDate = SessionDay.ToString("yyyyMMdd"); h.DueDate = SessionDay.AddDays(150).ToString("yyyyMMdd"); }
                    a.Holdings.Add(h);
                }
                h.AvgPrice = (h.AvgPrice * h.Qty + amt) / (h.Qty + q);
                h.Qty += q;
                if (h.Credit) { long margin = (long)Math.Round(amt * Account.CreditMarginRate); h.Loan += (long)amt - margin; a.Cash -= margin; }
                else a.Cash -= (long)amt;
            }
            else
            {
                var h = a.FindHolding(o.Code, o.IsCreditSell, o.LoanDate);
                long repay = h == null || h.Qty == 0 ? 0 : h.Loan * Math.Min(q, h.Qty) / h.Qty;
                if (h != null)
                {
                    h.Qty -= Math.Min(q, h.Qty); h.Loan -= repay;
                    if (h.Qty == 0) a.Holdings.Remove(h);
                }
                a.Cash += (long)amt - repay;
            }
            Raise(OrderEventKind.Filled, o, o.OrgNo > 0 ? a.Orders.FirstOrDefault(x => x.No == o.OrgNo) : null, q, price, _nextExecNo++);
        }
    }
}
