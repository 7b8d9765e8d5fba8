/*
 * One day's open, high, low and close prices with volume; the pivot detector reads only Date, High
 * and Low.
 */
using System;

namespace HEALER
{
    /// <summary>
    /// 一日のロウソク足データ（OHLCV）
    /// </summary>
    public sealed class CandleData
    {
        public DateTime Date   { get; set; }
        public decimal  Open   { get; set; }
        public decimal  High   { get; set; }
        public decimal  Low    { get; set; }
        public decimal  Close  { get; set; }
        public long     Volume { get; set; }
    }
}
