using System;

namespace HEALER
{
    /// <summary>
    /// ZigZag で取得した重要高値・安値ポイント
    ///
    /// IsRightEdge が true の場合、右側確定バーが不足しており暫定ポイント
    /// </summary>
    public sealed class PivotPoint
    {
        /// <summary>元のリストインデックス</summary>
        public int Index { get; set; }

        /// <summary>足の日付</summary>
        public DateTime Date { get; set; }

        /// <summary>高値 / 安値</summary>
        public PivotKind Kind { get; set; }

        /// <summary>高値の場合は High、安値の場合は Low</summary>
        public decimal Price { get; set; }

        /// <summary>右側確定バーが不足した暫定ポイントであれば true</summary>
        public bool IsRightEdge { get; set; }

        /// <summary>Pivot の右側に確保できたバー数</summary>
        public int RightBars { get; set; }
    }
}
