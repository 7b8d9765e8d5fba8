/*
 * Shows the current account's holdings and open orders in two grids that a 300 ms timer rebuilds
 * from Boyoo's arrays, and lets the user sell a holding, or cancel or amend an open order, from
 * the side panels. Clicking or focusing a grid row stores the matching JM, HAVE or NONE in the
 * selection fields. The order buttons read only those fields and the text boxes, ask for
 * confirmation, clamp the quantity again, then call MaemaeTime.주문전송해야함. Choosing another account
 * through the account label clears both tables and the selection, reloads the trade and alarm
 * settings and raises 계좌설정불러옴. Broker query rejections are reported once per distinct message
 * until the account changes.
 */
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

// ═══════════════════════════════════════════════════════════════════════
// 보유 / 미체결 통합 창
// ═══════════════════════════════════════════════════════════════════════
namespace HEALER
{
    /// <summary>
    /// The form owns both DataTables and the selection fields, and every access to them comes from
    /// UI-thread control events or the WinForms timer.
    /// </summary>
    public class FrmHaveNone : XtraForm //DevExpress의 기본 폼
    {
        /// <summary>
        /// Created in StartRefresh, then stopped and disposed in OnFormClosing; a WinForms timer
        /// ticks on the UI thread, which is what lets the refresh methods touch the DataTables and
        /// grids directly.
        /// </summary>
        private System.Windows.Forms.Timer tiRefresh;
        /// <summary>
        /// Holdings rows are keyed by 행키 (종목코드 + "|" + SliceKey), so Rows.Find can update a row in
        /// place on each tick instead of rebuilding the table.
        /// </summary>
        private System.Data.DataTable dtHave;
        /// <summary>
        /// Open-order rows are keyed by 주문번호; an order whose 수정가능수량 reaches zero drops out on the
        /// next refresh.
        /// </summary>
        private System.Data.DataTable dtNone;

        /// <summary>주문창이 참조하는 현재 선택.</summary>
        private JM     선택종목;   // 보유 그리드 행에 대응하는 종목
        /// <summary>
        /// When this is null or not 신용, BtnMd_Click sells from the JM's own have as a cash sale.
        /// </summary>
        private HAVE   선택보유;   // 보유 조각 (신용구분·대출일자 = 상환주문)
        /// <summary>
        /// Looked up through Boyoo.미체결찾기 rather than copied from the grid row, so cancel and amend
        /// read the live 수정가능수량; it is null when the lookup fails, which both buttons reject.
        /// </summary>
        private NONE   선택미체결;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl lblHave;
        private DevExpress.XtraEditors.SidePanel sidePanelNone;
        private DevExpress.XtraGrid.GridControl gridControlNone;
        private DevExpress.XtraGrid.Views.Grid.GridView dgvNone;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn50;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn51;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn52;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn53;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn54;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn55;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn56;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.LabelControl lblNone;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.TextEdit txtCntJJCancel;
        private DevExpress.XtraEditors.CheckEdit rdoMdFix;
        private DevExpress.XtraGrid.GridControl GridControlHave;
        private DevExpress.XtraGrid.Views.Grid.GridView dgvHave;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repoBtnRefleshHigh;
        private DevExpress.XtraEditors.SidePanel sidePanelHave;
        private DevExpress.XtraEditors.SidePanel sidePanel5;
        private DevExpress.XtraEditors.CheckEdit rdoMdSijangga;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.SimpleButton btnMd;
        private DevExpress.XtraEditors.TextEdit txtCntMd;
        private DevExpress.XtraEditors.TextEdit txtPriceMdFix;
        private DevExpress.XtraEditors.PanelControl panelAcc;
        private DevExpress.XtraEditors.SimpleButton btnCash2;
        private DevExpress.XtraEditors.LabelControl lblAcc;
        private DevExpress.XtraEditors.LabelControl lblCash2;
        private DevExpress.XtraEditors.LabelControl labelControl9;
        private DevExpress.XtraEditors.TextEdit txtCash2;
        private DevExpress.XtraEditors.CheckEdit chkNxt;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.LabelControl lblNone2;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn colGubun;
        private DevExpress.XtraGrid.Columns.GridColumn colLoanDt;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.SimpleButton btnJJ;
        private DevExpress.XtraEditors.CheckEdit rdoJJFix;
        private DevExpress.XtraEditors.CheckEdit rdoJJSijangga;
        private DevExpress.XtraEditors.TextEdit txtPriceJJFix;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn9;
        private DevExpress.XtraEditors.LabelControl lblCash;
        private DevExpress.XtraEditors.CheckEdit chkLinkJm;

        public FrmHaveNone()
        {
            // InitializeComponent must run first because every later step uses its controls; the
            // timer is started last so its first Tick finds both tables built and bound.
            InitializeComponent();
            if (Broker.Current != null)
                this.Text = this.Text + "  " + Broker.Current.BrokerName;
            // All three query results share one handler; the matching unsubscribe is in
            // OnFormClosing.
            if (Broker.Current != null) { Broker.Current.CashReceived += Broker_조회결과; Broker.Current.HaveReceived += Broker_조회결과; Broker.Current.NoneReceived += Broker_조회결과; }
            GlobalSetting.ApplyGridColumnMenuAll(this);
            InitDataTables();
            BindGrids();
            BindEvents();

            if (!string.IsNullOrEmpty(Boyoo.현재계좌번호))
                lblAcc.Text = Boyoo.현재계좌번호;
            lblCash.Text = $"현금: {Boyoo.Cash:#,0}";
            // 운용자금 is held in won but shown in units of 10,000, e.g. 3,000,000 shows as 300; zero
            // or a negative value shows 0.
            lblCash2.Text = (Boyoo.운용자금 > 0L ? (Boyoo.운용자금 / 10000L).ToString() : "0");
            StartRefresh();
        }

        // ─── 데이터 테이블 ────────────────────────────────────────
        private void InitDataTables()
        {
            // These column names are the FieldName values the designer's grid columns bind to, so
            // renaming one here needs the same change there; 행키 is a key only and has no grid
            // column.
            dtHave = new System.Data.DataTable();
            dtHave.Columns.Add("행키",         typeof(string));
            dtHave.Columns.Add("종목코드",     typeof(string));
            dtHave.Columns.Add("종목명",       typeof(string));
            dtHave.Columns.Add("구분",         typeof(string));
            dtHave.Columns.Add("대출일",       typeof(string));
            dtHave.Columns.Add("보유수량",     typeof(long));
            dtHave.Columns.Add("매도가능수량", typeof(long));
            dtHave.Columns.Add("평균매수단가", typeof(long));
            dtHave.Columns.Add("현재가",       typeof(double));

            dtHave.Columns.Add("평가손익",     typeof(long));
            dtHave.Columns.Add("수익률",       typeof(double));
            dtHave.PrimaryKey = new DataColumn[] { dtHave.Columns["행키"] };

            dtNone = new System.Data.DataTable();
            dtNone.Columns.Add("거래소",       typeof(string));
            dtNone.Columns.Add("종목명",       typeof(string));
            dtNone.Columns.Add("주문번호",     typeof(string));
            dtNone.Columns.Add("매매구분캡션", typeof(string));
            dtNone.Columns.Add("주문가격",     typeof(long));
            dtNone.Columns.Add("주문수량",     typeof(long));
            dtNone.Columns.Add("체결수량",     typeof(long));
            dtNone.Columns.Add("미체결수량",   typeof(long));
            dtNone.PrimaryKey = new DataColumn[] { dtNone.Columns["주문번호"] };
        }

