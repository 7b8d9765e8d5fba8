// 대역(stand-in): LS증권 거래 서버(xingAPI.dll 너머)와 유진 챔피언 서버가 보여 주는 시장.
// 종목 12개와 지수 2개, 종목코드로 씨앗을 정한 결정적 일봉(약 3년)·분봉(09:00-15:30), 기준가/상·하한가,
// 현재가와 10단계 호가, 구독된 종목의 1초 체결 발생기, 그리고 테스트가 부르는 Trade(code, price, volume).
// 시계는 하나(Now = 이 PC 의 시각): 당일 분봉은 그 시각의 분까지 있고(대역 시장은 15:30 뒤에도 돈다) 체결은 그 시각을 싣는다.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace StandIn.Market
{
    public sealed class Bar
    {
        public DateTime Time;              // 일봉: 날짜, 분봉: 봉이 끝나는 시각
        public double Open, High, Low, Close;
        public long Volume;
        public double Amount;              // 거래대금(원)
        public Bar Copy() => (Bar)MemberwiseClone();
    }

    public sealed class TradePrint
    {
        public DateTime Time;
        public double Price;
        public long Volume;
        public bool BuySide;               // 매수 체결(매도호가에 닿음)
    }

    public sealed class Instrument
    {
        public string Code, Name;
        public string Gb;                  // "1" 코스피, "2" 코스닥 (지수: 001 → "1", 301 → "2")
        public bool IsIndex;
        public double BasePrice, Upper, Lower;   // 기준가(전일종가), 상한가, 하한가
        public double Price;
        public List<Bar> Days = new List<Bar>();          // 오래된 것부터, 마지막 = 당일(살아 있음). 지수 거래량 단위는 천주
        public List<Bar> TodayMinutes = new List<Bar>();  // 당일 1분봉(살아 있음)
        public long[] AskQty = new long[10], BidQty = new long[10];
        public bool ViActive;
        public double ViTrigger, ViRef;
        internal DateTime ViUntil;
        internal Random Rnd;
        internal int Watchers;
        public Bar Today => Days[Days.Count - 1];
        public double Ask(int level) { double p = Price; for (int i = 0; i <= level; i++) p += Market.TickSize(p); return p <= Upper ? p : 0; }
        public double Bid(int level) { double p = Price; for (int i = 0; i < level; i++) p -= Market.TickSize(p - 1); return p >= Lower ? p : 0; }
    }

    public static partial class Market
    {
        public static readonly object Sync = new object();
        public static DateTime SessionDay { get; private set; }
        /// <summary>시장의 시계: 당일 분봉이 이어지는 시각, 체결이 싣는 시각</summary>
        public static DateTime Now => DateTime.Now;
        /// <summary>구독된 종목/지수에 1초마다 체결을 만든다 (테스트는 끄고 Trade 로만 움직일 수 있다)</summary>
        public static bool AutoTicks { get; set; } = true;
        public static IReadOnlyList<Instrument> Stocks { get; private set; }
        public static IReadOnlyList<Instrument> Indices { get; private set; }

        public static event Action<Instrument, TradePrint> Traded;
        public static event Action<Instrument> BookChanged;
        public static event Action<Instrument> ViChanged;
        public static event Action<Instrument> IndexTicked;

        private static Dictionary<string, Instrument> _all;
        private static readonly Timer _timer;

        static Market()
        {
            Reset();
            _timer = new Timer(_ => OnTimer(), null, 1000, 1000);
        }

        // (코드, 이름, 시장, 전일종가, 하루 변동성, 평균 거래량)
        private static readonly object[][] Seeds =
        {
            new object[] { "005930", "삼성전자", "1", 70000.0, 0.018, 15000000L },
            new object[] { "000660", "SK하이닉스", "1", 180000.0, 0.025, 3000000L },
            new object[] { "035420", "NAVER", "1", 190000.0, 0.022, 600000L },
            new object[] { "005380", "현대차", "1", 240000.0, 0.018, 500000L },
            new object[] { "051910", "LG화학", "1", 350000.0, 0.024, 250000L },
            new object[] { "035720", "카카오", "1", 45000.0, 0.024, 2000000L },
            new object[] { "068270", "셀트리온", "1", 180000.0, 0.02, 700000L },
            new object[] { "105560", "KB금융", "1", 80000.0, 0.017, 1200000L },
            new object[] { "247540", "에코프로비엠", "2", 250000.0, 0.035, 700000L },
            new object[] { "086520", "에코프로", "2", 90000.0, 0.035, 1000000L },
            new object[] { "196170", "알테오젠", "2", 300000.0, 0.032, 400000L },
            new object[] { "293490", "카카오게임즈", "2", 20000.0, 0.03, 800000L },
            new object[] { "001", "코스피", "1", 2600.0, 0.009, 450000L },
            new object[] { "301", "코스닥", "2", 850.0, 0.012, 900000L },
        };

        /// <summary>시장과 계좌를 처음 상태로 되돌린다 (오늘 날짜로 다시 만든다)</summary>
        public static void Reset()
        {
            lock (Sync)
            {
                DateTime d = DateTime.Today;
                while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) d = d.AddDays(-1);
                SessionDay = d;
                _all = new Dictionary<string, Instrument>();
                foreach (var s in Seeds)
                {
                    var ins = Build((string)s[0], (string)s[1], (string)s[2], (double)s[3], (double)s[4], (long)s[5]);
                    _all[ins.Code] = ins;
                }
                Stocks = _all.Values.Where(i => !i.IsIndex).ToList();
                Indices = _all.Values.Where(i => i.IsIndex).ToList();
                ResetAccount();
            }
        }

        public static Instrument Get(string code)
        {
            lock (Sync) return code != null && _all.TryGetValue(code.Trim(), out var i) ? i : null;
        }

        // ---------------- 호가단위 ----------------
        /// <summary>KRX 호가단위 (2023 개편, 코스피·코스닥 공통). 지수는 0.01</summary>
        public static double TickSize(double price)
        {
            if (price < 2000) return 1;
            if (price < 5000) return 5;
            if (price < 20000) return 10;
            if (price < 50000) return 50;
            if (price < 200000) return 100;
            if (price < 500000) return 500;
            return 1000;
        }

        public static bool IsOnTick(double price) => price > 0 && Math.Abs(price / TickSize(price) - Math.Round(price / TickSize(price))) < 1e-9;

        public static double RoundToTick(double price, bool isIndex = false)
        {
            if (isIndex) return Math.Round(price, 2);
            if (price < 1) return 1;
            double t = TickSize(price);
            return Math.Round(price / t) * t;
        }

        private static double UpperLimit(double basePrice) { double u = basePrice * 1.3, t = TickSize(u); return Math.Floor(u / t) * t; }
        private static double LowerLimit(double basePrice) { double l = basePrice * 0.7, t = TickSize(l); return Math.Ceiling(l / t) * t; }

        // ---------------- 봉 생성 ----------------
        internal static int Seed(string s)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in s) { h ^= c; h *= 16777619; }
                return (int)(h & 0x7fffffff);
            }
        }

        private static double Gauss(Random r) => Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());

        private static Instrument Build(string code, string name, string gb, double prevClose, double sigma, long avgVol)
        {
            bool idx = code.Length == 3;
            var ins = new Instrument { Code = code, Name = name, Gb = gb, IsIndex = idx, Rnd = new Random(Seed(code) ^ 0x5a5a) };
            var r = new Random(Seed(code));
            var dates = new List<DateTime>();
            // Every weekday of the last three years gets a daily bar. The Korean exchange is also
            // closed on public holidays, which are not skipped here, so these series include
            // weekday holidays with bars a real server would not return.
            for (DateTime d = SessionDay.AddYears(-3); d <= SessionDay; d = d.AddDays(1))
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday) dates.Add(d);
            int n = dates.Count;
            var close = new double[n];
            close[n - 2] = prevClose;
            for (int i = n - 2; i > 0; i--)
                close[i - 1] = RoundToTick(close[i] / (1 + Clamp(Gauss(r) * sigma, -0.12, 0.12)), idx);
            close[n - 1] = RoundToTick(prevClose * (1 + Clamp(Gauss(r) * sigma, -0.12, 0.12)), idx);
            for (int i = 0; i < n; i++)
            {
                double prev = i > 0 ? close[i - 1] : close[0];
                double up = idx ? prev * 1.3 : UpperLimit(prev), dn = idx ? prev * 0.7 : LowerLimit(prev);
                double c = Clamp(close[i], dn, up);
                double o = Clamp(RoundToTick(prev * (1 + Gauss(r) * sigma / 3), idx), dn, up);
                double h = Clamp(Math.Max(Math.Max(o, c), RoundToTick(Math.Max(o, c) * (1 + Math.Abs(Gauss(r)) * sigma / 2), idx)), dn, up);
                double l = Clamp(Math.Min(Math.Min(o, c), RoundToTick(Math.Min(o, c) * (1 - Math.Abs(Gauss(r)) * sigma / 2), idx)), dn, up);
                long v = Math.Max(1, (long)(avgVol * Math.Exp(0.4 * Gauss(r))));
                ins.Days.Add(new Bar { Time = dates[i], Open = o, High = h, Low = l, Close = c, Volume = v, Amount = v * (o + h + l + c) / 4 * (idx ? 1000 : 1) });
            }
            ins.BasePrice = close[n - 2];
            ins.Upper = idx ? 0 : UpperLimit(ins.BasePrice);
            ins.Lower = idx ? 0 : LowerLimit(ins.BasePrice);
            if (idx) { ins.Upper = double.MaxValue; ins.Lower = 0.01; }
            ins.ViRef = ins.BasePrice;

            // 당일: 하루 분봉 경로(15:30 뒤면 지금 분까지 늘인 경로) 중 지금 시각까지만 보인다
            int m = MinuteIndex(Now);
            var full = GenMinutes(ins, ins.Today, Math.Max(390, m));
            ins.TodayMinutes = full.Take(m).ToList();
            var t = ins.Today;
            t.High = ins.TodayMinutes.Max(b => b.High);
            t.Low = ins.TodayMinutes.Min(b => b.Low);
            t.Close = ins.TodayMinutes[m - 1].Close;
            t.Volume = ins.TodayMinutes.Sum(b => b.Volume);
            t.Amount = ins.TodayMinutes.Sum(b => b.Amount);
            ins.Price = t.Close;
            RefillBook(ins);
            return ins;
        }

        private static double Clamp(double v, double lo, double hi) => v < lo ? lo : v > hi ? hi : v;

        /// <summary>당일 몇 번째 1분봉인가 (09:01 끝나는 봉이 1, 15:30 뒤에도 지금 분까지 센다). 주말에는 390</summary>
        private static int MinuteIndex(DateTime now)
        {
            if (now.Date != SessionDay) return 390;
            int m = (int)Math.Floor((now - now.Date.AddHours(9)).TotalMinutes) + 1;
            return m < 1 ? 1 : m;
        }

        /// <summary>하루치 1분봉 n개(보통 390): 일봉의 시가에서 종가로 가는 브라운 다리, 고가·저가를 정확히 지난다</summary>
        private static List<Bar> GenMinutes(Instrument ins, Bar day, int n = 390)
        {
            var r = new Random(Seed(ins.Code) ^ (int)(day.Time.Ticks / TimeSpan.TicksPerDay));
            var w = new double[n + 1];
            for (int i = 1; i <= n; i++) w[i] = w[i - 1] + Gauss(r);
            var p = new double[n + 1];
            double range = Math.Max(day.High - day.Low, ins.IsIndex ? 0.01 : TickSize(day.Low));
            for (int i = 0; i <= n; i++)
            {
                double lin = day.Open + (day.Close - day.Open) * i / n;
                p[i] = Clamp(RoundToTick(lin + (w[i] - w[n] * i / n) * range / 25, ins.IsIndex), day.Low, day.High);
            }
            p[0] = day.Open; p[n] = day.Close;
            var bars = new List<Bar>(n);
            double wsum = 0;
            var wt = new double[n];
            for (int i = 0; i < n; i++) { wt[i] = (1 + 2 * Math.Exp(-i / 30.0) + 1.5 * Math.Exp(-(n - 1 - i) / 20.0)) * (0.5 + r.NextDouble()); wsum += wt[i]; }
            long vleft = day.Volume;
            int hi = 0, lo = 0;
            for (int i = 0; i < n; i++)
            {
                double o = p[i], c = p[i + 1];
                long v = i == n - 1 ? vleft : (long)(day.Volume * wt[i] / wsum);
                vleft -= v;
                bars.Add(new Bar { Time = day.Time.Date.AddHours(9).AddMinutes(i + 1), Open = o, Close = c, High = Math.Max(o, c), Low = Math.Min(o, c), Volume = v, Amount = v * c * (ins.IsIndex ? 1000 : 1) });
                if (c > bars[hi].Close) hi = i;
                if (c < bars[lo].Close) lo = i;
            }
            bars[hi].High = day.High;
            bars[lo].Low = day.Low;
            return bars;
        }

        /// <summary>일봉 (오래된 것부터, 마지막이 당일 — 당일은 지금까지의 체결이 반영된 값)</summary>
        public static List<Bar> DailyBars(string code)
        {
            lock (Sync) { var i = Get(code); return i == null ? new List<Bar>() : i.Days.Select(b => b.Copy()).ToList(); }
        }

        /// <summary>어느 날의 1분봉 (09:01..15:30). 당일은 지금 분까지, 거래일이 아니면 빈 목록</summary>
        public static List<Bar> MinuteBars(string code, DateTime day)
        {
            lock (Sync)
            {
                var i = Get(code);
                if (i == null) return new List<Bar>();
                if (day.Date == SessionDay) { CurrentMinute(i); return i.TodayMinutes.Select(b => b.Copy()).ToList(); }
                var d = i.Days.FirstOrDefault(b => b.Time == day.Date);
                return d == null ? new List<Bar>() : GenMinutes(i, d);
            }
        }

        private static Bar CurrentMinute(Instrument i)
        {
            int m = MinuteIndex(Now);
            while (i.TodayMinutes.Count < m)
                i.TodayMinutes.Add(new Bar { Time = SessionDay.AddHours(9).AddMinutes(i.TodayMinutes.Count + 1), Open = i.Price, High = i.Price, Low = i.Price, Close = i.Price });
            return i.TodayMinutes[i.TodayMinutes.Count - 1];
        }

        /// <summary>30초봉: 1분봉 하나를 시가→중간값, 중간값→종가 두 봉으로 나눈다 (1분보다 짧은 봉이 없어서)</summary>
        public static List<Bar> HalfMinutes(List<Bar> mins)
        {
            var res = new List<Bar>();
            foreach (var m in mins)
            {
                double mid = RoundToTick((m.Open + m.Close) / 2);
                long v1 = m.Volume / 2;
                res.Add(new Bar { Time = m.Time.AddSeconds(-30), Open = m.Open, Close = mid, High = Math.Max(m.Open, mid), Low = Math.Min(m.Open, mid), Volume = v1, Amount = v1 * mid });
                res.Add(new Bar { Time = m.Time, Open = mid, Close = m.Close, High = Math.Max(m.High, mid), Low = Math.Min(m.Low, mid), Volume = m.Volume - v1, Amount = m.Amount - v1 * mid });
            }
            return res;
        }

        private static void RefillBook(Instrument i)
        {
            for (int k = 0; k < 10; k++)
            {
                // After every trade or tick, all ten ask and bid quantities are drawn again at
                // random. Unlike a real order book, no quantity carries over from one print to the
                // next, and a fill never reduces the level it hit.
                i.AskQty[k] = i.Ask(k) > 0 ? 100 + i.Rnd.Next(20000) : 0;
                i.BidQty[k] = i.Bid(k) > 0 ? 100 + i.Rnd.Next(20000) : 0;
            }
        }

        // ---------------- 체결 ----------------
        /// <summary>체결 하나를 만든다: 현재가가 움직이고 체결·호가(와 VI) 실시간이 나가며, 이 가격을 가로지르는 미체결 주문이 체결된다</summary>
        public static void Trade(string code, double price, long volume)
        {
            lock (Sync)
            {
                var i = Get(code) ?? throw new ArgumentException("없는 종목: " + code);
                if (i.IsIndex) throw new ArgumentException("지수는 체결할 수 없음: " + code);
                price = RoundToTick(price);
                if (price > i.Upper || price < i.Lower) throw new ArgumentOutOfRangeException(nameof(price), price, $"상한가 {i.Upper} / 하한가 {i.Lower} 밖");
                TradeCore(i, price, Math.Max(1, volume), price >= i.Ask(0) && i.Ask(0) > 0);
                FillResting(i, price);
            }
        }

        private static void TradeCore(Instrument i, double price, long volume, bool buySide)
        {
            i.Price = price;
            var t = i.Today;
            t.Close = price; t.High = Math.Max(t.High, price); t.Low = Math.Min(t.Low, price);
            t.Volume += volume; t.Amount += volume * price;
            var m = CurrentMinute(i);
            m.Close = price; m.High = Math.Max(m.High, price); m.Low = Math.Min(m.Low, price);
            m.Volume += volume; m.Amount += volume * price;
            RefillBook(i);
            Traded?.Invoke(i, new TradePrint { Time = Now, Price = price, Volume = volume, BuySide = buySide });
            BookChanged?.Invoke(i);
            // 정적 VI: 직전 단일가(처음엔 기준가)에서 10% 벗어나면 발동, 2분 뒤 해제
            if (!i.ViActive && Math.Abs(price - i.ViRef) >= i.ViRef * 0.10)
            {
                // Only a flag is set and events are raised. Trade and the one-second timer go on
                // printing at any price while the flag is set, whereas the exchange's static VI
                // stops continuous matching for a two-minute single-price auction.
                i.ViActive = true; i.ViTrigger = price; i.ViUntil = DateTime.Now.AddMinutes(2);
                ViChanged?.Invoke(i);
            }
        }

        // ---------------- 발생기 ----------------
        /// <summary>종목/지수 실시간 구독 (체결 발생기 대상)</summary>
        public static void Watch(string code) { lock (Sync) { var i = Get(code); if (i != null) i.Watchers++; } }
        public static void Unwatch(string code) { lock (Sync) { var i = Get(code); if (i != null && i.Watchers > 0) i.Watchers--; } }

        private static void OnTimer()
        {
            try
            {
                lock (Sync)
                {
                    foreach (var i in _all.Values)
                    {
                        if (i.ViActive && DateTime.Now >= i.ViUntil)
                        {
                            i.ViActive = false; i.ViRef = i.Price;
                            ViChanged?.Invoke(i);
                        }
                        if (!AutoTicks || i.Watchers <= 0) continue;
                        if (i.IsIndex)
                        {
                            double p = Math.Round(i.Price * (1 + Gauss(i.Rnd) * 0.0004), 2);
                            long v = 50 + i.Rnd.Next(500);
                            i.Price = p;
                            var t = i.Today;
                            t.Close = p; t.High = Math.Max(t.High, p); t.Low = Math.Min(t.Low, p); t.Volume += v; t.Amount += v * 1000.0 * p;
                            var m = CurrentMinute(i);
                            m.Close = p; m.High = Math.Max(m.High, p); m.Low = Math.Min(m.Low, p); m.Volume += v; m.Amount += v * 1000.0 * p;
                            IndexTicked?.Invoke(i);
                        }
                        else
                        {
                            int step = i.Rnd.Next(3) - 1;
                            double p = step > 0 ? i.Ask(0) : step < 0 ? i.Bid(1) : i.Price;
                            if (p <= 0) p = i.Price;
                            TradeCore(i, p, 1 + i.Rnd.Next(300), step > 0);
                            FillResting(i, p);
                        }
                    }
                }
            }
            catch { }
        }
    }
}
