using System;
using System.Collections.Concurrent;
using System.Data;
using System.Windows.Forms;
using ScottPlot;
using XingApiLib;


namespace HEALER
{
    // 차트 로딩 시 필요한 값(요청번호, 종목코드, 요청 주기, 연속조회 키, 차트 데이터)을 담아두는 클래스
    public class ChartItems
    {

        public Int32 xaqNumber { get; set; } = -1;
        public string shcode;
        public int joogi = -1;              // 요청한 주기: 일/주/월봉은 gubun(2/3/4), 분봉은 ncnt(분 단위, 0 = 30초)
        public string chart_cts_date;
        public string chart_cts_time = "";

        public DataTable chartTable = TableHelper.CreateChartTable();

        public ChartItems()
    {
        }

    }
}