        private void BindGrids()
        {
            GridControlHave.DataSource = dtHave;
            gridControlNone.DataSource = dtNone;

            dgvHave.ClearSorting();
            // Sorting by name then loan date keeps the slices of one stock together in loan-date
            // order; users cannot change it because the view's AllowSort is off.
            dgvHave.SortInfo.ClearAndAddRange(new[] {
                new GridColumnSortInfo(dgvHave.Columns["종목명"],     ColumnSortOrder.Ascending),
                new GridColumnSortInfo(dgvHave.Columns["대출일"],     ColumnSortOrder.Ascending)
            });

            // 표시 전용 포맷: 종목명 앞 * = 신용, 8자리 대출일은 앞 2자리 생략
            dgvHave.CustomColumnDisplayText += (s, e) =>
            {
                // Negative list-source indexes are not data rows, so nothing is formatted for
                // them.
                if (e.ListSourceRowIndex < 0) return;
                if (e.Column.FieldName == "대출일")
                {
                    string dt = e.Value?.ToString() ?? "";
                    // An 8-character date drops its first two characters, so a yyyyMMdd value
                    // shows as yyMMdd; any other length shows unchanged.
                    if (dt.Length == 8) e.DisplayText = dt.Substring(2);
                    return;
                }
                if (e.Column.FieldName != "종목명") return;
                string gbn = dgvHave.GetListSourceRowCellValue(e.ListSourceRowIndex, "구분")?.ToString() ?? "";
                // An empty 구분 or "현금" marks a cash holding; any other caption puts "*" in front of
                // the name.
                if (gbn.Length > 0 && gbn != "현금")
                    e.DisplayText = "*" + e.Value?.ToString();
            };
        }

        private void BindEvents()
        {
            lblAcc.Click                        += LblAcc_Click;
            dgvHave.FocusedRowChanged           += DgvHave_FocusedRowChanged;
            dgvHave.RowClick                    += DgvHave_RowClick;
            dgvNone.FocusedRowChanged           += DgvNone_FocusedRowChanged;
            dgvNone.RowClick                    += DgvNone_RowClick;

            // Switching to limit price enables the box and pre-fills it with the selected stock's
            // 현재가 truncated to a whole number; switching to market greys it out and leaves its
            // text.
            rdoMdSijangga.CheckedChanged        += (s, e) => { bool fix = !rdoMdSijangga.Checked; txtPriceMdFix.Enabled = fix; txtPriceMdFix.BackColor = fix ? SystemColors.Window : SystemColors.Control; if (fix && 선택종목 != null) txtPriceMdFix.Text = ((long)선택종목.현재가).ToString(); };
            btnMd.Click                         += BtnMd_Click;
            btnCancel.Click                     += BtnCancel_Click;
            btnCash2.Click                      += (s, e) =>
            {
                // Input is in units of 10,000 with commas allowed: 500 becomes 5,000,000 and is
                // refused if that exceeds Boyoo.Cash; zero, negative or non-numeric text shows the
                // prompt instead.
                if (long.TryParse(txtCash2.Text.Replace(",", ""), out long iCash) && iCash > 0)
                {
                    if (iCash * 10000L > Boyoo.Cash) { XtraMessageBox.Show($"운용자금이 현금({Boyoo.Cash:#,0})을 초과할 수 없습니다."); return; }
                    Boyoo.운용자금 = iCash * 10000L;
                    lblCash2.Text = (Boyoo.운용자금 / 10000L).ToString("#,0");
                }
                else
                    XtraMessageBox.Show("운용자금을 입력해주세요.");
            };
            // Same toggle as the sell panel, but the limit box is pre-filled with the selected
            // open order's 주문가격.
            rdoJJSijangga.CheckedChanged        += (s, e) => { bool fix = !rdoJJSijangga.Checked; txtPriceJJFix.Enabled = fix; txtPriceJJFix.BackColor = fix ? SystemColors.Window : SystemColors.Control; if (fix && 선택미체결 != null) txtPriceJJFix.Text = 선택미체결.주문가격.ToString(); };
            btnJJ.Click                         += BtnJJ_Click;

            // 초기 활성 상태
            bool mFix = !rdoMdSijangga.Checked; txtPriceMdFix.Enabled = mFix; txtPriceMdFix.BackColor = mFix ? SystemColors.Window : SystemColors.Control;
            // CheckedChanged fires only on a change, so this and the previous line set the initial
            // state of both price boxes from the designer's default checks.
            bool jFix = !rdoJJSijangga.Checked; txtPriceJJFix.Enabled = jFix; txtPriceJJFix.BackColor = jFix ? SystemColors.Window : SystemColors.Control;
        }

        /// <summary>계좌를 고르고 그 계좌의 매매·알람 설정을 불러온 뒤 (메인 창의 자동매매 체크박스)</summary>
        public event Action 계좌설정불러옴;
        private string _조회거부;   // 이미 알린 거부 사유 (예수금·잔고 조회가 같은 사유로 함께 거부된다)

        // 증권사가 예수금·잔고·미체결 조회를 거부하면 (계좌 비밀번호 오류 등) 그 메시지를 알린다
        private void Broker_조회결과(bool ok, string msg)
        {
            // A success, or a message identical to the last one shown, is ignored, so cash and
            // balance queries rejected for the same reason give one notice; a new reason replaces
            // the stored one.
            if (ok || msg == _조회거부) return;
            _조회거부 = msg;
            // A later success does not clear _조회거부, so the same rejection repeating afterwards
            // stays silent until LblAcc_Click resets it.
            UiNotify.ShowAsync(msg, "잔고/미체결 조회");
        }

        // ─── 계좌선택 ────────────────────────────────────────────
        private void LblAcc_Click(object sender, EventArgs e)
        {
            // Nothing changes unless the dialog returns OK.
            var acc = new FrmAccountSelect();
            if (acc.ShowDialog(this) == DialogResult.OK)
            {
                // Zeroing the counts makes the next RefreshHave and RefreshNone loop over nothing
                // and delete every remaining row, so the timer does not redraw the old account's
                // entries.
                Boyoo.CntHave = 0;
                Boyoo.CntNone = 0;
                dtHave.Rows.Clear();
                dtNone.Rows.Clear();
                // The old selections point at the previous account's objects, so the order buttons
                // must see null until a new row is picked.
                선택종목 = null; 선택보유 = null; 선택미체결 = null;
                labelControl4.Text = "선택한 보유";
                lblNone2.Text = "선택한 미체결";
                lblAcc.Text = Boyoo.현재계좌번호;
                Boyoo.마지막계좌번호 = Boyoo.현재계좌번호;
                Boyoo.마지막계좌비밀번호 = Boyoo.현재계좌비밀번호;
                // A failed save is swallowed so the switch still goes ahead.
                try { GlobalSetting.SaveAccountSetting(); } catch { }
                // 설정 폴더(ProfileDir)가 이 계좌의 것이 됐다: 시작 때처럼 그 계좌의 매매·알람 설정을 불러온다
                TradingOperation.Cnt매매설정 = 0;
                // The trade flags and count are reset before LoadTradeSetting so the previous
                // account's values do not carry over unless the load sets them again.
                TradingOperation.매수가능 = TradingOperation.익절가능 = TradingOperation.손절가능 = false;
                GlobalSetting.LoadTradeSetting();
                GlobalSetting.LoadAlarmSetting();
                계좌설정불러옴?.Invoke();
                TradingOperation.On매매설정변경됨("");   // 열린 매매설정 창이 이 계좌의 목록을 다시 그린다
                // Cleared so a rejection for the new account is shown even if its text matches the
                // old one.
                _조회거부 = null;
                // Issued last, after the settings and the rejection memory are reset.
                ClassEbest.RequestToLS_T0424Have();
            }
        }

        // ═══════════════════ 보유 그리드 ══════════════════════════════

        private void DgvHave_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Negative handles are group or special rows with no DataRow behind them.
            if (e.FocusedRowHandle < 0) return;
            ApplyHaveRowSelection(e.FocusedRowHandle);
        }

        private void DgvHave_RowClick(object sender, RowClickEventArgs e)
        {
            if (e.RowHandle < 0) return;
            // FocusedRowHandle가 이미 같은 값이면 Changed가 안 뜰 수 있어 명시 갱신
            ApplyHaveRowSelection(e.RowHandle);
        }

