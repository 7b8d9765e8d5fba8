/*
 * Turns mouse and keyboard input on the FrmHoga price ladder into order requests, and runs the
 * stock search box. A double-click on a ladder row works out a quantity, from the holding or from
 * the amount spinner. It then sends the order through TradingOperation or through
 * MaemaeTime.주문전송해야함. The cancel and modify helpers all walk Boyoo.ArrayNone through _미체결순회 and
 * hand each matching entry to _미체결1건차감후주문, which adjusts that entry's modifiable quantity before
 * queuing the request. The search box fills lbxJm from GlobalCurrent.종목타이핑검색, and every selection
 * path ends in 종목선택처리, which calls SetJm and may broadcast the code.
 */
namespace HEALER
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    public partial class FrmHoga : XtraForm
    {
        private void dgvHoga_DoubleClick(object sender, EventArgs e)
        {
            // 이동 is reset first, so it is cleared even when the hit test below bails out.
            이동 = false;


            // The cast assumes the grid raises DoubleClick with DXMouseEventArgs. CalcHitInfo then
            // maps the click point to a row handle and a column.
            var e2 = (DXMouseEventArgs)e;
            var hit = dgvHoga.CalcHitInfo(e2.Location);

            // Every early exit calls 클릭했던거해제, so an ignored double-click goes through the same
            // cleanup as a handled one.
            if ((hit.InRow || hit.InRowCell) == false) { 클릭했던거해제(); return; }
            // Negative handles are DevExpress special rows (group or new-item rows), not ladder
            // prices, so they are ignored.
            if (hit.RowHandle <= -1) { 클릭했던거해제(); return; }
            // have is set by SetJm from currentJm. Without it no order is built, whichever column
            // was hit.
            if (have == null) { 클릭했던거해제(); return; }

            if (hit.Column == gColHogaMd)
            {
                // 매도 가능수량 한도 내에서 주문수량만큼 매도분배
                var havHA = currentJm.통합have;
                // Reads the combined holding 통합have rather than have. Nothing is sent unless both
                // 보유수량 and 매도가능수량 are positive.
                if (havHA.보유수량 <= 0 || havHA.매도가능수량 <= 0) { 클릭했던거해제(); return; }

                long 선택수량 = 0;
                // The quantity comes from whichever radio is checked: either the fixed spinner
                // value or a percentage of 보유수량, with integer division truncating. For example,
                // 보유수량 250 with the 30 option gives 250*30/100 = 75. If no radio is checked the
                // value stays 0.
                if (rdoCntChoiceFix.Checked) 선택수량 = (long)spinCntForMd.Value;
                else if (rdoCntChoice100.Checked) 선택수량 = havHA.보유수량;
                else if (rdoCntChoice50.Checked) 선택수량 = havHA.보유수량 * 50 / 100;
                else if (rdoCntChoice30.Checked) 선택수량 = havHA.보유수량 * 30 / 100;
                else if (rdoCntChoice20.Checked) 선택수량 = havHA.보유수량 * 20 / 100;
                else if (rdoCntChoice10.Checked) 선택수량 = havHA.보유수량 * 10 / 100;
                else if (rdoCntChoice5.Checked) 선택수량 = havHA.보유수량 * 5 / 100;
                else if (rdoCntChoice3.Checked) 선택수량 = havHA.보유수량 * 3 / 100;
                else if (rdoCntChoice1.Checked) 선택수량 = havHA.보유수량 / 100;
                // Truncation can give 0 on small holdings (50 shares at 1% gives 50/100 = 0), so
                // the quantity is raised to at least 1. It is then capped by 매도가능수량: with 75
                // selected and 40 available, 40 is distributed.
                if (선택수량 < 1) 선택수량 = 1;
                if (선택수량 > havHA.매도가능수량) 선택수량 = havHA.매도가능수량; // 분배 상한
                if (선택수량 <= 0) { 클릭했던거해제(); return; }

                // GetRow returns the bound HOGAUNITDISP, and its HogaPrice becomes the limit price
                // of the order.
                var unit = dgvHoga.GetRow(hit.RowHandle) as HOGAUNITDISP;
                if (unit != null)
                {
                    // 매도분배주문 returns how many slices it sent. The exchange string is NXT only when
                    // isNxtHoga is set, so orders placed while the U ladder (exchangeNo 3) is
                    // shown go out as KRX.
                    long 슬라이스송신 = TradingOperation.매도분배주문(currentJm, 선택수량, unit.HogaPrice, "00", (isNxtHoga ? 거래소.NXT : 거래소.KRX).ToString(), "");
                    // A non-positive count only raises a message box; nothing is retried and the
                    // click state is still cleared below.
                    if (슬라이스송신 <= 0) DevExpress.XtraEditors.XtraMessageBox.Show("매도 송신 0건 — 매도가능수량이 방금 소진되었거나(자동매도/체결) 매도 가능한 슬라이스가 없습니다.");
                }
            }
            else if (hit.Column == gColHogaMs)
            {
                // 운용자금 기반 금액(만원) 한도로 매수 — 정수 나눗셈
                long 운용자금 = Boyoo.운용자금;

                // RowHandle was already rejected when negative above, so in practice this only
                // requires a positive 운용자금.
                if (운용자금 > 0 && hit.RowHandle > -1)
                {
                    var unit = dgvHoga.GetRow(hit.RowHandle) as HOGAUNITDISP;
                    if (unit != null)
                    {
                        // The spinner holds an amount in units of 10,000, capped at 97% of 운용자금.
                        // Example: spinner 300 gives 3,000,000. With 운용자금 2,000,000 the cap is
                        // 1,940,000, and at price 51,000 integer division gives 38 shares.
                        long hogaP = unit.HogaPrice;
                        // 가용 97% 한도 — 수수료/호가차이 여유
                        long 실주문가능 = (long)(운용자금 * 0.97);
                        long targetAmt = (long)spinMsChoice4Cnt.Value * 10000; // 만원 → 원
                        if (targetAmt > 실주문가능) targetAmt = 실주문가능;    // 가용 97% 상한
                        // A zero or negative HogaPrice gives 0 shares instead of a division by
                        // zero.
                        long targetCnt = hogaP > 0 ? targetAmt / hogaP : 0;      // 정수 나눗셈 버림
                        string dbgMs = string.Format("[호가더블클릭-매수] {0} hoga={1} 매수금액칸={2}만 운용자금={3:#,0} 가용(97%)={4:#,0} 예정금액={5:#,0} → 수량={6}{7}",
                            currentJm?.종목코드, hogaP, (long)spinMsChoice4Cnt.Value, 운용자금, 실주문가능, targetAmt, targetCnt,
                            chkSinyoung.Checked ? " [신용]" : "");
                        MyLog.AddLogMM(dbgMs);
                        // The same debug text also goes to the order log when the current broker
                        // is the YujinBroker type.
                        if (Broker.Current is YujinBroker) MyLog.WriteYujinOrder(dbgMs);
                        string 신용코드 = "000"; // 보통
                        // The credit path applies only when there is a non-zero quantity. A 신용증거금율
                        // of 0 or less, or of 100 or more, blocks the order, so only 1 through 99
                        // passes.
                        if (chkSinyoung.Checked && targetCnt > 0)
                        {
                            if (currentJm.신용증거금율 <= 0 || currentJm.신용증거금율 >= 100)
                            {
                                var yb = Broker.Current as YujinBroker;
                                // Where the broker exposes RequestMargin, a margin query is sent
                                // and the user is asked to retry. This click is not queued, so the
                                // margin value has to arrive before a later double-click can
                                // succeed.
                                if (yb != null) { yb.RequestMargin(currentJm.종목코드); string dt = "[호가더블클릭-매수] 신용증거금율 미수신/불가(" + currentJm.신용증거금율 + ") — OTD4757Q 조회 송신, 재시도 요망 " + currentJm.종목코드; MyLog.AddLogMM(dt); MyLog.WriteYujinOrder(dt); DevExpress.XtraEditors.XtraMessageBox.Show("신용증거금율 조회중(또는 신용불가 종목) — 잠시 후 다시 시도해주세요."); }
                                else { MyLog.AddLogMM("[호가더블클릭-매수] 신용증거금율 미수신/불가(" + currentJm.신용증거금율 + ") — 신용불가 종목 또는 t1411 스윕 미완료 " + currentJm.종목코드); DevExpress.XtraEditors.XtraMessageBox.Show("신용불가 종목이거나 증거금율 미수신(t1411 스윕 진행중) — 잠시 후 다시 시도해주세요."); }
                                클릭했던거해제(); return;
                            }
                            // The credit code is switched to "003" only after the margin check
                            // passes, so a rejected check never sends an order.
                            신용코드 = "003"; // 신용매수
                        }
                        // The exchange here comes from casting 1 or 0 to 거래소, whereas the
                        // gColHogaMd branch names the enum members. "2" and "00" are passed as the
                        // _mmGb and _priceType arguments of 신규주문.
                        if (targetCnt > 0)
                            신규주문((거래소)(isNxtHoga ? 1 : 0), targetCnt, hogaP, "2", "00", 신용코드);
                        else
                            MyLog.AddLogMM($"[호가더블클릭-매수] targetCnt=0 주문안함 (매수예정금액={targetAmt:#,0} hoga={hogaP})");
                    }
                    else MyLog.AddLogMM("[호가더블클릭-매수] 조건미충족 unit null");
                }
                else MyLog.AddLogMM("[호가더블클릭-매수] 조건미충족 cash<=0");
            }

            // Reached after both branches and after a double-click on any other column. Together
            // with the early exits, every path ends in 클릭했던거해제.
            클릭했던거해제();
        }

        private void btnCancelAll_Click(object sender, EventArgs e)
        {
            // Each side is a separate full walk over the open-order array for currentJm.
            전부취소(MDMSGB.매수);
            전부취소(MDMSGB.매도);
        }

        private void btnCnacelAll_Md_Click(object sender, EventArgs e)
        {
            전부취소(MDMSGB.매도);
        }

        private void btnCnacelAll_Ms_Click(object sender, EventArgs e)
        {
            전부취소(MDMSGB.매수);
        }

        /// <summary>
        /// Queues a new order for currentJm with an empty original order number. Callers that omit
        /// the credit code get "000".
        /// </summary>
        private void 신규주문(거래소 _거래소, long _cnt, long _price, string _mmGb, string _priceType, string _신용구분코드 = "000")
        {
            MaemaeTime.주문전송해야함("", _거래소.ToString(), currentJm, 신정취.신규주문, _cnt, _price, _mmGb, _priceType, "", _신용구분코드);
        }

        /// <summary>
        /// Resolves the price an open order is matched on. A 주문가격 of 0 maps to 상한가 for MDMSGB.매수
        /// and to 하한가 for any other side. Ti_TickCore uses the same mapping when it places orders
        /// on ladder rows, so price filters hit the row where the order is displayed.
        /// </summary>
        private static long _가격추출(NONE tmpNone)
        {
            long nOrgPrice = tmpNone.주문가격;
            if (nOrgPrice == 0)
            {
                // 시장가 주문(가격=0)은 매수는 상한가, 매도는 하한가로 간주
                nOrgPrice = tmpNone.매도수구분 == MDMSGB.매수 ? (long)tmpNone.jm.상한가 : (long)tmpNone.jm.하한가;
            }
            return nOrgPrice;
        }

        private void _미체결1건차감후주문(NONE tmpNone, 신정취 _구분, long _주문가격)
        {
            // The request carries the order's whole 수정가능수량, its own exchange and its 주문번호. The
            // side code is "1" for MDMSGB.매도 and "2" otherwise.
            long nSoojungCha = tmpNone.수정가능수량;
            if (nSoojungCha <= 0) return;
            // The adjustment runs before the send. Because _미체결순회 skips entries whose 수정가능수량 is
            // not positive, the value left here decides whether a later sweep picks this order up
            // again.
            tmpNone.수정가능수량조정(-1, nSoojungCha);
            MaemaeTime.주문전송해야함("", tmpNone.거래소구분.ToString(), tmpNone.jm, _구분, nSoojungCha, _주문가격, tmpNone.매도수구분 == MDMSGB.매도 ? "1" : "2", "00", tmpNone.주문번호, "000");
        }

        // _priceFilter: null=모든 가격, 값=해당 호가만
        private void _미체결순회(MDMSGB _매도수구분, long? _priceFilter, Action<NONE> _action)
        {
            if (currentJm == null) return;
            // Walks from CntNone-1 down to 0. A null currentJm makes every cancel and modify
            // caller a no-op.
            for (int i = Boyoo.CntNone - 1; i >= 0; i--) // 역순
            {
                var tmpNone = Boyoo.ArrayNone[i];

                if (tmpNone == null) continue;
                if (tmpNone.jm == null) continue;
                if (tmpNone.jm.종목코드 != currentJm.종목코드) continue;
                if (tmpNone.매도수구분 != _매도수구분) continue;
                // Entries with nothing left to modify are skipped, along with null entries, other
                // stocks and the other side.
                if (tmpNone.수정가능수량 <= 0) continue;

                // A null filter matches every price. Otherwise the price resolved by _가격추출 is
                // compared, so a price-0 order matches the 상한가 or 하한가 row.
                if (_priceFilter.HasValue == false || _가격추출(tmpNone) == _priceFilter.Value)
                    _action(tmpNone);
            }
        }

        private void 정정주문(FrmHoga.HOGAUNITDISP _hUnit_1, FrmHoga.HOGAUNITDISP _hUnit_2, MDMSGB _매도수구분)
        {
            // Moves every open order sitting at _hUnit_1's price to _hUnit_2's price, one request
            // per order, each with its full modifiable quantity.
            _미체결순회(_매도수구분, _hUnit_1.HogaPrice, tmpNone =>
                _미체결1건차감후주문(tmpNone, 신정취.정정주문, _hUnit_2.HogaPrice));
        }

        private void 전부취소(MDMSGB _매도수구분)
        {
            // With no price filter, every open order of that side for currentJm gets a cancel
            // request with price 0.
            _미체결순회(_매도수구분, null, tmpNone =>
                _미체결1건차감후주문(tmpNone, 신정취.취소주문, 0));
        }

        private void 취소주문(HOGAUNITDISP _hUnit, MDMSGB _매도수구분)
        {
            // Same as 전부취소, but limited to orders resolved to the given row's price.
            _미체결순회(_매도수구분, _hUnit.HogaPrice, tmpNone =>
                _미체결1건차감후주문(tmpNone, 신정취.취소주문, 0));
        }

        private void dgvHoga_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
        }

        private void DgvHoga_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // 호가-매수 컬럼: "미체결/주문" 수량 표시
            if (e.Column != gColHogaMs) return;
            // The event reports the position in the underlying list, not the visible row handle,
            // so the index is checked against hogaDspList.Count.
            if (e.ListSourceRowIndex < 0 || e.ListSourceRowIndex >= hogaDspList.Count) return;
            var u = hogaDspList[e.ListSourceRowIndex];
            // Shows cntMsNone/cntMsJumun, for example 300/1,000, and is blank when cntMsOrd is 0.
            // Ti_TickCore recomputes all three values on every tick.
            e.DisplayText = u.cntMsOrd > 0 ? $"{u.cntMsNone:#,0}/{u.cntMsJumun:#,0}" : "";
        }

        private void DgvHave_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Only the 종목명 column is touched: holdings flagged is신용 get an asterisk prefix.
            if (e.Column.FieldName != "종목명") return;
            if (e.ListSourceRowIndex < 0 || e.ListSourceRowIndex >= bindHaveList.Count) return;
            var h = bindHaveList[e.ListSourceRowIndex];
            if (h != null && h.is신용) e.DisplayText = "*" + h.종목명;
        }

        private void chkTopMost_CheckedChanged(object sender, EventArgs e)
        {
            // The setting is stored before TopMost is applied, so FormClosing and a later FrmHoga
            // read the same value.
            GlobalSetting.HogaTopMost = chkTopMost.Checked;
            TopMost = GlobalSetting.HogaTopMost;
        }


        private void spin_Click(object sender, EventArgs e)
        {
            // Selecting the text on click lets a typed number replace the old value.
            var spin = sender as SpinEdit;
            if (spin != null) spin.SelectAll();
        }

        private void chkConnectionJm_CheckedChanged(object sender, EventArgs e)
        {
            var chkSender = sender as CheckEdit;
            if (chkSender != null)
            {
                // Both checkboxes share this handler and the sender picks the flag. 종목연동받기 is read
                // in OnJmChanged; 종목연동보내기 is read in 종목선택처리.
                if (chkSender == chkConnectionJmFrom)
                {
                    종목연동받기 = chkConnectionJmFrom.Checked;
                }
                else if (chkSender == chkConnectionJmTo)
                {
                    종목연동보내기 = chkConnectionJmTo.Checked;
                }
            }
        }


        private void spinMsChoice_Click(object sender, EventArgs e)
        {
            var spin = sender as SpinEdit;
            if (spin != null)
            {
                // Only one preset spinner is highlighted at a time: the previous one goes back to
                // default colors before the clicked one is stored.
                if (seletedSpinEdit != null) { seletedSpinEdit.BackColor = default; seletedSpinEdit.ForeColor = default; }
                seletedSpinEdit = spin;

                spin.BackColor = System.Drawing.Color.FromArgb(49, 122, 227);
                spin.ForeColor = System.Drawing.Color.White;

                spin.SelectAll();
                // Copies the preset into spinMsChoice4Cnt, which is the amount the gColHogaMs
                // double-click actually reads.
                if (spin != spinMsChoice4Cnt) spinMsChoice4Cnt.EditValue = spin.EditValue;
            }
        }

        private void 센터맞추기()
        {
            // Scrolls the ladder so the band between the first row with cntMdHogaJan and the last
            // row with cntMsHogaJan sits in the middle of the visible rows. An empty grid returns
            // early, because First and Last on empty RowsInfo would throw.
            if (((BaseView)dgvHoga).RowCount < 1) return;

            var info = (GridViewInfo)((BaseView)dgvHoga).GetViewInfo();

            int viewFirstHandle = info.RowsInfo.First().RowHandle;
            // viewHeight is the handle span of the rows currently drawn, not a pixel height.
            int viewHeight = info.RowsInfo.Last().RowHandle - viewFirstHandle;

            int firstIdx = -1;
            int lastIdx = -1;

            for (int i = 0; i < ((BaseView)dgvHoga).RowCount; i++)
            {
                var unit = dgvHoga.GetRow(i) as HOGAUNITDISP;
                if (unit != null && unit.cntMdHogaJan > 0)
                {
                    firstIdx = i;
                    break;
                }
            }
            for (int i = ((BaseView)dgvHoga).RowCount - 1; i >= 0; i--)
            {
                var unit = dgvHoga.GetRow(i) as HOGAUNITDISP;
                if (unit != null && unit.cntMsHogaJan > 0)
                {
                    lastIdx = i;
                    break;
                }
            }

            if (firstIdx != -1 || lastIdx != -1)
            {
                // When the first row with cntMdHogaJan is among the top ten rows, the ladder
                // simply scrolls to the top.
                if (firstIdx < 10)
                {
                    dgvHoga.TopRowIndex = 0;
                    return;
                }

                int bullheadHeight = lastIdx - firstIdx;
                int correction = viewHeight - bullheadHeight;
                // Example: 20 visible rows (span 19) and a band from row 40 to row 49 (span 9).
                // The correction is 10, so the top row becomes 40 - 5 = 35.
                dgvHoga.TopRowIndex = firstIdx - correction / 2;
            }
        }


        private void rdoCntChoiceFix_CheckedChanged(object sender, EventArgs e)
        {
            // The fixed-quantity spinner is editable only while its radio is checked. Focus moves
            // into it so a number can be typed at once.
            spinCntForMd.Enabled = rdoCntChoiceFix.Checked;
            if (rdoCntChoiceFix.Checked) spinCntForMd.Focus();
        }

        private void 종목검색초기화()
        {
            // The suggestion list is built in code inside pnlHoga and brought to the front so it
            // overlays the ladder. It stays hidden until the search box has text.
            lbxJm = new ListBoxControl();
            lbxJm.Appearance.Font = new System.Drawing.Font("굴림", 9F);
            lbxJm.Size = new System.Drawing.Size(200, 220);
            lbxJm.Visible = false;
            lbxJm.KeyDown += new KeyEventHandler(LbxJm_KeyDown);
            lbxJm.MouseDown += new MouseEventHandler(LbxJm_MouseDown);
            pnlHoga.Controls.Add(lbxJm);
            lbxJm.BringToFront();

            txtShcode.TextChanged += new EventHandler(TxtShcode_TextChanged);
            txtShcode.KeyDown += new KeyEventHandler(TxtShcode_KeyDown);
        }

        private void TxtShcode_TextChanged(object sender, EventArgs e)
        {
            // 프로그램이 코드를 자동 변경한 경우(대장주/자동모드), 검색 리스트를 다시 띄우지 않음
            if (!txtShcode.IsEditorActive) return;

            // Empty or whitespace-only input hides the list and does not search.
            string input = txtShcode.Text.Trim();
            if (input.Length == 0)
            {
                lbxJm.Visible = false;
                return;
            }

            if (!lbxJm.Visible)
            {
                // The list is placed just under the text box by converting through screen
                // coordinates, because the box's parent need not be pnlHoga. It is positioned only
                // when it is first shown.
                System.Drawing.Point txtScreen = txtShcode.Parent.PointToScreen(new System.Drawing.Point(txtShcode.Left, txtShcode.Bottom));
                System.Drawing.Point lbxLocal = pnlHoga.PointToClient(txtScreen);
                lbxJm.Location = lbxLocal;
                lbxJm.Visible = true;
            }

            // BeginUpdate and EndUpdate bracket the refill so the list is not redrawn per item.
            lbxJm.BeginUpdate();
            lbxJm.Items.Clear();

            var searchResult = GlobalCurrent.종목타이핑검색(input);
            if (searchResult != null)
            {
                for (int i = 0; i < searchResult.Length; i++)
                {
                    // Rows whose gb column is DBNull are left out. Items take the form "code
                    // name", which 리스트에서종목선택 splits at the first space.
                    if (searchResult[i]["gb"] == DBNull.Value) continue;
                    lbxJm.Items.Add(searchResult[i]["code"].ToString() + " " + searchResult[i]["name"].ToString());
                }

                // The first match is preselected so that Enter picks it without arrow keys.
                if (lbxJm.Items.Count > 0) lbxJm.SelectedIndex = 0;
            }


            lbxJm.EndUpdate();
        }

        private void TxtShcode_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Space: a six-character input is taken as a full code and looked up
            // directly. Otherwise the highlighted suggestion is used, and with none highlighted
            // the text is selected for retyping.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                string input = txtShcode.Text.Trim();

                if (input.Length == 6)
                {
                    lbxJm.Visible = false;
                    종목선택처리(input); // 공통 처리
                }
                else
                {
                    int selectedIndex = lbxJm.SelectedIndex;
                    if (selectedIndex > -1)
                    {
                        if (리스트에서종목선택(selectedIndex))
                        {
                            lbxJm.Visible = false;
                        }
                    }
                    else
                    {
                        txtShcode.SelectAll();
                    }
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                // Up and Down are marked handled so the caret stays in the box while the list
                // selection moves, wrapping from the first item to the last and back.
                e.Handled = true;
                if (lbxJm.Items.Count > 0)
                {
                    if (lbxJm.SelectedIndex > 0)
                        lbxJm.SelectedIndex--;
                    else
                        lbxJm.SelectedIndex = lbxJm.Items.Count - 1;
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                e.Handled = true;
                if (lbxJm.Items.Count > 0)
                {
                    if (lbxJm.SelectedIndex < lbxJm.Items.Count - 1)
                        lbxJm.SelectedIndex++;
                    else
                        lbxJm.SelectedIndex = 0;
                }
            }
            else if (e.KeyCode == Keys.Back)
            {
                // Backspace 는 입력칸 전체를 지움
                txtShcode.Text = "";
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape only hides the list; the typed text stays.
                lbxJm.Visible = false;
            }

        }

        private void LbxJm_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab as well as Enter accepts the highlighted item when focus is in the list.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab)
            {
                int selectedIndex = lbxJm.SelectedIndex;
                if (selectedIndex > -1)
                {
                    if (리스트에서종목선택(selectedIndex))
                    {
                        lbxJm.Visible = false;
                    }
                }
            }
        }

        private void LbxJm_MouseDown(object sender, MouseEventArgs e)
        {
            // IndexFromPoint returns -1 when the click misses every item, and that case is
            // ignored.
            int index = lbxJm.IndexFromPoint(e.Location);
            if (index > -1)
            {
                if (리스트에서종목선택(index))
                {
                    lbxJm.Visible = false;
                }
            }
        }

        private bool 리스트에서종목선택(int index)
        {
            string item = lbxJm.Items[index].ToString();
            int spaceIndex = item.IndexOf(' ');
            // The code is the text before the first space, or the whole trimmed item when there is
            // no space after index 0. The method returns false only when that code is empty, and
            // the list then stays open.
            string code = spaceIndex > 0 ? item.Substring(0, spaceIndex) : item.Trim();

            if (!string.IsNullOrEmpty(code))
            {
                종목선택처리(code);
                return true;
            }
            return false;
        }

        private void 종목선택처리(string code)
        {
            // Codes missing from GlobalValue.jmDic are ignored without a message.
            if (!GlobalValue.jmDic.TryGetValue(code, out JM selected)) return;

            SetJm(selected);

            // The selection is broadcast through GlobalCurrent.종목선정 only when 종목연동보내기 is set.
            if (종목연동보내기)
                GlobalCurrent.종목선정(selected.종목코드);
        }

        private void dgvHave_MouseDown(object sender, MouseEventArgs e)
        {
            var grid = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            if (grid != null)
            {
                var info = grid.CalcHitInfo(e.Location);
                // Any click on a data cell focuses that row and column. Only a left click on a
                // holding that has a jm switches the ladder to that stock.
                if (info.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowCell && info.RowHandle > -1)
                {
                    grid.Focus();
                    grid.FocusedRowHandle = info.RowHandle;
                    grid.FocusedColumn = info.Column;

                    var view = grid.GetRow(info.RowHandle) as HAVE;
                    if (view != null && view.jm != null && e.Button == MouseButtons.Left)
                    {
                        SetJm(view.jm);
                    }
                }
            }
        }

        private void lblCntMax_DoubleClick(object sender, EventArgs e)
        {
        }

        #region Windows 폼 디자이너에서 생성한 코드

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components and is disposed only on the managed
            // (disposing true) path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
