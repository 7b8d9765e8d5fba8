using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ScottPlot.Plottables;

namespace HEALER
{
    /// <summary>
    /// ucChartNew 의 상태 필드 (디자이너가 만들지 않는 것). 여러 조각 파일이 함께 쓴다.
    /// </summary>
    public partial class ucChartNew
    {
        #region 상수

        /// <summary>
        /// These codes put the chart into index-chart mode, not a real stock.
        /// </summary>
        private const string KOSPI_CODE = "JS0001";          // 지수차트용 가짜 종목코드
        private const string KOSDAQ_CODE = "JS1001";
        /// <summary>
        /// Bar counts are kept as strings.
        /// </summary>
        private const string DEFAULT_DAILY_CNT = "500";      // 한 번에 받는 봉 수
        private const string FM_DAILY_CNT = "2000";          // 날짜 지정 진입 시 일봉 수 (2000 이상이면 '큰 캐시')
        private const int MA_CUSTOM_MAX_PERIOD = 500;        // 종목별 이평 최대 기간 (지수차트 라인패널 높이로도 씀)
        /// <summary>
        /// Callers compare against this value exactly. Never use "&lt; 0" to detect failure,
        /// because negative results are valid.
        /// </summary>
        private const int FIND_DATE_FAIL = int.MinValue;     // FindDateIndex 실패 (음수 외삽 인덱스와 구분)

        #endregion

        #region 종목 · 주기 · 받은 자료

        private JM curJm;
        /// <summary>
        /// Created when the control is constructed, so it is non-null from the start.
        /// </summary>
        private DataTable chartDt = TableHelper.CreateChartTable();   // 받은 봉 (오래된 것부터)
        private DataTable lineTable;                                  // 이 종목의 가로선 (MySocket)
        private List<DiagonalItem> diagonalList = new List<DiagonalItem>();
        private List<SReasonInfo> 상승사유리스트;

        private int joogiInt = 2;            // 0 30초, 1 분, 2 일, 3 주, 4 월
        private int joogiMin = 1;            // 분봉 단위
        private string joogiStr = "일";      // "초30" / "분N" / "일" / "주" / "월"
        private string chart_cts_date = "";  // 연속조회 키
        private string chart_cts_time = "";
        private bool onlyToday;              // 분봉: 당일만
        private bool onlyJoogi;              // 가로선: 현재 주기 것만 지우기/중복검사
        private double sanghanga;            // 현재 종목 상한가

        // 수정주가 적용
        private bool sjCheck;
        private Dictionary<string, double> sjDic = new Dictionary<string, double>();
        /// <summary>
        /// Starts as an empty array, not null.
        /// </summary>
        private long[] sj64 = new long[0];
        private List<long> fineList = new List<long>();
        private Dictionary<long, string> sjReasonDic = new Dictionary<long, string>();

        #endregion

        #region 전체 배열 (FullTime … : Array.Resize 로 ref 전달) · 보이는 구간

        /// <summary>
        /// Parallel arrays indexed by bar, oldest first. Only the first totalCnt entries are valid,
        /// because the arrays can be longer (see the IndexOf bound in DrawDiagonals). All seven
        /// must be resized together.
        /// </summary>
        private DateTime[] FullTime;
        private double[] FullOpen, FullHigh, FullLow, FullClose, FullVol, FullValue;
        private int _fullCapacity;
        private int _dataVersion;            // 실시간 갱신마다 +1 (슬라이스 캐시 무효화)

        private DateTime[] viewTime;
        private double[] viewOp, viewHi, viewLo, viewCl, viewVo;
        /// <summary>
        /// -1 means nothing is cached yet, so the first slice request always rebuilds.
        /// </summary>
        private int _lastSliceStart = -1, _lastSliceDuration = -1, _lastSliceDataVersion = -1;

        private double chart_Min, chart_Max, chart_MaxJdValue;

        #endregion

        #region 그리기 상태

        private bool hasFinishedInitial;     // 첫 InitializeControls 끝
        private bool logScaleCheck;          // 로그 Y축
        private bool allScaleCheck;          // Y축: 전체 기간 기준
        private bool isDispLine = true;      // 가로선 표시 (false 면 가로선 편집도 막힘)
        private bool isDispDiagonal = true;  // 사선 표시
        private double yScaleDownFactor = 1.0;
        private int extraPoints;             // 보이는 배열 앞쪽 여백 봉 수 (DrawChart 가 정함: 0)
        /// <summary>
        /// These are stored in raw price units. Readers apply Log10 themselves when logScaleCheck
        /// is set.
        /// </summary>
        private double _currentYMin, _currentYMax;   // DrawChart 가 정한 가격축 범위 (로그 아님)
        /// <summary>
        /// -1 forces the line-area size to be measured again. OnChoochoolChartLineChanged resets it
        /// to this value.
        /// </summary>
        private int _cachedLineAreaPx = -1;
        private int 캔들너비 = 5;
        private int _maxVisibleCount;
        private bool 휠사용중;

