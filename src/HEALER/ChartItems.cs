using System;
using System.Collections.Concurrent;
using System.Data;
using System.Windows.Forms;
using ScottPlot;
using XingApiLib;


namespace HEALER
{
    // 차트 로딩 시 필요한 값(요청번호, 종목코드, 연속조회 키, 차트 데이터)을 담아두는 클래스
    public class ChartItems
    {

        /// <summary>
        /// -1 is the initial value before any request number is stored.
        /// </summary>
        public Int32 xaqNumber { get; set; } = -1;
        public string shcode;
        public string chart_cts_date;
        public string chart_cts_time = "";

        public DataTable chartTable = TableHelper.CreateChartTable();

        public ChartItems()
    {
        }

    }
}
