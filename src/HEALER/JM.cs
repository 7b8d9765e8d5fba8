/*
 * Holds per-symbol state: identifiers and limits set at construction, live quote fields stored as
 * atomic 64-bit patterns, holdings slices keyed by string, three HOGA snapshots, and daily, weekly
 * and monthly chart caches. SetCheValue and SetCheValueT8407 write incoming quotes and patch or
 * append today's candle, and SetCheValue also pushes the price into holdings slices. The two 백필
 * methods later copy the stored quote fields into the cached tables. _haveDicLock guards haveDic,
 * chartLock guards the chart lists and tables, and a static lock serializes the order log shared
 * by every instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace HEALER
{
    public class JM
    {
        public string 종목코드;
        public string 종목명;
        public string 시장구분;                      // "1"=코스피, "2"=코스닥
        public string etf구분;                       // "0"=ETF아님, "1"=레버리지, "2"=순수지수, "3"=기타 등 (nh_01305)
        public double 기준가;                        // nh_02210
        public double 상한가;
        public double 하한가;

        // 실시간 업데이트 타이밍이 어긋나면 가격은 옛값, 등락률은 새값인 채로
        // 화면에 그려질 수 있어서 시세 필드를 64비트 원자 읽기/쓰기(Interlocked)로 보호한다.
        private long _현재가Bits, _현재가KrxBits, _현재가NxtBits, _현재가UBits, _등락률Bits, _시가Bits, _고가Bits, _저가Bits, _거래량Bits, _거래대금Bits;
        /// <summary>
        /// Defaults to empty so 미국주식 is false; a null value would make 미국주식 throw.
        /// </summary>
        public string 해외거래소코드 = "";
        public bool 미국주식 => 해외거래소코드.Length > 0;
        /// <summary>
        /// Each quote property keeps its double as raw bits in a long and goes through Interlocked,
        /// so a single read or write cannot tear, even in a 32-bit process. Fields never assigned
        /// read as 0.0.
        /// </summary>
        public double 현재가 { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _현재가Bits)); set => Interlocked.Exchange(ref _현재가Bits, BitConverter.DoubleToInt64Bits(value)); }
        public double 현재가Krx { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _현재가KrxBits)); set => Interlocked.Exchange(ref _현재가KrxBits, BitConverter.DoubleToInt64Bits(value)); }
        public double 현재가Nxt { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _현재가NxtBits)); set => Interlocked.Exchange(ref _현재가NxtBits, BitConverter.DoubleToInt64Bits(value)); }
        public double 현재가U { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _현재가UBits)); set => Interlocked.Exchange(ref _현재가UBits, BitConverter.DoubleToInt64Bits(value)); }  // 통합(UN) 현재가
        public double 등락률 { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _등락률Bits)); set => Interlocked.Exchange(ref _등락률Bits, BitConverter.DoubleToInt64Bits(value)); }
        public double 시가 { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _시가Bits)); set => Interlocked.Exchange(ref _시가Bits, BitConverter.DoubleToInt64Bits(value)); }
        public double 고가 { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _고가Bits)); set => Interlocked.Exchange(ref _고가Bits, BitConverter.DoubleToInt64Bits(value)); }
        public double 저가 { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _저가Bits)); set => Interlocked.Exchange(ref _저가Bits, BitConverter.DoubleToInt64Bits(value)); }
        public double 거래량 { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _거래량Bits)); set => Interlocked.Exchange(ref _거래량Bits, BitConverter.DoubleToInt64Bits(value)); }
        public double 거래대금 { get => BitConverter.Int64BitsToDouble(Interlocked.Read(ref _거래대금Bits)); set => Interlocked.Exchange(ref _거래대금Bits, BitConverter.DoubleToInt64Bits(value)); }
        public double 상장주식수 { get; set; }                // t8419 파일
        public double 시가총액 { get; set; }                  // 현재가 x 상장주식수
        public bool isNxt { get; set; }                      //Nxt 취급종목 여부 (t8430)
        public HAVE have { get; set; }                       // 일반(001010) 전용 보유슬라이스

        // 신용/대출 보유분: 슬라이스키 → HAVE (키 규칙은 HAVE.MakeSliceKey 참고)
        public Dictionary<string, HAVE> haveDic { get; } = new Dictionary<string, HAVE>();  // 직접 접근하지 말고 FindHave 사용
        private readonly object _haveDicLock = new object();

        /// <summary>
        /// A non-credit request returns the general slice and changes nothing. A credit request
        /// builds its key through HAVE.MakeSliceKey and creates the slice on first use inside the
        /// lock, so two threads asking with the same arguments get the same instance.
        /// </summary>
        public HAVE GetOrCreateHave(bool _is신용, string _신용구분코드, string _대출일자)
        {
            if (!_is신용) return have;
            string key = HAVE.MakeSliceKey(true, _신용구분코드, _대출일자);
            lock (_haveDicLock)
            {
                if (!haveDic.TryGetValue(key, out HAVE _have))
                {
                    _have = new HAVE(this) { is신용 = true, 신용구분코드 = _신용구분코드, 대출일자 = _대출일자 };
                    haveDic[key] = _have;
                }
                return _have;
            }
        }

        /// <summary>
        /// A null or empty key maps to the general slice; an unknown key returns null, so callers
        /// must check for it.
        /// </summary>
        public HAVE FindHave(string sliceKey)
        {
            if (string.IsNullOrEmpty(sliceKey)) return have;
            lock (_haveDicLock) return haveDic.TryGetValue(sliceKey, out HAVE _have) ? _have : null;
        }

        public List<HAVE> HaveSlicesSnapshot()
        {
            // The values are copied under the lock, so callers can loop over the copy without
            // holding it while other threads add or remove slices.
            lock (_haveDicLock) return new List<HAVE>(haveDic.Values);
        }

        public void RemoveHaveSlice(string sliceKey)
        {
            // Empty keys are ignored, so the general slice stored under "" cannot be removed here.
            if (string.IsNullOrEmpty(sliceKey)) return;
            lock (_haveDicLock) haveDic.Remove(sliceKey);
        }
        /// <summary>
        /// Each get builds a fresh HAVE, so changes made to it are not kept. Only slices with
        /// positive 보유수량 that are not is대주 are summed.
        /// </summary>
        public HAVE 통합have                                   // 일반 HAVE + 신용/대출 슬라이스 합산 뷰 (읽기 전용, 저장/주문용 아님)
        {
            get
            {
                HAVE h = new HAVE(this);
                long qty = 0, sellPossible = 0, amt = 0;
                foreach (HAVE v in HaveSlicesSnapshot())
                {
                    if (v.보유수량 <= 0 || v.is대주) continue;
                    qty += v.보유수량; sellPossible += v.매도가능수량; amt += v.매입금액;
                }
                // With nothing held the empty HAVE is returned, which also keeps the next line
                // from dividing by zero.
                if (qty <= 0) return h;
                // Example: slices of 10 shares for 100000 and 5 shares for 60000 give qty 15, amt
                // 160000 and avg 10666 by integer division. At 현재가 11000, 평가금액 is 165000, 평가손익 is
                // 334 × 15 = 5010, and 수익률 is about 3.13 minus GlobalSetting.수수료율.
                long avg = amt / qty;
                // The double price is truncated toward zero to whole won.
                long cur = (long)this.현재가;
                h.보유수량 = qty;
                h.매도가능수량 = sellPossible;
                h.평균매수단가 = avg;
                h.매입금액 = amt;
                h.평가금액 = qty * cur;
                h.평가손익 = (cur - avg) * qty;
                if (avg > 0 && cur > 0) h.수익률 = ((cur - avg) * 100.0 / avg) - GlobalSetting.수수료율;
                return h;
            }
        }
        public 매매설정 _매매설정 { get; set; }                    // 자동거래 설정 참조
        public long vi정적기준가격 { get; set; }                // 정적 VI 기준가격 (발동가 표시용)
        public long vi발동가격 { get; set; }                   // 정적 VI 발동가격
        public string scenario { get; set; } = "";              // 시나리오 종목별 메모
        public long 신용증거금율 { get; set; } = 100;            // t8407 전용: 신용보유분 계산에 사용
        public long 위탁증거금율 { get; set; } = 100;            // t8407 전용: 신용보유분 계산에 사용
        public List<SReasonInfo> reasonList { get; set; }           // 등락사유 시세조회 (jisilCd)
        public string 오늘등락사유 { get; set; }                 // 등락사유날짜 == 오늘일 때 등락사유 내용
        public DateTime 오늘등락사유일자 { get; set; } = DateTime.MinValue;
        public List<SJminforInfo> jminforList { get; set; }  // 종목 메모 정보

        // 체결준비
        public string customMa { get; set; } = "";            //체결준비에서 본 이평
        public double 이동평균5일 { get; set; } = -1;             // 종목 리스트 읽을때 가져온 4일 종가의 합계를 통해 계산
        public double 최근4일종가합산 { get; set; } = -1;          // 실시간 현재가로 이평 계산시에 필요한 데이터 (-1 이하이면 계산 안함)

        public HOGA hogaKrx { get; set; } = new HOGA();
        public HOGA hogaNxt { get; set; } = new HOGA();
        public HOGA hogaU { get; set; } = new HOGA();                                     // 통합 호가
        public string vi구분 { get; set; } = "0";                // ND/NV/NP/NC/NG/그 외. / PC signal
        /// <summary>
        /// Both PC-signal times start thirty minutes before construction, so they already lie in
        /// the past.
        /// </summary>
        public DateTime vi발동시각pc = DateTime.Now.AddMinutes(-30); // PC signal
        public DateTime vi해제예정시각pc = DateTime.Now.AddMinutes(-30); // PC signal
        public List<BongDay> dayList { get; set; } = new List<BongDay>();
        public Dictionary<DateTime, DateTime> 추출딕션 { get; set; } = new Dictionary<DateTime, DateTime>();
        /// <summary>
        /// The -1 and DateTime.MinValue defaults in this group mark values not yet received.
        /// </summary>
        public long vi예상상방발동가 { get; set; } = -1;      // SC14 no=7
        public double vi예상상방발동등락률 { get; set; } = -1;
        public long vi예상하방발동가 { get; set; } = -1;      // SC14 no=7
        public double vi예상하방발동등락률 { get; set; } = -1;
        public DateTime xDate1 { get; set; } = DateTime.MinValue;
        public double yValue1 { get; set; } = -1;
        public DateTime xDate2 { get; set; } = DateTime.MinValue;
        public double yValue2 { get; set; } = -1;

        /// <summary>
        /// SetCheValue, SetCheValueT8407 and both 백필 methods take this lock before touching
        /// serverDayList, the cached tables or the saved weekly and monthly totals.
        /// </summary>
        public readonly object chartLock = new object();         // serverDayList / 캐시차트 읽기-갱신 동시접근 방지
        public List<BongDay> serverDayList { get; set; }          // t8410 실시간 일봉 차트
        public DataTable cachedDayChart { get; set; }             // 기존 일봉 캐시 테이블
        public bool cachedDayFromApi { get; set; } = false;       // 캐시가 API에서 온 것인지
        public bool cachedDayBig { get; set; } = false;
        public string cachedDayCtsDate { get; set; }              // 다음 페이지 조회용 cts_date
        public string cachedDayCtsTime { get; set; }              // 다음 페이지 조회용 cts_time

        public DataTable cachedWeekChart { get; set; }
        public string cachedWeekCtsDate { get; set; }
        public string cachedWeekCtsTime { get; set; }
        public DateTime cachedWeekSavedDate { get; set; } = DateTime.MinValue;
        public double cachedWeekSavedDayVol { get; set; }
        public double cachedWeekSavedDayValue { get; set; }
        public DataTable cachedMonthChart { get; set; }
        public string cachedMonthCtsDate { get; set; }
        public string cachedMonthCtsTime { get; set; }
        public DateTime cachedMonthSavedDate { get; set; } = DateTime.MinValue;
        public double cachedMonthSavedDayVol { get; set; }
        public double cachedMonthSavedDayValue { get; set; }

        // 주문 로그 (전 종목 공용)
        private static readonly object _logLock = new object();
        /// <summary>
        /// Static, so one list collects entries from every JM instance; AddLogMM appends under
        /// _logLock.
        /// </summary>
        public static List<string> 주문로그리스트 { get; set; } = new List<string>();
        public void AddLogMM(string _txt)
        {
            lock (_logLock)
            {
                // Each entry is prefixed with the local time as HH:mm:ss and a space.
                주문로그리스트.Add(DateTime.Now.ToString("HH:mm:ss") + " " + _txt);
            }
        }

        public JM(string _종목코드, string _종목명, string _시장구분, string _etf구분, double _기준가, double _상한가, double _하한가)
        {
            종목코드 = _종목코드;
            종목명 = _종목명;
            시장구분 = _시장구분;
            etf구분 = _etf구분;
            기준가 = _기준가;
            상한가 = _상한가;
            하한가 = _하한가;
            // 현재가 starts at the base price so calculations have a value before the first quote
            // arrives.
            현재가 = _기준가;
            have = new HAVE(this);
            // The empty key matches FindHave and RemoveHaveSlice, which both treat an empty key as
            // the general slice.
            haveDic[""] = have;
            _매매설정 = new 매매설정(this);
        }

        public void SetCheValue(double _price, double _rate, double _High, double _Low, double _Volume, double _Value, double _시가 = 0) // sc1
        {
            현재가 = _price;
            등락률 = _rate;
            고가 = _High;
            저가 = _Low;
            거래량 = _Volume;
            거래대금 = _Value; // sc1
            // A zero or negative open leaves the previous 시가 in place, so quotes without an open
            // do not erase it.
            if (_시가 > 0) 시가 = _시가;
            // Uses whatever 상장주식수 holds; while it is zero the market cap is zero.
            시가총액 = 상장주식수 * _price; // sc1
            Calc이동평균5일(_price); // sc1

            // 신용/대출 슬라이스도 현재가를 받아 수익률을 계산한다.
            have?.현재가수신((long)_price);
            // With only the empty-key entry there is nothing beyond have to update. The loop skips
            // slices that are not is신용, so have, which is also stored in haveDic, does not get the
            // price twice.
            if (haveDic.Count > 1)
                foreach (HAVE v in HaveSlicesSnapshot())
                    if (v.is신용) v.현재가수신((long)_price);

            lock (chartLock)
            {
                // Only serverDayList is patched here; a null or empty list is left alone, and
                // cachedDayChart is not touched.
                if (serverDayList != null && serverDayList.Count > 0)
                {
                    BongDay last = serverDayList[serverDayList.Count - 1];
                    // A candle already dated today takes the latest high, low, close and
                    // cumulative volume and value; its open is filled only if still missing.
                    if (last.날자.Date == DateTime.Today)
                    {
                        last.고가 = _High;
                        last.저가 = _Low;
                        last.종가 = _price;
                        last.거래량 = _Volume;
                        last.거래대금 = _Value;
                        if (_시가 > 0 && last.시가 <= 0) last.시가 = _시가;
                    }
                    else if (last.날자.Date < DateTime.Today)
                    {
                        // When the last candle is from an earlier day, a candle for today is
                        // appended using the incoming open or else the stored 시가, but only if
                        // open, high and low are all positive. A last candle dated after today is
                        // left as is.
                        double openPrice = _시가 > 0 ? _시가 : 시가;
                        if (openPrice > 0 && _High > 0 && _Low > 0)
                            serverDayList.Add(new BongDay(DateTime.Today, openPrice, _High, _Low, _price, _Volume, 0, _Value, 0, 0, 0, ""));
                    }
                }
            }
        }

        // T8407: 다종목 현재가 일괄조회 전용 (시가 포함)
        public void SetCheValueT8407(double _price, double _rate, double _open, double _High, double _Low, double _Volume, double _Value)
        {
            // Unlike SetCheValue, this always overwrites 시가, even with zero, and does not send the
            // price to holdings slices.
            현재가 = _price;
            등락률 = _rate;
            시가 = _open;
            고가 = _High;
            저가 = _Low;
            거래량 = _Volume;
            거래대금 = _Value;
            시가총액 = 상장주식수 * _price;
            // Charts are touched only with a positive open. serverDayList takes priority, and
            // cachedDayChart is patched only when that list is null or empty.
            if (_open > 0)
            {
                lock (chartLock)
                {
                    if (serverDayList != null && serverDayList.Count > 0)
                    {
                        BongDay last = serverDayList[serverDayList.Count - 1];
                        if (last.날자.Date == DateTime.Today)
                        {
                            last.시가 = _open;
                            last.고가 = _High;
                            last.저가 = _Low;
                            last.종가 = _price;
                            last.거래량 = _Volume;
                            last.거래대금 = _Value;
                        }
                        else
                        {
                            // Any last candle not dated today, earlier or later, leads to a new
                            // candle for today.
                            serverDayList.Add(new BongDay(DateTime.Today, _open, _High, _Low, _price, _Volume, 0, _Value, 0, 0, 0, ""));
                        }
                    }
                    else if (cachedDayChart != null && cachedDayChart.Rows.Count > 0)
                    {
                        int last = cachedDayChart.Rows.Count - 1;
                        DataRow lastRow = cachedDayChart.Rows[last];
                        // A date cell that is not a DateTime, such as DBNull, counts as MinValue,
                        // so a new row for today is appended.
                        DateTime lastDate = lastRow["date"] is DateTime dt ? dt.Date : DateTime.MinValue;
                        if (lastDate == DateTime.Today)
                        {
                            lastRow["open"] = _open;
                            lastRow["high"] = _High;
                            lastRow["low"] = _Low;
                            lastRow["close"] = _price;
                            lastRow["jdiff_vol"] = _Volume;
                            lastRow["value"] = _Value;
                        }
                        else
                        {
                            DataRow todayRow = cachedDayChart.NewRow();
                            todayRow["date"] = DateTime.Today;
                            todayRow["open"] = _open;
                            todayRow["high"] = _High;
                            todayRow["low"] = _Low;
                            todayRow["close"] = _price;
                            todayRow["jdiff_vol"] = _Volume;
                            todayRow["value"] = _Value;
                            // The new row's remaining listed columns get zeros and an empty sign.
                            todayRow["jongchk"] = 0L;
                            todayRow["rate"] = 0.0;
                            todayRow["pricechk"] = 0;
                            todayRow["ratevalue"] = 0.0;
                            todayRow["sign"] = "";
                            cachedDayChart.Rows.Add(todayRow);
                        }
                    }
                }
            }
            // The moving average is updated after the chart changes, using the same price.
            Calc이동평균5일(_price);
        }

        // 당일 봉은 실시간 시세로만 보정한다.
        // 과거일까지 덮어쓰면 오래된 캐시가 잘못된 현재가로 다시 저장된다.
        public void 캐시오늘봉백필()
        {
            // Nothing is written until a positive 현재가 exists.
            if (현재가 <= 0) return;

            lock (chartLock)
            {
                if (cachedDayChart == null || cachedDayChart.Rows.Count == 0) return;
                DataRow lastRow = cachedDayChart.Rows[cachedDayChart.Rows.Count - 1];
                DateTime lastDate = lastRow["date"] is DateTime dt ? dt.Date : DateTime.MinValue;

                if (lastDate == DateTime.Today)
                {
                    // Skips the update when 거래량 is not positive or is below the volume already in
                    // the row, so an older quote cannot shrink today's candle. Example: a row
                    // volume of 50000 and 거래량 of 48000 return without changes. A stored volume
                    // that is not a double counts as 0.
                    if (거래량 <= 0 || 거래량 < (lastRow["jdiff_vol"] is double v ? v : 0.0))
                        return;

                    // High, low and value are copied only when positive; close and volume are
                    // copied whenever this branch runs.
                    if (고가 > 0) lastRow["high"] = 고가;
                    if (저가 > 0) lastRow["low"] = 저가;
                    lastRow["close"] = 현재가;
                    lastRow["jdiff_vol"] = 거래량;
                    if (거래대금 > 0) lastRow["value"] = 거래대금;
                    lastRow["sjopen"] = 0.0;
                }
                else if (시가 > 0)
                {
                    // When the last row is not today, including an unreadable date, a row for
                    // today is appended only if 시가 is positive, and a missing high or low falls
                    // back to 현재가.
                    DataRow todayRow = cachedDayChart.NewRow();
                    todayRow["date"] = DateTime.Today;
                    todayRow["open"] = 시가;
                    todayRow["high"] = 고가 > 0 ? 고가 : 현재가;
                    todayRow["low"] = 저가 > 0 ? 저가 : 현재가;
                    todayRow["close"] = 현재가;
                    todayRow["jdiff_vol"] = 거래량;
                    todayRow["value"] = 거래대금;
                    todayRow["jongchk"] = 0L;
                    todayRow["rate"] = 0.0;
                    todayRow["pricechk"] = 0;
                    todayRow["ratevalue"] = 0.0;
                    todayRow["sign"] = "";
                    cachedDayChart.Rows.Add(todayRow);
                }
            }
        }

        // joogi 3=주봉, 4=월봉 캐시의 마지막 봉을 실시간 시세로 백필한다.
        // 최신 행이 이번 주/이번 달 봉인지 검증해 이전 기간 봉을 덮어쓰지 않는다.
        public bool 캐시주월봉백필(int joogi)
        {
            // Returns false when the chosen cache is missing or empty, or when its last row lies
            // outside the current week or month. Otherwise it returns true, even when 현재가 is not
            // positive and nothing was written.
            DataTable chart;
            DataRow lastRow;
            DateTime rowDate, today;
            double high, low;

            lock (chartLock)
            {
                // Any joogi other than 3 selects the monthly cache.
                chart = joogi == 3 ? cachedWeekChart : cachedMonthChart;
                if (chart == null || chart.Rows.Count == 0) return false;

                lastRow = chart.Rows[chart.Rows.Count - 1];
                rowDate = lastRow["date"] is DateTime dt ? dt.Date : DateTime.MinValue;
                today = DateTime.Today;

                if (joogi == 3)
                {
                    // 이번 주 월요일을 주 시작으로 본다.
                    int dow = (int)today.DayOfWeek;
                    // DayOfWeek counts Sunday as 0, so Sunday steps back six days and other days
                    // step back dow - 1. Example: on a Wednesday (3) the start is two days
                    // earlier. A row dated on or after that Monday passes.
                    DateTime weekStart = today.AddDays(dow == 0 ? -6 : -(dow - 1));
                    if (rowDate < weekStart) return false;
                }
                else if (rowDate.Year != today.Year || rowDate.Month != today.Month)
                {
                    return false;
                }

                if (현재가 <= 0) return true;

                high = Convert.ToDouble(lastRow["high"]);
                low = Convert.ToDouble(lastRow["low"]);
                // High is only raised and low only lowered, so the stored range for the period
                // never narrows.
                if (고가 > 0 && 고가 > high) lastRow["high"] = 고가;
                if (저가 > 0 && 저가 < low) lastRow["low"] = 저가;
                lastRow["close"] = 현재가;

                if (joogi == 3)
                {
                    if (거래량 > 0 && 거래량 >= cachedWeekSavedDayVol)
                    {
                        // 거래량 and 거래대금 are treated as running totals, so only the growth since the
                        // last backfill is added, and the new total is remembered. Example: saved
                        // 0 and 거래량 1000 add 1000; a later 1500 adds 500. A value below the saved
                        // one adds nothing and keeps the saved value.
                        lastRow["jdiff_vol"] = Convert.ToDouble(lastRow["jdiff_vol"]) + (거래량 - cachedWeekSavedDayVol);
                        cachedWeekSavedDayVol = 거래량;
                    }
                    if (거래대금 > 0 && 거래대금 >= cachedWeekSavedDayValue)
                    {
                        lastRow["value"] = Convert.ToDouble(lastRow["value"]) + (거래대금 - cachedWeekSavedDayValue);
                        cachedWeekSavedDayValue = 거래대금;
                    }
                }
                else
                {
                    if (거래량 > 0 && 거래량 >= cachedMonthSavedDayVol)
                    {
                        lastRow["jdiff_vol"] = Convert.ToDouble(lastRow["jdiff_vol"]) + (거래량 - cachedMonthSavedDayVol);
                        cachedMonthSavedDayVol = 거래량;
                    }
                    if (거래대금 > 0 && 거래대금 >= cachedMonthSavedDayValue)
                    {
                        lastRow["value"] = Convert.ToDouble(lastRow["value"]) + (거래대금 - cachedMonthSavedDayValue);
                        cachedMonthSavedDayValue = 거래대금;
                    }
                }
                // sjopen is cleared to 0.0, as 캐시오늘봉백필 does for an existing row dated today.
                lastRow["sjopen"] = 0.0;
            }

            return true;
        }

        private void Calc이동평균5일(double currentPrice)
        {
            // A sum of -1 or below means no history, and the average stays as it was. Example: a
            // four-day sum of 40000 and a price of 10500 give (40000 + 10500) / 5 = 10100.
            if (최근4일종가합산 > -1)
            {
                이동평균5일 = (최근4일종가합산 + currentPrice) / 5;
            }
        }
    }
}
