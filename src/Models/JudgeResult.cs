/*
 * Holds a chart-pattern verdict: a label, a family, a horizontal price level and a note. It also
 * carries the two date/price points passed on for plotting.
 */
using System;

namespace HEALER
{
    /// <summary>
    /// パターンチャートの判定結果
    ///
    /// 後段で表示プロットに渡す情報は、左側と右側の 2 点のみ
    /// </summary>
    public sealed class JudgeResult
    {
        public string Label { get; set; }

        public PatternFamily Family { get; set; }

        /// <summary>ネックラインなど、横水平にのばす価格</summary>
        public decimal Resistance { get; set; }

        public string Note { get; set; }

        public DateTime DiagDate1 { get; set; }
        public decimal DiagPrice1 { get; set; }

        public DateTime DiagDate2 { get; set; }
        public decimal DiagPrice2 { get; set; }

        public override string ToString()
        {
            // The cast truncates toward zero, so a Resistance of 1234.9 prints as "[Label_1234]".
            return "[" + Label + "_" + ((long)Resistance).ToString() + "]";
        }
    }
}