        private void ApplyHaveRowSelection(int rowHandle)
        {
            DataRow row = dgvHave.GetDataRow(rowHandle);
            if (row == null) return;

            // A code missing from GlobalValue.jmDic ends the method with the previous selection
            // still in place, so the order panel keeps acting on the earlier stock.
            string code = row["종목코드"].ToString();
            if (!GlobalValue.jmDic.TryGetValue(code, out JM jm))
                return;
            선택종목 = jm;
            string rowKey = row["행키"].ToString();
            // The slice part is everything after the first '|': key "X|Y" passes "Y" to FindHave,
            // and a key with no '|' passes an empty string.
            int sep = rowKey.IndexOf('|');
            선택보유 = jm.FindHave(sep >= 0 ? rowKey.Substring(sep + 1) : "");   // 동일 종목 다중 조각 중 클릭한 조각

            string gubun = row["구분"].ToString();
            string loanDt = row["대출일"].ToString();
            string loanDisp = loanDt.Length == 8 ? loanDt.Substring(2) : loanDt;
            // First line is the name; the second is 구분 and the shortened loan date, with an empty
            // 구분 shown as 현금.
            labelControl4.Text = jm.종목명 + "\r\n" + (gubun.Length == 0 ? "현금" : gubun) + (loanDisp.Length > 0 ? "/" + loanDisp : "");

            // 종목연동
            if (chkLinkJm.Checked)
                GlobalCurrent.종목선정(code);

            // 주문창
            txtCntMd.Text = row["매도가능수량"].ToString();
            // Quantity is refilled with the row's 매도가능수량 on every selection, but the price box
            // only when limit mode is chosen.
            if (rdoMdFix.Checked)
                txtPriceMdFix.Text = ((long)jm.현재가).ToString();

            // NXT stays usable only for a stock flagged isNxt whose broker supports it, or when no
            // broker is set; otherwise it is unchecked as well as disabled so the order goes to
            // KRX.
            if (jm.isNxt && (Broker.Current?.SupportsNxt ?? true))
                chkNxt.Enabled = true;
            else { chkNxt.Checked = false; chkNxt.Enabled = false; }
        }

        // ─── 보유 주문 ──────────────────────────────────────────
        private void BtnMd_Click(object sender, EventArgs e)
        {
            // Copying the selection into locals means a row click while the confirmation dialog is
            // open cannot change which holding the order is for.
            JM jm = 선택종목;
            HAVE sel = 선택보유;
            if (jm == null) { XtraMessageBox.Show("보유종목을 선택해주세요."); return; }
            if (!long.TryParse(txtCntMd.Text, out long qty) || qty <= 0) { XtraMessageBox.Show("매도수량을 입력해주세요."); return; }

            // "000"=일반매도, 신용이면 신용구분코드(없으면 증권사별 기본값)
            string lnGb = "000";
            string loanDt = "";
            // 대주 slices are refused before the slice is used for anything else.
            if (sel != null && sel.is대주)
            {
                // 대주는 환매수로 상환해야 하므로 매도 주문 불가
                XtraMessageBox.Show("대주 잔고는 매도(상환) 주문으로 처리할 수 없습니다.\nHTS에서 환매수로 상환해주세요.");
                return;
            }
            HAVE orderHav;
            if (sel != null && sel.is신용)
            {
                orderHav = sel;
                // A credit slice with no 신용구분코드 gets a broker-dependent default, one value for
                // YujinBroker and another otherwise; loanDt travels with it so the order names
                // that loan.
                lnGb   = string.IsNullOrEmpty(sel.신용구분코드) ? (Broker.Current is YujinBroker ? "030" : "02") : sel.신용구분코드;
                loanDt = sel.대출일자;
            }
            else orderHav = jm.have;     // 현금매도
            // A missing jm.have and a zero count both stop here, so a holding with nothing
            // sellable never reaches the dialog.
            if (orderHav == null || orderHav.매도가능수량 <= 0) { XtraMessageBox.Show("매도가능수량이 없습니다."); return; }
            // 보유 초과 주문 방지
            if (qty > orderHav.매도가능수량) { XtraMessageBox.Show($"매도가능수량({orderHav.매도가능수량:#,0}주)으로 조정합니다."); qty = orderHav.매도가능수량; }

            // Market orders keep price 0; limit orders need a positive whole number in the price
            // box.
            bool sj = rdoMdSijangga.Checked;
            string hogaGb = sj ? "03" : "00";
            long price = 0;
            if (!sj && (!long.TryParse(txtPriceMdFix.Text, out price) || price <= 0))
            { XtraMessageBox.Show("지정가를 입력해주세요."); return; }

            string gubun  = sj ? "시장가" : $"지정가 {price:#,0}원";
            string exch   = chkNxt.Checked ? "NXT" : "KRX";
            // Any code other than "000" marks a credit repayment, which adds the loan-date line to
            // the confirmation.
            string kind   = lnGb != "000" ? "\n구  분: 상환매도 (대출일 " + loanDt + ")" : "";

            if (XtraMessageBox.Show(
                $"\n종목명: {jm.종목명} ({jm.종목코드})     \n수  량: {qty:#,0}주\n유  형: {gubun}\n거래소: {exch}{kind}\n\n매도 하시겠습니까?\n",
                "매도 확인", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // 확인창이 떠 있는 동안 매도가능수량이 바뀌었을 수 있으므로 다시 제한한다.
                long availNow = Math.Min(qty, orderHav.매도가능수량);
                if (availNow <= 0) { XtraMessageBox.Show("매도가능수량이 없습니다(확인 중 변경됨)."); return; }
                // 매도가능수량조정 receives the negated quantity before the order is handed to MaemaeTime,
                // the same order of steps the cancel and amend buttons follow with 수정가능수량조정.
                orderHav.매도가능수량조정(-availNow);
                // Sell side is passed as "1" with 신정취.신규주문, the chosen exchange, price and hoga
                // code, plus the credit code and loan date; the order-number argument is empty for
                // a new order.
                MaemaeTime.주문전송해야함("", exch, jm, 신정취.신규주문, availNow, price,
                    "1"/*매도*/, hogaGb, "", lnGb, loanDt);
            }
        }

        // ═══════════════════ 미체결 그리드 ══════════════════════

        private void DgvNone_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (e.FocusedRowHandle < 0) return;
            ApplyNoneRowSelection(e.FocusedRowHandle);
        }

        private void DgvNone_RowClick(object sender, RowClickEventArgs e)
        {
            if (e.RowHandle < 0) return;
            ApplyNoneRowSelection(e.RowHandle);
        }

