/*
 * Holds shared daily price series for two market indices in static arrays, with date, open, high,
 * low and close arrays for each index. The Set methods replace the arrays by reference, and the
 * close-only overloads leave the open, high and low arrays as they were. The UpdateToday methods
 * either rewrite the last entry when it is dated today or append an entry for today, growing the
 * arrays through Expand. A Set call must come first, because an update does nothing until dates
 * and closes exist.
 */
using System;

namespace HEALER
{
    /// <summary>
    /// 앱 전역에서 공유하는 코스피/코스닥 차트 데이터
    /// </summary>
    public static class GlobalChart
    {
        // 코스피
        public static DateTime[] KospiDates { get; private set; }
        public static double[] KospiOpen { get; private set; }
        public static double[] KospiHigh { get; private set; }
        public static double[] KospiLow { get; private set; }
        public static double[] KospiClose { get; private set; }

        // 코스닥
        public static DateTime[] KosdaqDates { get; private set; }
        public static double[] KosdaqOpen { get; private set; }
        public static double[] KosdaqHigh { get; private set; }
        public static double[] KosdaqLow { get; private set; }
        public static double[] KosdaqClose { get; private set; }

        /// <summary>
        /// Keeps the caller's arrays themselves, so a later same-day update also changes the arrays
        /// the caller holds.
        /// </summary>
        public static void SetKospi(
            DateTime[] dates,
            double[] closes)
        {
            KospiDates = dates;
            KospiClose = closes;
        }

        public static void SetKospi(
            DateTime[] dates,
            double[] opens,
            double[] highs,
            double[] lows,
            double[] closes)
        {
            KospiDates = dates;
            KospiOpen = opens;
            KospiHigh = highs;
            KospiLow = lows;
            KospiClose = closes;
        }

        public static void SetKosdaq(
            DateTime[] dates,
            double[] closes)
        {
            KosdaqDates = dates;
            KosdaqClose = closes;
        }

        public static void SetKosdaq(
            DateTime[] dates,
            double[] opens,
            double[] highs,
            double[] lows,
            double[] closes)
        {
            KosdaqDates = dates;
            KosdaqOpen = opens;
            KosdaqHigh = highs;
            KosdaqLow = lows;
            KosdaqClose = closes;
        }

        /// <summary>
        /// 코스피 마지막 날짜가 오늘이면 데이터 덮어쓰기, 아니면 추가
        /// </summary>
        public static void UpdateTodayKospi(double open, double high, double low, double close)
        {
            // Without loaded dates and closes there is no last entry to compare against, so the
            // update is silently skipped.
            if (KospiDates == null || KospiClose == null || KospiDates.Length == 0) return;

            int last = KospiDates.Length - 1;

            // Only the date part is compared, so a stored timestamp at any time today counts as
            // today's entry.
            if (KospiDates[last].Date == DateTime.Today)
            {
                // A zero or negative open, high or low is treated as missing and keeps the stored
                // value, while close is always written.
                if (KospiOpen != null && open > 0) KospiOpen[last] = open;
                if (KospiHigh != null && high > 0) KospiHigh[last] = high;
                if (KospiLow != null && low > 0) KospiLow[last] = low;
                KospiClose[last] = close;
            }
            else
            {
                // Each non-null series grows by one element, so series of equal length stay equal.
                KospiDates = Expand(KospiDates, DateTime.Today);
                KospiClose = Expand(KospiClose, close);
                // A missing open falls back to close: with open 0 and close 2500, the appended
                // open is 2500.
                if (KospiOpen != null) KospiOpen = Expand(KospiOpen, open > 0 ? open : close);
                if (KospiHigh != null) KospiHigh = Expand(KospiHigh, high > 0 ? high : close);
                if (KospiLow != null) KospiLow = Expand(KospiLow, low > 0 ? low : close);
            }
        }

        /// <summary>
        /// 코스닥 마지막 날짜가 오늘이면 데이터 덮어쓰기, 아니면 추가
        /// </summary>
        public static void UpdateTodayKosdaq(double open, double high, double low, double close)
        {
            if (KosdaqDates == null || KosdaqClose == null || KosdaqDates.Length == 0) return;

            int last = KosdaqDates.Length - 1;

            // Follows the same rules as the first index: it overwrites today's entry in place or
            // appends a new entry dated at midnight today.
            if (KosdaqDates[last].Date == DateTime.Today)
            {
                if (KosdaqOpen != null && open > 0) KosdaqOpen[last] = open;
                if (KosdaqHigh != null && high > 0) KosdaqHigh[last] = high;
                if (KosdaqLow != null && low > 0) KosdaqLow[last] = low;
                KosdaqClose[last] = close;
            }
            else
            {
                KosdaqDates = Expand(KosdaqDates, DateTime.Today);
                KosdaqClose = Expand(KosdaqClose, close);
                if (KosdaqOpen != null) KosdaqOpen = Expand(KosdaqOpen, open > 0 ? open : close);
                if (KosdaqHigh != null) KosdaqHigh = Expand(KosdaqHigh, high > 0 ? high : close);
                if (KosdaqLow != null) KosdaqLow = Expand(KosdaqLow, low > 0 ? low : close);
            }
        }

        /// <summary>
        /// Returns a new array one element longer than src with newValue last, so [a, b] plus c
        /// gives [a, b, c], and a null src gives a one-element array.
        /// </summary>
        private static T[] Expand<T>(T[] src, T newValue)
        {
            if (src == null) return new T[] { newValue };
            var arr = new T[src.Length + 1];
            Array.Copy(src, arr, src.Length);
            arr[src.Length] = newValue;
            return arr;
        }
    }
}