        private int thicknessDiagonal = 2;   // 새 사선 두께
        private DiagonalItem 선택된사선;
        private int 사선시작X, 사선시작Y, 사선끝X, 사선끝Y;

        private Crosshair _crosshairPrice, _crosshairVolume;   // DrawChart 가 만든다
        private int _lastCrosshairX = -1, _lastCrosshairY = -1;
        private int currentYpixel;
        private bool _chartDragging;
        private int _dragStartX, _dragStartScrollVal;
        private InfoOverlay _infoOverlay;
        private Control _savedFocusControl;

        // 북마크 라벨 (DrawChart 가 GetBookmarkGroups 로 채움)
        private List<(int Id, string 그룹명)> _bookmarkAnnotationItems = new List<(int Id, string 그룹명)>();
        /// <summary>
        /// Set and cleared only around the bookmark delete menu. _bookmarkMenuOpen is true from
        /// Show until Closed.
        /// </summary>
        private bool _bookmarkMenuOpen, _bookmarkMenuEverClosed;
        private int _bookmarkMenuClosedTick;

        #endregion

        #region 요청 · 실시간

        private bool _isAppendingData;
        private int _prevTotalCnt, _prevScrollVal;
        private int _chartExpectJoogi = -1;  // 응답을 기다리는 주기 (-1 대기 없음)
        private Timer _chartRetryTimer;
        private string _pendingChartCode;
        private string _pendingFmCode;
        private DateTime? _pendingFmDate;
        private System.Diagnostics.Stopwatch _swChart = new System.Diagnostics.Stopwatch();

        private Timer _realChartTimer;
        private bool _realChartPending;
        private double _lastPullVol, _lastPullPrice;
        private double _drawnOpen, _drawnHigh, _drawnLow, _drawnClose;
        private int _drawnCount = -1;
        private DateTime _realMinuteCandleStart = DateTime.MinValue;
        /// <summary>
        /// The low starts at double.MaxValue, the identity value for a running minimum.
        /// </summary>
        private double _realMinuteHigh, _realMinuteLow = double.MaxValue;
        private string _realMinuteCode;

        #endregion

        #region 지수차트 모드

        private bool _jisuChartMode, _jisuMinuteMode, _jisuChartPending, _jisuDiagOnKosdaq;
        private int _jisuTotalCnt;
        private DateTime _jisuMinuteDate;
        private DateTime[] _jminKospiDates, _jminKosdaqDates;
        private double[] _jminKospiOpen, _jminKospiHigh, _jminKospiLow, _jminKospiClose;
        private double[] _jminKosdaqOpen, _jminKosdaqHigh, _jminKosdaqLow, _jminKosdaqClose;
        private bool _jminKospiReady, _jminKosdaqReady;
        private JM _savedJm, _jisuJmKospi, _jisuJmKosdaq;
        private string _savedJmCode;
        /// <summary>
        /// -1 means no splitter position has been saved.
        /// </summary>
        private int _savedSplitterPos = -1;
        private DevExpress.XtraEditors.SplitFixedPanel _savedFixedPanel;
        private DataTable _jisuLineTableKospi, _jisuLineTableKosdaq;
        private List<DiagonalItem> _jisuDiagKospi = new List<DiagonalItem>();
        private List<DiagonalItem> _jisuDiagKosdaq = new List<DiagonalItem>();
        private int _viewStartIndex, _viewEndIndex, _viewExtraPoints;

        // 지수차트에서 만들고 지우는 컨트롤
        private RichTextBox _jisuReportBox;
        private DevExpress.XtraEditors.LabelControl _lblKospiHeader;
        private Panel _pnlKosdaqLine, _pnlKosdaqDiag;
        private DevExpress.XtraEditors.SimpleButton _btnRemoveLineKosdaq, _btnRemoveDiagonalKosdaq;
        private DevExpress.XtraEditors.TextEdit _txtAddLineKosdaq;
        private DevExpress.XtraGrid.GridControl _lineGridKosdaq;
        private DevExpress.XtraGrid.Views.Grid.GridView _lineGridViewKosdaq;
        private DevExpress.XtraEditors.CheckButton _btnDiagonalKosdaq;

        #endregion

        #region 매매설정 헤더 (Setup매매설정버튼 이 만든다)

        private Panel panel매매Header;
        private DevExpress.XtraEditors.SimpleButton btn매매추가, btn매매삭제, btn매매수정;

        #endregion
    }
}