        private void ApplyNoneRowSelection(int rowHandle)
        {
            DataRow row = dgvNone.GetDataRow(rowHandle);
            if (row == null) return;
            string orderNo = row["주문번호"].ToString();
            string name = row["종목명"].ToString();
            string gubun = row["매매구분캡션"].ToString();
            // Looks the order up by account and number so the stored selection is the NONE object
            // itself rather than a copy of the row.
            NONE n = Boyoo.미체결찾기(Boyoo.현재계좌번호, orderNo);
            선택미체결 = n;

            lblNone2.Text = name + "\r\n" + gubun + "/" + orderNo;
            // Pre-fills the quantity with 수정가능수량, or 0 when the lookup found nothing.
            txtCntJJCancel.Text = (n?.수정가능수량.ToString() ?? "0");

            // 해당 종목 연동
            if (chkLinkJm.Checked && 선택미체결 != null && !string.IsNullOrEmpty(선택미체결.종목코드))
            {
                GlobalCurrent.종목선정(선택미체결.종목코드);
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            NONE n = 선택미체결;
            if (n == null) { XtraMessageBox.Show("미체결 항목을 선택해주세요."); return; }
            if (!long.TryParse(txtCntJJCancel.Text, out long cancelQty) || cancelQty <= 0) { XtraMessageBox.Show("취소수량을 입력해주세요."); return; }
            // The requested quantity must be from 1 to 수정가능수량 at click time, and is clamped again
            // after the dialog.
            if (cancelQty > n.수정가능수량) { XtraMessageBox.Show($"취소 가능 수량({n.수정가능수량})을 초과합니다."); return; }

            string sideKo = n.매도수구분 == MDMSGB.매도 ? "매도" : "매수";
            if (XtraMessageBox.Show(
                $"\n{n.종목명} ({n.종목코드})\n{sideKo} {cancelQty:#,0}주\n\n취소하시겠습니까?\n",
                "주문 취소", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                long cancelable = Math.Min(cancelQty, n.수정가능수량);   // 확인창 중 체결됐을 수 있음
                if (cancelable <= 0) { XtraMessageBox.Show("취소 가능한 수량이 없습니다(확인 중 변경됨)."); return; }
                // Cancel reuses the order's own 주문가격 and 호가유형코드, with side "1" for sell or "2" for
                // buy, and "000" with an empty loan date.
                n.수정가능수량조정(-1, cancelable);
                MaemaeTime.주문전송해야함("", "", n.jm, 신정취.취소주문, cancelable, n.주문가격,
                    n.매도수구분 == MDMSGB.매도 ? "1" : "2", n.호가유형코드, n.주문번호, "000", "");
            }
        }

        private void BtnJJ_Click(object sender, EventArgs e)
        {
            NONE n = 선택미체결;
            if (n == null) { XtraMessageBox.Show("미체결 항목을 선택해주세요."); return; }
            // Unlike cancel, a zero 수정가능수량 is refused before the quantity is even parsed.
            if (n.수정가능수량 <= 0) { XtraMessageBox.Show("정정 가능한 수량이 없습니다."); return; }
            if (!long.TryParse(txtCntJJCancel.Text, out long fixQty) || fixQty <= 0)
            { XtraMessageBox.Show("정정수량을 입력해주세요."); return; }
            if (fixQty > n.수정가능수량)
            { XtraMessageBox.Show($"정정 가능 수량({n.수정가능수량})을 초과합니다."); return; }

            long fixPrice = 0;
            string hoga = "";
            // Market amendment sends price 0 with code "03"; limit sends the typed price with
            // "00", the same codes BtnMd_Click uses.
            if (rdoJJSijangga.Checked)
            {
                fixPrice = 0;
                hoga = "03";
            }
            else
            {
                if (!long.TryParse(txtPriceJJFix.Text, out fixPrice) || fixPrice <= 0)
                { XtraMessageBox.Show("정정 가격을 입력해주세요."); txtPriceJJFix.Focus(); return; }
                hoga = "00";
            }

            string sideKo = n.매도수구분 == MDMSGB.매도 ? "매도" : "매수";
            string priceDisp = rdoJJSijangga.Checked ? "시장가" : $"{fixPrice:#,0}원";

            if (XtraMessageBox.Show(
                $"\n{n.종목명} ({n.종목코드})\n{sideKo} {fixQty:#,0}주 → {priceDisp}\n\n정정하시겠습니까?\n",
                "주문 정정", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                long fixable = Math.Min(fixQty, n.수정가능수량);   // 확인창 중 체결됐을 수 있음
                if (fixable <= 0) { XtraMessageBox.Show("정정 가능한 수량이 없습니다."); return; }
                n.수정가능수량조정(-1, fixable);
                // Sends 신정취.정정주문 against the original 주문번호 with the new price and hoga code; the
                // exchange argument is left empty, as in cancel.
                MaemaeTime.주문전송해야함("", "", n.jm, 신정취.정정주문, fixable, fixPrice,
                    n.매도수구분 == MDMSGB.매도 ? "1" : "2", hoga, n.주문번호, "000", "");
            }
        }

        // 타이머 폴링 (DataTable은 UI 스레드에서만 접근)
        private void StartRefresh()
        {
            // Every 300 ms the cash labels, holdings and open orders are redrawn, in that order,
            // from Boyoo's current state.
            tiRefresh = new System.Windows.Forms.Timer { Interval = 300 };
            tiRefresh.Tick += (s, e) => { RefreshCash(); RefreshHave(); RefreshNone(); };
            tiRefresh.Start();
        }

        private void RefreshCash()
        {
            lblCash.Text = $"현금: {Boyoo.Cash:#,0}";
            // 운용자금 is shown in units of 10,000 with thousands separators.
            lblCash2.Text = $"운용: {Boyoo.운용자금 / 10000:#,0}";
        }

        /// <summary>
        /// Reused across ticks: cleared, filled with every key seen in the pass, then used to
        /// delete unseen rows, walking backwards so RemoveAt does not shift rows not yet checked.
        /// </summary>
        private readonly HashSet<string> _activeKeysHave = new HashSet<string>();
        private readonly HashSet<string> _activeKeysNone = new HashSet<string>();

        private void RefreshHave()
        {
            // The count is read once, so entries added to ArrayHave during the pass wait for the
            // next tick; null slots are skipped.
            int cnt = Boyoo.CntHave;
            long buyAmt = 0, evalAmt = 0;

            _activeKeysHave.Clear();
            for (int i = 0; i < cnt; i++)
            {
                HAVE h = Boyoo.ArrayHave[i];
                if (h == null) continue;

                string key = h.jm.종목코드 + "|" + h.SliceKey;   // 대출일별 조각은 행을 합치지 않고 분리
                _activeKeysHave.Add(key);
                // 현재가U is used when positive, otherwise 현재가.
                double prc = h.jm.현재가U > 0 ? h.jm.현재가U : h.jm.현재가;
                // Profit is quantity times price minus quantity times average cost, e.g. 10 shares
                // at 1,100 against a 1,000 average gives 11,000 − 10,000 = 1,000.
                long evl = (long)(h.보유수량 * prc) - (h.보유수량 * h.평균매수단가);
                // Rate is the price change over average cost in percent minus GlobalSetting.수수료율:
                // the same example gives 10 − 수수료율, and an average cost of 0 gives 0.
                double rat = h.평균매수단가 > 0 ? ((prc - h.평균매수단가) * 100.0 / h.평균매수단가) - GlobalSetting.수수료율 : 0;

                buyAmt += h.보유수량 * h.평균매수단가;
                evalAmt += evl;

                // Found rows are updated in place and only unknown keys add a row, so the table is
                // never rebuilt as a whole.
                DataRow row = dtHave.Rows.Find(key);
                if (row == null) { row = dtHave.NewRow(); row["행키"] = key; dtHave.Rows.Add(row); }
                row["종목코드"] = h.jm.종목코드;
                row["종목명"]   = h.종목명;
                row["구분"]     = h.구분캡션;
                row["대출일"]   = h.대출일자;
                row["보유수량"] = h.보유수량;
                row["매도가능수량"] = h.매도가능수량;
                row["평균매수단가"] = h.평균매수단가;
                row["현재가"]   = prc;
                row["평가손익"] = evl;
                row["수익률"]   = rat;
            }

            // 사라진 조각의 행 제거
            for (int i = dtHave.Rows.Count - 1; i >= 0; i--)
                if (!_activeKeysHave.Contains(dtHave.Rows[i]["행키"].ToString()))
                    dtHave.Rows.RemoveAt(i);

            // Total rate divides summed profit by summed cost, e.g. 1,000 over 10,000 is 10.00%,
            // and is 0 with no cost; the count shown is Boyoo.CntHave, null slots included.
            double totalRate = buyAmt > 0 ? ((double)evalAmt / (double)buyAmt) * 100.0 : 0;
            lblHave.Text = $"보유({cnt})   {buyAmt:#,0}   {evalAmt:#,0}   {totalRate:F2}%";

            // RefreshData makes the view re-read the table after the batch of changes.
            dgvHave.RefreshData();
        }

        private void RefreshNone()
        {
            int cnt = Boyoo.CntNone;
            long money = 0;
            int rowCnt = 0;

            _activeKeysNone.Clear();
            for (int i = 0; i < cnt; i++)
            {
                NONE n = Boyoo.ArrayNone[i];
                if (n == null) continue;
                if (n.수정가능수량 <= 0) continue;  // 완전 체결된 건 미체결 목록에서 제거

                string key = n.주문번호;
                _activeKeysNone.Add(key);
                // The total uses 주문가격 times the full 주문수량, not the unfilled part, e.g. 100 shares
                // at 5,000 add 500,000 even when 40 are filled.
                money += n.주문가격 * n.주문수량;
                // rowCnt counts only listed orders, so the header can be smaller than
                // Boyoo.CntNone.
                rowCnt++;

                DataRow row = dtNone.Rows.Find(key);
                if (row == null) { row = dtNone.NewRow(); row["주문번호"] = key; dtNone.Rows.Add(row); }
                row["거래소"] = n.거래소구분;
                row["종목명"] = n.종목명;
                // Credit orders read 상환매도 or 융자매수, all others 매도 or 매수.
                row["매매구분캡션"] = (n.is신용 ? (n.매도수구분 == MDMSGB.매도 ? "상환매도" : "융자매수") : (n.매도수구분 == MDMSGB.매도 ? "매도" : "매수"));
                row["주문가격"] = n.주문가격;
                row["주문수량"] = n.주문수량;
                row["체결수량"] = n.체결수량;
                row["미체결수량"] = n.미체결수량;
            }

            for (int i = dtNone.Rows.Count - 1; i >= 0; i--)
                if (!_activeKeysNone.Contains(dtNone.Rows[i]["주문번호"].ToString()))
                    dtNone.Rows.RemoveAt(i);

            lblNone.Text = $"미체결({rowCnt})   {money:#,0}";
            dgvNone.RefreshData();
        }

        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            // Stopping the timer ends the redraws as the form closes; detaching the handlers keeps
            // the broker's events from holding a reference to this form.
            tiRefresh?.Stop(); tiRefresh?.Dispose();
            if (Broker.Current != null) { Broker.Current.CashReceived -= Broker_조회결과; Broker.Current.HaveReceived -= Broker_조회결과; Broker.Current.NoneReceived -= Broker_조회결과; }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components, if any, before the base form disposes its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: the account bar on top, the holdings panel under it and the
        /// open-order panel filling the rest, each with a 200-pixel order panel docked right; the
        /// market-price radios start checked and NXT and 연동 start on.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions5 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmHaveNone));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.lblHave = new DevExpress.XtraEditors.LabelControl();
            this.sidePanelNone = new DevExpress.XtraEditors.SidePanel();
            this.gridControlNone = new DevExpress.XtraGrid.GridControl();
            this.dgvNone = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn50 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn51 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn52 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn53 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn54 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn55 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn56 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.lblNone = new DevExpress.XtraEditors.LabelControl();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.lblNone2 = new DevExpress.XtraEditors.LabelControl();
            this.btnJJ = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.rdoJJFix = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.rdoJJSijangga = new DevExpress.XtraEditors.CheckEdit();
            this.txtPriceJJFix = new DevExpress.XtraEditors.TextEdit();
            this.txtCntJJCancel = new DevExpress.XtraEditors.TextEdit();
            this.rdoMdFix = new DevExpress.XtraEditors.CheckEdit();
            this.GridControlHave = new DevExpress.XtraGrid.GridControl();
            this.dgvHave = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGubun = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLoanDt = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.repoBtnRefleshHigh = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.sidePanelHave = new DevExpress.XtraEditors.SidePanel();
            this.sidePanel5 = new DevExpress.XtraEditors.SidePanel();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.btnMd = new DevExpress.XtraEditors.SimpleButton();
            this.txtCntMd = new DevExpress.XtraEditors.TextEdit();
            this.chkNxt = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.rdoMdSijangga = new DevExpress.XtraEditors.CheckEdit();
            this.txtPriceMdFix = new DevExpress.XtraEditors.TextEdit();
            this.panelAcc = new DevExpress.XtraEditors.PanelControl();
            this.chkLinkJm = new DevExpress.XtraEditors.CheckEdit();
            this.btnCash2 = new DevExpress.XtraEditors.SimpleButton();
            this.lblAcc = new DevExpress.XtraEditors.LabelControl();
            this.lblCash2 = new DevExpress.XtraEditors.LabelControl();
            this.lblCash = new DevExpress.XtraEditors.LabelControl();
            this.labelControl9 = new DevExpress.XtraEditors.LabelControl();
            this.txtCash2 = new DevExpress.XtraEditors.TextEdit();
            this.sidePanelNone.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlNone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvNone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rdoJJFix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoJJSijangga.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPriceJJFix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCntJJCancel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoMdFix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridControlHave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvHave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repoBtnRefleshHigh)).BeginInit();
            this.sidePanelHave.SuspendLayout();
            this.sidePanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCntMd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNxt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoMdSijangga.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPriceMdFix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAcc)).BeginInit();
            this.panelAcc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkLinkJm.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCash2.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblHave
            // 
            this.lblHave.Appearance.Font = new System.Drawing.Font("굴림", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblHave.Appearance.ForeColor = System.Drawing.Color.LimeGreen;
            this.lblHave.Appearance.Options.UseFont = true;
            this.lblHave.Appearance.Options.UseForeColor = true;
            this.lblHave.Location = new System.Drawing.Point(10, 6);
            this.lblHave.Name = "lblHave";
            this.lblHave.Size = new System.Drawing.Size(40, 19);
            this.lblHave.TabIndex = 56;
            this.lblHave.Text = "보유";
            // 
            // sidePanelNone
            // 
            this.sidePanelNone.BorderThickness = 2;
            this.sidePanelNone.Controls.Add(this.gridControlNone);
            this.sidePanelNone.Controls.Add(this.panelControl1);
            this.sidePanelNone.Controls.Add(this.panelControl3);
            this.sidePanelNone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sidePanelNone.Location = new System.Drawing.Point(0, 463);
            this.sidePanelNone.Name = "sidePanelNone";
            this.sidePanelNone.Size = new System.Drawing.Size(1200, 297);
            this.sidePanelNone.TabIndex = 1;
            this.sidePanelNone.Text = "sidePanel1";
            // 
            // gridControlNone
            // 
            this.gridControlNone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlNone.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gridControlNone.Location = new System.Drawing.Point(0, 34);
            this.gridControlNone.MainView = this.dgvNone;
            this.gridControlNone.Name = "gridControlNone";
            this.gridControlNone.Size = new System.Drawing.Size(1000, 263);
            this.gridControlNone.TabIndex = 3;
            this.gridControlNone.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.dgvNone});
            // 
            // dgvNone
            // 
            this.dgvNone.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.dgvNone.Appearance.HeaderPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.dgvNone.AutoFillColumn = this.gridColumn50;
            this.dgvNone.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.dgvNone.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn8,
            this.gridColumn50,
            this.gridColumn51,
            this.gridColumn52,
            this.gridColumn53,
            this.gridColumn54,
            this.gridColumn55,
            this.gridColumn56});
            this.dgvNone.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
            this.dgvNone.GridControl = this.gridControlNone;
            this.dgvNone.Name = "dgvNone";
            this.dgvNone.OptionsBehavior.Editable = false;
            this.dgvNone.OptionsCustomization.AllowFilter = false;
            this.dgvNone.OptionsCustomization.AllowSort = false;
            this.dgvNone.OptionsFilter.AllowFilterEditor = false;
            this.dgvNone.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.dgvNone.OptionsView.ShowGroupPanel = false;
            this.dgvNone.OptionsView.ShowIndicator = false;
            this.dgvNone.RowHeight = 26;
            this.dgvNone.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            // 
            // gridColumn50
            // 
            this.gridColumn50.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn50.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.gridColumn50.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn50.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn50.Caption = "종목";
            this.gridColumn50.FieldName = "종목명";
            this.gridColumn50.MinWidth = 19;
            this.gridColumn50.Name = "gridColumn50";
            this.gridColumn50.OptionsColumn.AllowEdit = false;
            this.gridColumn50.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn50.OptionsColumn.ReadOnly = true;
            this.gridColumn50.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn50.OptionsFilter.AllowFilter = false;
            this.gridColumn50.Visible = true;
            this.gridColumn50.VisibleIndex = 1;
            this.gridColumn50.Width = 182;
            // 
            // gridColumn8
            // 
            this.gridColumn8.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn8.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn8.Caption = "거래소";
            this.gridColumn8.FieldName = "거래소";
            this.gridColumn8.Name = "gridColumn8";
            this.gridColumn8.Visible = true;
            this.gridColumn8.VisibleIndex = 0;
            this.gridColumn8.Width = 60;
            // 
            // gridColumn51
            // 
            this.gridColumn51.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn51.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn51.Caption = "주문번호";
            this.gridColumn51.FieldName = "주문번호";
            this.gridColumn51.Name = "gridColumn51";
            this.gridColumn51.OptionsColumn.AllowEdit = false;
            this.gridColumn51.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn51.OptionsColumn.ReadOnly = true;
            this.gridColumn51.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn51.OptionsFilter.AllowFilter = false;
            this.gridColumn51.Visible = true;
            this.gridColumn51.VisibleIndex = 7;
            this.gridColumn51.Width = 94;
            // 
            // gridColumn52
            // 
            this.gridColumn52.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn52.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn52.Caption = "매매구분";
            this.gridColumn52.FieldName = "매매구분캡션";
            this.gridColumn52.Name = "gridColumn52";
            this.gridColumn52.OptionsColumn.AllowEdit = false;
            this.gridColumn52.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn52.OptionsColumn.ReadOnly = true;
            this.gridColumn52.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn52.OptionsFilter.AllowFilter = false;
            this.gridColumn52.Visible = true;
            this.gridColumn52.VisibleIndex = 2;
            this.gridColumn52.Width = 86;
            // 
            // gridColumn53
            // 
            this.gridColumn53.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn53.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn53.Caption = "주문가격";
            this.gridColumn53.DisplayFormat.FormatString = "#,#";
            this.gridColumn53.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn53.FieldName = "주문가격";
            this.gridColumn53.Name = "gridColumn53";
            this.gridColumn53.OptionsColumn.AllowEdit = false;
            this.gridColumn53.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn53.OptionsColumn.ReadOnly = true;
            this.gridColumn53.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn53.OptionsFilter.AllowFilter = false;
            this.gridColumn53.Visible = true;
            this.gridColumn53.VisibleIndex = 3;
            this.gridColumn53.Width = 86;
            // 
            // gridColumn54
            // 
            this.gridColumn54.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn54.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn54.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn54.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn54.Caption = "주문수량";
            this.gridColumn54.DisplayFormat.FormatString = "#,#";
            this.gridColumn54.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn54.FieldName = "주문수량";
            this.gridColumn54.MinWidth = 19;
            this.gridColumn54.Name = "gridColumn54";
            this.gridColumn54.OptionsColumn.AllowEdit = false;
            this.gridColumn54.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn54.OptionsColumn.ReadOnly = true;
            this.gridColumn54.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn54.OptionsFilter.AllowFilter = false;
            this.gridColumn54.Visible = true;
            this.gridColumn54.VisibleIndex = 4;
            this.gridColumn54.Width = 86;
            // 
            // gridColumn55
            // 
            this.gridColumn55.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn55.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn55.Caption = "체결수량";
            this.gridColumn55.DisplayFormat.FormatString = "#,#";
            this.gridColumn55.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn55.FieldName = "체결수량";
            this.gridColumn55.Name = "gridColumn55";
            this.gridColumn55.OptionsColumn.AllowEdit = false;
            this.gridColumn55.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn55.OptionsColumn.ReadOnly = true;
            this.gridColumn55.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn55.OptionsFilter.AllowFilter = false;
            this.gridColumn55.Visible = true;
            this.gridColumn55.VisibleIndex = 5;
            this.gridColumn55.Width = 86;
            // 
            // gridColumn56
            // 
            this.gridColumn56.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn56.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn56.Caption = "미체결";
            this.gridColumn56.DisplayFormat.FormatString = "#,#";
            this.gridColumn56.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn56.FieldName = "미체결수량";
            this.gridColumn56.Name = "gridColumn56";
            this.gridColumn56.OptionsColumn.AllowEdit = false;
            this.gridColumn56.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn56.OptionsColumn.ReadOnly = true;
            this.gridColumn56.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn56.OptionsFilter.AllowFilter = false;
            this.gridColumn56.Visible = true;
            this.gridColumn56.VisibleIndex = 6;
            this.gridColumn56.Width = 86;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.lblNone);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(1000, 34);
            this.panelControl1.TabIndex = 0;
            // 
            // lblNone
            // 
            this.lblNone.Appearance.Font = new System.Drawing.Font("굴림", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblNone.Appearance.ForeColor = System.Drawing.Color.LimeGreen;
            this.lblNone.Appearance.Options.UseFont = true;
            this.lblNone.Appearance.Options.UseForeColor = true;
            this.lblNone.Location = new System.Drawing.Point(10, 6);
            this.lblNone.Name = "lblNone";
            this.lblNone.Size = new System.Drawing.Size(60, 19);
            this.lblNone.TabIndex = 49;
            this.lblNone.Text = "미체결";
            // 
            // panelControl3
            // 
            this.panelControl3.Controls.Add(this.lblNone2);
            this.panelControl3.Controls.Add(this.btnJJ);
            this.panelControl3.Controls.Add(this.btnCancel);
            this.panelControl3.Controls.Add(this.rdoJJFix);
            this.panelControl3.Controls.Add(this.labelControl1);
            this.panelControl3.Controls.Add(this.rdoJJSijangga);
            this.panelControl3.Controls.Add(this.txtPriceJJFix);
            this.panelControl3.Controls.Add(this.txtCntJJCancel);
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelControl3.Location = new System.Drawing.Point(1000, 0);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(200, 297);
            this.panelControl3.TabIndex = 4;
            // 
            // lblNone2
            // 
            this.lblNone2.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblNone2.Appearance.Options.UseFont = true;
            this.lblNone2.Appearance.Options.UseTextOptions = true;
            this.lblNone2.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.lblNone2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.lblNone2.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.lblNone2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblNone2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblNone2.Location = new System.Drawing.Point(16, 11);
            this.lblNone2.Name = "lblNone2";
            this.lblNone2.Size = new System.Drawing.Size(176, 39);
            this.lblNone2.TabIndex = 51;
            this.lblNone2.Text = "선택한 미체결";
            // 
            // btnJJ
            // 
            this.btnJJ.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnJJ.Appearance.ForeColor = System.Drawing.Color.LightSkyBlue;
            this.btnJJ.Appearance.Options.UseFont = true;
            this.btnJJ.Appearance.Options.UseForeColor = true;
            this.btnJJ.Location = new System.Drawing.Point(16, 190);
            this.btnJJ.Name = "btnJJ";
            this.btnJJ.Size = new System.Drawing.Size(72, 28);
            this.btnJJ.TabIndex = 19;
            this.btnJJ.Text = "정정";
            // 
            // btnCancel
            // 
            this.btnCancel.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnCancel.Appearance.ForeColor = System.Drawing.Color.LightSkyBlue;
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.Appearance.Options.UseForeColor = true;
            this.btnCancel.Location = new System.Drawing.Point(95, 190);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 28);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "취소";
            // 
            // rdoJJFix
            // 
            this.rdoJJFix.Location = new System.Drawing.Point(78, 116);
            this.rdoJJFix.Name = "rdoJJFix";
            this.rdoJJFix.Properties.Caption = "지정가:";
            this.rdoJJFix.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.rdoJJFix.Properties.RadioGroupIndex = 2;
            this.rdoJJFix.Size = new System.Drawing.Size(59, 20);
            this.rdoJJFix.TabIndex = 24;
            this.rdoJJFix.TabStop = false;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(16, 84);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(30, 13);
            this.labelControl1.TabIndex = 49;
            this.labelControl1.Text = "수량:";
            // 
            // rdoJJSijangga
            // 
            this.rdoJJSijangga.EditValue = true;
            this.rdoJJSijangga.Location = new System.Drawing.Point(16, 116);
            this.rdoJJSijangga.Name = "rdoJJSijangga";
            this.rdoJJSijangga.Properties.Caption = "시장가";
            this.rdoJJSijangga.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.rdoJJSijangga.Properties.RadioGroupIndex = 2;
            this.rdoJJSijangga.Size = new System.Drawing.Size(59, 20);
            this.rdoJJSijangga.TabIndex = 23;
            // 
            // txtPriceJJFix
            // 
            this.txtPriceJJFix.Location = new System.Drawing.Point(84, 145);
            this.txtPriceJJFix.Name = "txtPriceJJFix";
            this.txtPriceJJFix.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtPriceJJFix.Properties.Appearance.ForeColor = System.Drawing.Color.Black;
            this.txtPriceJJFix.Properties.Appearance.Options.UseFont = true;
            this.txtPriceJJFix.Properties.Appearance.Options.UseForeColor = true;
            this.txtPriceJJFix.Properties.Appearance.Options.UseTextOptions = true;
            this.txtPriceJJFix.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtPriceJJFix.Properties.MaxLength = 10;
            this.txtPriceJJFix.Size = new System.Drawing.Size(83, 22);
            this.txtPriceJJFix.TabIndex = 46;
            // 
            // txtCntJJCancel
            // 
            this.txtCntJJCancel.Location = new System.Drawing.Point(84, 79);
            this.txtCntJJCancel.Name = "txtCntJJCancel";
            this.txtCntJJCancel.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtCntJJCancel.Properties.Appearance.Options.UseFont = true;
            this.txtCntJJCancel.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCntJJCancel.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtCntJJCancel.Properties.MaxLength = 10;
            this.txtCntJJCancel.Size = new System.Drawing.Size(83, 22);
            this.txtCntJJCancel.TabIndex = 50;
            // 
            // rdoMdFix
            // 
            this.rdoMdFix.Location = new System.Drawing.Point(82, 112);
            this.rdoMdFix.Name = "rdoMdFix";
            this.rdoMdFix.Properties.Caption = "지정가:";
            this.rdoMdFix.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.rdoMdFix.Properties.RadioGroupIndex = 2;
            this.rdoMdFix.Size = new System.Drawing.Size(59, 20);
            this.rdoMdFix.TabIndex = 24;
            this.rdoMdFix.TabStop = false;
            // 
            // GridControlHave
            // 
            this.GridControlHave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridControlHave.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.GridControlHave.Location = new System.Drawing.Point(0, 34);
            this.GridControlHave.MainView = this.dgvHave;
            this.GridControlHave.Name = "GridControlHave";
            this.GridControlHave.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1,
            this.repositoryItemMemoEdit1,
            this.repoBtnRefleshHigh});
            this.GridControlHave.Size = new System.Drawing.Size(1000, 386);
            this.GridControlHave.TabIndex = 2;
            this.GridControlHave.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.dgvHave});
            // 
            // dgvHave
            // 
            this.dgvHave.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.dgvHave.Appearance.HeaderPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.dgvHave.AutoFillColumn = this.gridColumn2;
            this.dgvHave.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.dgvHave.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.colGubun,
            this.colLoanDt,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn9,
            this.gridColumn5,
            this.gridColumn6,
            this.gridColumn7});
            this.dgvHave.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFullFocus;
            this.dgvHave.GridControl = this.GridControlHave;
            this.dgvHave.Name = "dgvHave";
            this.dgvHave.OptionsBehavior.Editable = false;
            this.dgvHave.OptionsCustomization.AllowFilter = false;
            this.dgvHave.OptionsCustomization.AllowSort = false;
            this.dgvHave.OptionsFilter.AllowFilterEditor = false;
            this.dgvHave.OptionsPrint.AutoWidth = false;
            this.dgvHave.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.dgvHave.OptionsSelection.EnableAppearanceHideSelection = false;
            this.dgvHave.OptionsView.ColumnAutoWidth = false;
            this.dgvHave.OptionsView.RowAutoHeight = true;
            this.dgvHave.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.dgvHave.OptionsView.ShowGroupPanel = false;
            this.dgvHave.OptionsView.ShowIndicator = false;
            this.dgvHave.RowHeight = 26;
            this.dgvHave.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "종목명";
            this.gridColumn2.FieldName = "종목명";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 3;
            this.gridColumn2.Width = 150;
            // 
            // gridColumn1
            // 
            this.gridColumn1.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn1.Caption = "종목코드";
            this.gridColumn1.FieldName = "종목코드";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 2;
            // 
            // colGubun
            // 
            this.colGubun.AppearanceCell.Options.UseTextOptions = true;
            this.colGubun.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colGubun.Caption = "구분";
            this.colGubun.FieldName = "구분";
            this.colGubun.MaxWidth = 45;
            this.colGubun.MinWidth = 45;
            this.colGubun.Name = "colGubun";
            this.colGubun.Visible = true;
            this.colGubun.VisibleIndex = 0;
            this.colGubun.Width = 45;
            // 
            // colLoanDt
            // 
            this.colLoanDt.AppearanceCell.Options.UseTextOptions = true;
            this.colLoanDt.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colLoanDt.Caption = "대출일";
            this.colLoanDt.FieldName = "대출일";
            this.colLoanDt.MaxWidth = 70;
            this.colLoanDt.MinWidth = 70;
            this.colLoanDt.Name = "colLoanDt";
            this.colLoanDt.Visible = true;
            this.colLoanDt.VisibleIndex = 1;
            this.colLoanDt.Width = 70;
            // 
            // gridColumn3
            // 
            this.gridColumn3.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn3.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn3.Caption = "보유수량";
            this.gridColumn3.DisplayFormat.FormatString = "#,0";
            this.gridColumn3.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn3.FieldName = "보유수량";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 4;
            this.gridColumn3.Width = 85;
            // 
            // gridColumn4
            // 
            this.gridColumn4.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn4.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn4.Caption = "매도가능";
            this.gridColumn4.DisplayFormat.FormatString = "#,0";
            this.gridColumn4.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn4.FieldName = "매도가능수량";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 5;
            this.gridColumn4.Width = 85;
            // 
            // gridColumn9
            // 
            this.gridColumn9.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn9.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn9.Caption = "매수단가";
            this.gridColumn9.DisplayFormat.FormatString = "#,0";
            this.gridColumn9.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn9.FieldName = "평균매수단가";
            this.gridColumn9.Name = "gridColumn9";
            this.gridColumn9.Visible = true;
            this.gridColumn9.VisibleIndex = 6;
            this.gridColumn9.Width = 85;
            // 
            // gridColumn5
            // 
            this.gridColumn5.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn5.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn5.Caption = "현재가";
            this.gridColumn5.DisplayFormat.FormatString = "#,0";
            this.gridColumn5.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn5.FieldName = "현재가";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 7;
            this.gridColumn5.Width = 85;
            // 
            // gridColumn6
            // 
            this.gridColumn6.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn6.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn6.Caption = "평가손익";
            this.gridColumn6.DisplayFormat.FormatString = "#,0";
            this.gridColumn6.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn6.FieldName = "평가손익";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 8;
            this.gridColumn6.Width = 85;
            // 
            // gridColumn7
            // 
            this.gridColumn7.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn7.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.gridColumn7.Caption = "수익률";
            this.gridColumn7.DisplayFormat.FormatString = "0.00";
            this.gridColumn7.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn7.FieldName = "수익률";
            this.gridColumn7.Name = "gridColumn7";
            this.gridColumn7.Visible = true;
            this.gridColumn7.VisibleIndex = 9;
            this.gridColumn7.Width = 85;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.AutoWidth = true;
            this.repositoryItemCheckEdit1.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.CheckBox;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // repositoryItemMemoEdit1
            // 
            this.repositoryItemMemoEdit1.Appearance.Options.UseTextOptions = true;
            this.repositoryItemMemoEdit1.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.repositoryItemMemoEdit1.Name = "repositoryItemMemoEdit1";
            // 
            // repoBtnRefleshHigh
            // 
            editorButtonImageOptions5.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions5.Image")));
            serializableAppearanceObject1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            serializableAppearanceObject1.Options.UseBackColor = true;
            this.repoBtnRefleshHigh.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "초기화", -1, true, true, true, editorButtonImageOptions5, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.repoBtnRefleshHigh.Name = "repoBtnRefleshHigh";
            this.repoBtnRefleshHigh.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // sidePanelHave
            // 
            this.sidePanelHave.BorderThickness = 2;
            this.sidePanelHave.Controls.Add(this.GridControlHave);
            this.sidePanelHave.Controls.Add(this.sidePanel5);
            this.sidePanelHave.Controls.Add(this.panelControl2);
            this.sidePanelHave.Dock = System.Windows.Forms.DockStyle.Top;
            this.sidePanelHave.Location = new System.Drawing.Point(0, 41);
            this.sidePanelHave.Name = "sidePanelHave";
            this.sidePanelHave.Size = new System.Drawing.Size(1200, 422);
            this.sidePanelHave.TabIndex = 2;
            this.sidePanelHave.Text = "sidePanel1";
            // 
            // sidePanel5
            // 
            this.sidePanel5.AllowResize = false;
            this.sidePanel5.BorderThickness = 0;
            this.sidePanel5.Controls.Add(this.lblHave);
            this.sidePanel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.sidePanel5.Location = new System.Drawing.Point(0, 0);
            this.sidePanel5.Name = "sidePanel5";
            this.sidePanel5.Size = new System.Drawing.Size(1000, 34);
            this.sidePanel5.TabIndex = 3;
            this.sidePanel5.Text = "sidePanel5";
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.labelControl4);
            this.panelControl2.Controls.Add(this.btnMd);
            this.panelControl2.Controls.Add(this.txtCntMd);
            this.panelControl2.Controls.Add(this.chkNxt);
            this.panelControl2.Controls.Add(this.rdoMdFix);
            this.panelControl2.Controls.Add(this.labelControl3);
            this.panelControl2.Controls.Add(this.rdoMdSijangga);
            this.panelControl2.Controls.Add(this.txtPriceMdFix);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelControl2.Location = new System.Drawing.Point(1000, 0);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(200, 420);
            this.panelControl2.TabIndex = 4;
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelControl4.Appearance.Options.UseFont = true;
            this.labelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.labelControl4.Location = new System.Drawing.Point(16, 11);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(176, 39);
            this.labelControl4.TabIndex = 57;
            this.labelControl4.Text = "선택한 보유\r\n신용구분/대출일자";
            // 
            // btnMd
            // 
            this.btnMd.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnMd.Appearance.ForeColor = System.Drawing.Color.LightSkyBlue;
            this.btnMd.Appearance.Options.UseFont = true;
            this.btnMd.Appearance.Options.UseForeColor = true;
            this.btnMd.Location = new System.Drawing.Point(16, 223);
            this.btnMd.Name = "btnMd";
            this.btnMd.Size = new System.Drawing.Size(151, 28);
            this.btnMd.TabIndex = 19;
            this.btnMd.Text = "매도주문";
            // 
            // txtCntMd
            // 
            this.txtCntMd.Location = new System.Drawing.Point(84, 175);
            this.txtCntMd.Name = "txtCntMd";
            this.txtCntMd.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtCntMd.Properties.Appearance.Options.UseFont = true;
            this.txtCntMd.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCntMd.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtCntMd.Properties.MaxLength = 10;
            this.txtCntMd.Size = new System.Drawing.Size(83, 22);
            this.txtCntMd.TabIndex = 46;
            // 
            // chkNxt
            // 
            this.chkNxt.EditValue = true;
            this.chkNxt.Location = new System.Drawing.Point(16, 80);
            this.chkNxt.Name = "chkNxt";
            this.chkNxt.Properties.Caption = "NXT";
            this.chkNxt.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.CheckBox;
            this.chkNxt.Size = new System.Drawing.Size(47, 18);
            this.chkNxt.TabIndex = 23;
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(16, 181);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(56, 13);
            this.labelControl3.TabIndex = 22;
            this.labelControl3.Text = "매도수량:";
            // 
            // rdoMdSijangga
            // 
            this.rdoMdSijangga.EditValue = true;
            this.rdoMdSijangga.Location = new System.Drawing.Point(16, 112);
            this.rdoMdSijangga.Name = "rdoMdSijangga";
            this.rdoMdSijangga.Properties.Caption = "시장가";
            this.rdoMdSijangga.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Radio;
            this.rdoMdSijangga.Properties.RadioGroupIndex = 2;
            this.rdoMdSijangga.Size = new System.Drawing.Size(59, 20);
            this.rdoMdSijangga.TabIndex = 23;
            // 
            // txtPriceMdFix
            // 
            this.txtPriceMdFix.Location = new System.Drawing.Point(84, 143);
            this.txtPriceMdFix.Name = "txtPriceMdFix";
            this.txtPriceMdFix.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtPriceMdFix.Properties.Appearance.ForeColor = System.Drawing.Color.Black;
            this.txtPriceMdFix.Properties.Appearance.Options.UseFont = true;
            this.txtPriceMdFix.Properties.Appearance.Options.UseForeColor = true;
            this.txtPriceMdFix.Properties.Appearance.Options.UseTextOptions = true;
            this.txtPriceMdFix.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtPriceMdFix.Properties.MaxLength = 10;
            this.txtPriceMdFix.Size = new System.Drawing.Size(83, 22);
            this.txtPriceMdFix.TabIndex = 46;
            // 
            // panelAcc
            // 
            this.panelAcc.Controls.Add(this.chkLinkJm);
            this.panelAcc.Controls.Add(this.btnCash2);
            this.panelAcc.Controls.Add(this.lblAcc);
            this.panelAcc.Controls.Add(this.lblCash2);
            this.panelAcc.Controls.Add(this.lblCash);
            this.panelAcc.Controls.Add(this.labelControl9);
            this.panelAcc.Controls.Add(this.txtCash2);
            this.panelAcc.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelAcc.Location = new System.Drawing.Point(0, 0);
            this.panelAcc.Name = "panelAcc";
            this.panelAcc.Size = new System.Drawing.Size(1200, 41);
            this.panelAcc.TabIndex = 3;
            // 
            // chkLinkJm
            // 
            this.chkLinkJm.EditValue = true;
            this.chkLinkJm.Location = new System.Drawing.Point(900, 11);
            this.chkLinkJm.Name = "chkLinkJm";
            this.chkLinkJm.Properties.Caption = "연동";
            this.chkLinkJm.Size = new System.Drawing.Size(54, 18);
            this.chkLinkJm.TabIndex = 70;
            // 
            // btnCash2
            // 
            this.btnCash2.Location = new System.Drawing.Point(717, 8);
            this.btnCash2.Name = "btnCash2";
            this.btnCash2.Size = new System.Drawing.Size(29, 22);
            this.btnCash2.TabIndex = 59;
            this.btnCash2.TabStop = false;
            this.btnCash2.Tag = "A";
            this.btnCash2.Text = "=>";
            // 
            // lblAcc
            // 
            this.lblAcc.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblAcc.Appearance.Options.UseFont = true;
            this.lblAcc.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblAcc.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblAcc.Location = new System.Drawing.Point(8, 6);
            this.lblAcc.Name = "lblAcc";
            this.lblAcc.Size = new System.Drawing.Size(228, 26);
            this.lblAcc.TabIndex = 58;
            this.lblAcc.Text = "계좌를 선택하세요";
            // 
            // lblCash2
            // 
            this.lblCash2.Appearance.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblCash2.Appearance.Options.UseFont = true;
            this.lblCash2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblCash2.Location = new System.Drawing.Point(752, 13);
            this.lblCash2.Name = "lblCash2";
            this.lblCash2.Size = new System.Drawing.Size(9, 15);
            this.lblCash2.TabIndex = 55;
            this.lblCash2.Text = "0";
            // 
            // lblCash
            // 
            this.lblCash.Appearance.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblCash.Appearance.Options.UseFont = true;
            this.lblCash.Location = new System.Drawing.Point(252, 13);
            this.lblCash.Name = "lblCash";
            this.lblCash.Size = new System.Drawing.Size(38, 15);
            this.lblCash.TabIndex = 56;
            this.lblCash.Text = "현금:";
            // 
            // labelControl9
            // 
            this.labelControl9.Location = new System.Drawing.Point(491, 13);
            this.labelControl9.Name = "labelControl9";
            this.labelControl9.Size = new System.Drawing.Size(105, 13);
            this.labelControl9.TabIndex = 56;
            this.labelControl9.Text = "운용자금(만단위):";
            // 
            // txtCash2
            // 
            this.txtCash2.EditValue = "";
            this.txtCash2.Location = new System.Drawing.Point(599, 8);
            this.txtCash2.Name = "txtCash2";
            this.txtCash2.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtCash2.Properties.Appearance.Options.UseFont = true;
            this.txtCash2.Properties.Appearance.Options.UseTextOptions = true;
            this.txtCash2.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtCash2.Properties.MaxLength = 10;
            this.txtCash2.Size = new System.Drawing.Size(114, 22);
            this.txtCash2.TabIndex = 57;
            // 
            // FrmHaveNone
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 760);
            this.Controls.Add(this.sidePanelNone);
            this.Controls.Add(this.sidePanelHave);
            this.Controls.Add(this.panelAcc);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.Name = "FrmHaveNone";
            this.Text = "보유/미체결";
            this.sidePanelNone.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlNone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvNone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            this.panelControl3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rdoJJFix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoJJSijangga.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPriceJJFix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCntJJCancel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoMdFix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridControlHave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvHave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repoBtnRefleshHigh)).EndInit();
            this.sidePanelHave.ResumeLayout(false);
            this.sidePanel5.ResumeLayout(false);
            this.sidePanel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            this.panelControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCntMd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkNxt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdoMdSijangga.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPriceMdFix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelAcc)).EndInit();
            this.panelAcc.ResumeLayout(false);
            this.panelAcc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkLinkJm.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCash2.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
