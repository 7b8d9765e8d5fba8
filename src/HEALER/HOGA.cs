/*
 * Whole-won prices fall into seven bands, with steps of 1, 5, 10, 50, 100, 500 and 1000. HOGASYS
 * methods are static and keep no state: each picks the step from the band the input falls in, then
 * checks, rounds down, rounds up or steps down by it. GetCalculSanghanga and GetCalculHahanga
 * build on HogaArrangeDown and HogaArrangeUp to derive limits thirty percent away from a base
 * price. HOGA is a plain container of arrays and totals with no logic of its own.
 */
using System;
using System.Windows.Forms;

namespace HEALER
{
    /// <summary>
    /// Each array is allocated with ten slots, so valid indices run 0 to 9, and unfilled slots read
    /// as zero.
    /// </summary>
    public class HOGA
    {
        public long[] 매도호가 { get; set; } = new long[10];
        public long[] 매도잔량 { get; set; } = new long[10];
        public long[] 매수호가 { get; set; } = new long[10];
        public long[] 매수잔량 { get; set; } = new long[10];
        public long 총매도잔량 { get; set; }
        public long 총매수잔량 { get; set; }
        public long 총매도금액원단위 { get; set; }
        public long 총매수금액원단위 { get; set; }
        public string 동시호가구분 { get; set; } = "";
        public string 배분적용구분 { get; set; } = "";
        /// <summary>
        /// A public field, not a property, stamped with the local time when the instance is
        /// constructed.
        /// </summary>
        public DateTime 호가시각 = DateTime.Now;
    }

    //호가단위 계산용 hogaSys
    public static class HOGASYS
    {
        //해당 입력값이 유효한 호가가격인지 확인한다.
        public static bool ValidateHogaCheck(Int64 value)
        {
            // Upper bounds are inclusive: 2000 passes freely, 2001 to 5000 need multiples of 5,
            // and so on. Example: 4995 is in the 5 band with remainder 0, so true; 12345 is in the
            // 10 band with remainder 5, so false. Anything under 2001, including zero and
            // negatives, passes.
            if (value < 2001)
            {
                return true;
            }
            else if (value < 5001)
            {
                if (value % 5 == 0)
                    return true;
            }
            else if (value < 20001)
            {
                if (value % 10 == 0)
                    return true;
            }
            else if (value < 50001)
            {
                if (value % 50 == 0)
                    return true;
            }
            else if (value < 200001)
            {
                if (value % 100 == 0)
                    return true;
            }
            else if (value < 500001)
            {
                if (value % 500 == 0)
                    return true;
            }
            else
            {
                if (value % 1000 == 0)
                    return true;
            }
            return false;
        }
        //내림하여 가격단위에 맞춰 반환한다
        public static Int64 HogaArrangeDown(Int64 value)
        {
            // Subtracting the remainder means the result never exceeds the input. Example: 12345
            // is in the 10 band, 12345 % 10 is 5, result 12340. Values below 2001 come back
            // unchanged.
            if (value < 2001)
            {
                return value;
            }
            else if (value < 5001)
            {
                return value - (value % 5);
            }
            else if (value < 20001)
            {
                return value - (value % 10);
            }
            else if (value < 50001)
            {
                return value - (value % 50);
            }
            else if (value < 200001)
            {
                return value - (value % 100);
            }
            else if (value < 500001)
            {
                return value - (value % 500);
            }
            return value - (value % 1000);
        }

        //VI인 경우의 상승 발동가격호가를 반환
        public static Int64 PriseViUp(double value)
        {
            // Takes a double so a fractional percentage result can be aligned to a tick; the band
            // edges here are 2000, 5000 and so on with strict less-than.
            double ho = 1;
            if (value < 2000)
            {
                ho = 1;
            }
            else if (value < 5000)
            {
                ho = 5;
            }
            else if (value < 20000)
            {
                ho = 10;
            }
            else if (value < 50000)
            {
                ho = 50;
            }
            else if (value < 200000)
            {
                ho = 100;
            }
            else if (value < 500000)
            {
                ho = 500;
            }
            else
            {
                ho = 1000;
            }


            // Off-grid values move up to the next tick. Example: 12345.0 uses step 10, remainder
            // 5, result 12345 - 5 + 10 = 12350. With a fraction, 1234.4 has remainder 0.4 and
            // gives 1235.
            var tos = value % ho;
            if (tos == 0) return (Int64)value;

            return (Int64)(value - tos + ho);
        }

        //VI인 경우의 하락 발동가격호가를 반환
        public static Int64 PriseViDwn(double value)
        {
            double ho = 1;
            if (value < 2000)
            {
                ho = 1;
            }
            else if (value < 5000)
            {
                ho = 5;
            }
            else if (value < 20000)
            {
                ho = 10;
            }
            else if (value < 50000)
            {
                ho = 50;
            }
            else if (value < 200000)
            {
                ho = 100;
            }
            else if (value < 500000)
            {
                ho = 500;
            }
            else
            {
                ho = 1000;
            }


            // Same band choice as PriseViUp but drops the remainder: 12345.0 becomes 12340, and
            // 1234.4 becomes 1234.
            var tos = value % ho;
            if (tos == 0) return (Int64)value;
            return (Int64)(value - tos);
        }

