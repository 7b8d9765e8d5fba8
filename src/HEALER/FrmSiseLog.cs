/*
 * Counts real-time trade and quote messages per stock code and shows the counts in a DevExpress
 * grid popup. The constructor builds the grid and a top panel, adds one row per entry in
 * GlobalValue.jmDic, then subscribes two handlers. The handlers only increment counters in
 * concurrent dictionaries keyed by code. The grid rows copy those counters only when RefreshGrid
 * runs, once at construction and again on each button click. Closing the form removes the stored
 * handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace HEALER
{
    /// <summary>
    /// 시세로그 팝업.
    /// 종목별로 체결 / 호가 수신 카운트를 표시한다.
    /// </summary>
    public class FrmSiseLog : XtraForm
    {
        /// <summary>시세로그 그리드 한 행.</summary>
        private class SiseRow
        {
            public string 종목코드 { get; set; }
            public string 종목명 { get; set; }
            public long 체결카운트 { get; set; }
            public long 호가카운트 { get; set; }
        }

        private GridControl _grid;
        private GridView _view;
        private LabelControl _lblTotal;

        // 구독 핸들러 (언바인딩을 위해 보관)
        private ClassEbest.MyDelegateRealChegyul _onChegyul;
        /// <summary>
        /// Both handlers are kept in fields so OnFormClosed can remove the same delegate instances
        /// that were added.
        /// </summary>
        private Action<RealHoga> _onHoga;

        // 카운터 — AddOrUpdate로 원자 증가
        private readonly ConcurrentDictionary<string, long> _체결카운트 = new ConcurrentDictionary<string, long>();
        private readonly ConcurrentDictionary<string, long> _호가카운트 = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// Serves as the grid DataSource. The row set is fixed after BuildRows, and only the count
        /// properties change afterwards. A code that is counted but has no row is never shown or
        /// totaled.
        /// </summary>
        private readonly List<SiseRow> _rows = new List<SiseRow>();

        public FrmSiseLog()
        {
            Text = "시세로그 (종목별 체결/호가 수신 카운트)";
            Size = new Size(540, 720);
            StartPosition = FormStartPosition.CenterScreen;

            // The order matters: BuildRows needs _grid from BuildUi, and RefreshGrid needs
            // _lblTotal and the rows.
            BuildUi();
            BuildRows();
            WireCounters();

            RefreshGrid();
        }

        private void BuildUi()
        {
            _grid = new GridControl();
            _view = new GridView(_grid);
            _grid.MainView = _view;
            _grid.Dock = DockStyle.Fill;

            _view.OptionsBehavior.Editable = false;
            _view.OptionsBehavior.AutoPopulateColumns = false;
            _view.OptionsView.ShowGroupPanel = false;
            _view.OptionsView.ColumnAutoWidth = false;

            _view.Columns.AddVisible("종목코드", "종목코드").Width = 70;
            _view.Columns.AddVisible("종목명", "종목명").Width = 150;

            var colS3 = _view.Columns.AddVisible("체결카운트", "체결카운트");
            colS3.Width = 100;
            colS3.DisplayFormat.FormatType = FormatType.Numeric;
            colS3.DisplayFormat.FormatString = "#,0";

            var colH1 = _view.Columns.AddVisible("호가카운트", "호가카운트");
            colH1.Width = 100;
            colH1.DisplayFormat.FormatType = FormatType.Numeric;
            colH1.DisplayFormat.FormatString = "#,0";

            // The initial sort puts the codes with the most trades at the top.
            colS3.SortOrder = ColumnSortOrder.Descending;

            // 상단 컨트롤: 새로고침 + 합계
            var pnl = new PanelControl { Dock = DockStyle.Top, Height = 40 };
            var btnRefresh = new SimpleButton { Text = "새로고침", Size = new Size(90, 26), Location = new Point(8, 7) };
            btnRefresh.Click += (s, e) => RefreshGrid();
            _lblTotal = new LabelControl { Location = new Point(112, 14), Text = "" };
            pnl.Controls.Add(btnRefresh);
            pnl.Controls.Add(_lblTotal);

            // The Fill grid is added before the Top panel, so the panel takes its strip first and
            // the grid fills the space that remains.
            Controls.Add(_grid);
            Controls.Add(pnl);
        }

        private void BuildRows()
        {
            // 종목별로 체결/호가 카운트를 동시 표시
            foreach (JM jm in GlobalValue.jmDic.Values)
            {
                // Codes are dictionary keys in RefreshGrid, where a null key would throw, so null
                // entries and empty codes are skipped.
                if (jm == null || string.IsNullOrEmpty(jm.종목코드)) continue;
                _rows.Add(new SiseRow { 종목코드 = jm.종목코드, 종목명 = jm.종목명 });
            }
            _grid.DataSource = _rows;
        }

        private void WireCounters()
        {
            // Only the code is used. AddOrUpdate inserts 1 on the first tick and adds 1 after
            // that, so three ticks for a code leave 3.
            _onChegyul = delegate (string code, double price, double high, double low, double volume)
            {
                // 체결카운트는 유효 종목코드가 있을 때만 증가시킨다 (빈 문자열 종목 버킷 방지)
                if (!string.IsNullOrEmpty(code))
                    _체결카운트.AddOrUpdate(code, 1L, (k, v) => v + 1L);
            };
            _onHoga = delegate (RealHoga h)
            {
                // A null message gives a null code, which the check below skips.
                string code = h?.종목코드;
                if (!string.IsNullOrEmpty(code))
                    _호가카운트.AddOrUpdate(code, 1L, (k, v) => v + 1L);
            };

            ClassEbest.EbestRealChegyul += _onChegyul;
            // Quotes are counted only if a broker exists when the form opens. Otherwise every
            // quote count stays 0.
            if (Broker.Current != null)
                Broker.Current.HogaReceived += _onHoga;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (_onChegyul != null)
                ClassEbest.EbestRealChegyul -= _onChegyul;
            if (_onHoga != null && Broker.Current != null)
                Broker.Current.HogaReceived -= _onHoga;
            base.OnFormClosed(e);
        }

        private void RefreshGrid()
        {
            long totalS3 = 0, totalH1 = 0;
            foreach (SiseRow r in _rows)
            {
                long s3, h1;
                // A missing key leaves 0. For example, two rows with 5 and 2 trades show 7 as the
                // trade total.
                s3 = _체결카운트.TryGetValue(r.종목코드, out s3) ? s3 : 0L;
                h1 = _호가카운트.TryGetValue(r.종목코드, out h1) ? h1 : 0L;
                r.체결카운트 = s3;
                r.호가카운트 = h1;
                totalS3 += s3;
                totalH1 += h1;
            }
            _lblTotal.Text = string.Format("체결 합계 {0:#,0}  /  호가 합계 {1:#,0}   (종목 {2:#,0}개)", totalS3, totalH1, _rows.Count);
            // Neither SiseRow nor the List raises change notifications, so the view must be told
            // to reread the rows.
            _view.RefreshData();
        }
    }
}
