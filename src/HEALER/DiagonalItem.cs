/*
 * Holds one diagonal line: two date and price endpoints, with its owner stock code, period string,
 * group id, colour and thickness. The class has no behaviour of its own.
 */
using System;

namespace HEALER
{
    // 차트 사선 1개 (HEALER 서버 라인 linetype 1)
    public class DiagonalItem
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public string Shcode { get; set; }
        public string Joogi { get; set; }
        public DateTime Date1 { get; set; }
        public double Price1 { get; set; }
        public DateTime Date2 { get; set; }
        public double Price2 { get; set; }
        public int Color { get; set; }     // ARGB
        public int Thickness { get; set; }
    }
}