        //입력한 1틱 아래의 값을 내림을 적용하여 호가단위로 변경하여 반환
        public static Int64 GetDown1(Int64 _hoga)
        {
            // The step comes from the band of the input itself. Example: 5000 is in the 5 band and
            // becomes 4995, while 5001 is in the 10 band and becomes 4991. Only the lowest band
            // clamps at 1.
            if (_hoga < 2001)
            {
                _hoga--;
                if (_hoga < 1) _hoga = 1;
                return _hoga;
            }
            else if (_hoga < 5001)
            {
                _hoga -= 5;
            }
            else if (_hoga < 20001)
            {
                _hoga -= 10;
            }
            else if (_hoga < 50001)
            {
                _hoga -= 50;
            }
            else if (_hoga < 200001)
            {
                _hoga -= 100;
            }
            else if (_hoga < 500001)
            {
                _hoga -= 500;
            }
            else
            {
                _hoga -= 1000;
            }
            return _hoga;
        }

        /// <summary>
        /// The band is re-picked after every step, so the step shrinks as the price crosses a
        /// boundary. Example: GetDownN(20010, 2) subtracts 50 to 19960, then 10 to 19950. Falling
        /// under 1 returns 1 at once; a zero or negative _downTick returns the input unchanged.
        /// </summary>
        public static Int64 GetDownN(Int64 _hoga, Int64 _downTick)
        {
            Int64 curPrise = _hoga;
            for (Int32 i = 0; i < _downTick; i++)
            {
                if (curPrise < 2001)
                {
                    curPrise -= 1;
                    if (curPrise < 1) return 1;
                }
                else if (curPrise < 5001)
                {
                    curPrise -= 5;
                }
                else if (curPrise < 20001)
                {
                    curPrise -= 10;
                }
                else if (curPrise < 50001)
                {
                    curPrise -= 50;
                }
                else if (curPrise < 200001)
                {
                    curPrise -= 100;
                }
                else if (curPrise < 500001)
                {
                    curPrise -= 500;
                }
                else
                {
                    curPrise -= 1000;
                }
            }
            return curPrise;
        }

        //상한가를 계산해 반환한다.
        public static Int64 GetCalculSanghanga(Int64 hoga)
        {
            // Thirty percent of hoga is truncated to whole won and rounded down to a tick, then
            // added, and the sum is rounded down again. Example: 12345 gives 3703, rounded to
            // 3700; 12345 + 3700 = 16045 becomes 16040.
            Int64 subValue = (Int64)(hoga * 0.30);
            subValue = HOGASYS.HogaArrangeDown(subValue);
            subValue = HOGASYS.HogaArrangeDown(hoga + subValue);
            return subValue;
        }

        //원본 값을 호가단위에 맞춰 올림으로 변환해서 반환한다
        public static Int64 HogaArrangeUp(Int64 value)
        {
            // Adds the missing part to reach the next multiple of the band's step. Example: 4998
            // uses step 5, remainder 3, result 5000; 5000 is already on grid and is returned as
            // is.
            Int64 arrTick;
            if (value < 2001)
            {
                arrTick = 1;
            }
            else if (value < 5001)
            {
                arrTick = 5;
            }
            else if (value < 20001)
            {
                arrTick = 10;
            }
            else if (value < 50001)
            {
                arrTick = 50;
            }
            else if (value < 200001)
            {
                arrTick = 100;
            }
            else if (value < 500001)
            {
                arrTick = 500;
            }
            else
            {
                arrTick = 1000;
            }

            Int64 modValue = value % arrTick;
            if (modValue != 0)
            {
                return value - modValue + arrTick;
            }
            else
            {
                return value;
            }
        }

        //ETF종목의 호가단위 확인
        public static bool ValidateHogaCheckETF(Int64 value)
        {
            // Only two bands: anything below 2001 passes, anything higher must be a multiple of 5,
            // so 12345 passes here but fails ValidateHogaCheck.
            if (value < 2001)
            {
                return true;
            }
            else
            {
                if (value % 5 == 0)
                    return true;
            }
            return false;
        }

        //하한가를 계산해 반환한다.

        public static Int64 GetCalculHahanga(Int64 hoga)
        {
            // Mirrors GetCalculSanghanga but subtracts and rounds the result up. Example: 12345
            // gives 3700, and 12345 - 3700 = 8645 rounds up to 8650.
            Int64 subValue = (Int64)(hoga * 0.30);
            subValue = HOGASYS.HogaArrangeDown(subValue);
            subValue = HOGASYS.HogaArrangeUp(hoga - subValue);
            return subValue;
        }
    }
}
