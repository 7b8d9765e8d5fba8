/*
 * Handles mouse input and custom painting for the order-book grid dgvHoga and for the price-scale
 * picture box pictureScr. In the grid, a left press on an order-count cell stores the row in
 * clickedHogaUnit and sets the move state. PaintEx then draws the count on the hovered cell. A
 * release on another row of the same side's column calls 정정주문, while a release outside cells,
 * scroll bar and headers calls 취소주문. A right press cancels at once, and both paths end in 클릭했던거해제,
 * which resets the shared click fields. The picture box maps prices between 하한가 and 상한가 to pixel
 * rows to draw a candle and the grid's visible price band, and its clicks and drags set
 * dgvHoga.TopRowIndex.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System.Linq;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;


namespace HEALER
{
    public partial class FrmHoga : DevExpress.XtraEditors.XtraForm
    {
        // draw focused grid cell overlay in bg
        public GridCell HotTrackedCell
        {
            // Setting a new cell first invalidates the old cell's area, so the outline painted
            // there is erased on the next paint; PaintEx draws the outline at the new cell.
            get { return _HotTrackedCell; }
            set
            {
                RefreshCell(_HotTrackedCell);
                _HotTrackedCell = value;
            }
        }

        // draw focused grid cell overlay in bg
        public GridCell HogaTrackedCell
        {
            // Always set together with HotTrackedCell by UpdateHotTrackedCell, pointing at column
            // 2 of the same row so the price cell gets its own box and arrow.
            get { return _HogaTrackedCell; }
            set
            {
                RefreshCell(_HogaTrackedCell);
                _HogaTrackedCell = value;
            }
        }



        /// <summary>
        /// Only a press on a data row cell does anything; headers, scroll bar and empty space fall
        /// through with no change to the click state.
        /// </summary>
        private void dgvHoga_MouseDown(object sender, MouseEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = dgvHoga.CalcHitInfo(e.Location);
            if (hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowCell)
            {
                //클릭된row
                if (hitInfo.RowHandle > -1)
                {
                    // Kept in a field because dgvHoga_MouseUp needs the row where the drag started
                    // to send the amend or cancel.
                    clickedHogaUnit = (dgvHoga.GetRow(hitInfo.RowHandle) as HOGAUNITDISP);

                    if (clickedHogaUnit != null)
                    {
                        //클릭된cell
                        var cellInfo = ((GridViewInfo)dgvHoga.GetViewInfo()).GetGridCellInfo(hitInfo.RowHandle, hitInfo.Column);

                        // A left press only arms a drag; the order is sent later by
                        // dgvHoga_MouseUp, depending on where the button is released.
                        if (e.Button == MouseButtons.Left)
                        {
                            bool 보낼거있음여부 = false;

                            // The left-click branch picks the side by visible position (0 = sell
                            // count, 6 = buy count), while the right-click branch picks it by
                            // FieldName.
                            if (cellInfo.Column.VisibleIndex == 0)
                            {
                                //매도주문건수 왼쪽클릭 > 매도 정정 이동
                                if (clickedHogaUnit.cntMdOrd > 0)
                                {
                                    // 1 means the sell side and 2 the buy side; dgvHoga_MouseUp
                                    // requires the release column to match this value, and 클릭했던거해제
                                    // resets it to -1.
                                    이동매도매수구분 = 1;
                                    // Text drawn on the hovered cell while dragging; "#,#" adds
                                    // group separators, so a count of 1234 becomes " 1,234". The >
                                    // 0 guard matters because "#,#" renders zero as an empty
                                    // string.
                                    이동값 = " " + clickedHogaUnit.cntMdOrd.ToString("#,#");
                                    보낼거있음여부 = true;
                                }
                            }
                            else if (cellInfo.Column.VisibleIndex == 6)
                            {
                                //매수주문건수 왼쪽클릭 > 매수 정정 이동
                                if (clickedHogaUnit.cntMsOrd > 0)
                                {
                                    이동매도매수구분 = 2;
                                    이동값 = " " + clickedHogaUnit.cntMsOrd.ToString("#,#");
                                    보낼거있음여부 = true;
                                }
                            }


                            // Stays false when the press was on a count cell with no orders or on
                            // another column, so no drag state is armed.
                            if (보낼거있음여부)
                            {
                                // The point is 50 px right of the cell's left edge, on its bottom
                                // edge; bounds (10, 40, 60, 20) give (60, 60).
                                int x = cellInfo.Bounds.X + 50;
                                int y = cellInfo.Bounds.Y + cellInfo.Bounds.Height;
                                pt1 = new Point(x, y);

                                // While 이동 is true, gridControlHoga_PaintEx draws the white
                                // outline with the count instead of the blue/red hover box;
                                // dgvHoga_MouseUp clears it.
                                이동 = true;
                            }
                        }
                        else if (e.Button == MouseButtons.Right)
                        {                           
                            // A right click cancels the side's orders immediately and resets the
                            // click state, so no drag follows.
                            if (cellInfo.Column.FieldName == "cntMdOrd")
                            {
                                //매도주문건수 오른쪽클릭 > 매도취소
                                if (clickedHogaUnit.cntMdOrd > 0)
                                {
                                    취소주문(clickedHogaUnit, MDMSGB.매도);
                                    클릭했던거해제();
                                }
                            }
                            else if (cellInfo.Column.FieldName == "cntMsOrd")
                            {
                                //매수주문건수 오른쪽클릭 > 매수취소
                                if (clickedHogaUnit.cntMsOrd > 0)
                                {
                                    취소주문(clickedHogaUnit, MDMSGB.매수);
                                    클릭했던거해제();
                                }
                            }
                        }
                    }
                }
            }
        }
        private void dgvHoga_MouseMove(object sender, MouseEventArgs e)
        {
            // Each move may replace the tracked cells, and their setters invalidate the old areas
            // so the overlay follows the pointer.
            UpdateHotTrackedCell(e.Location);
        }

        /// <summary>
        /// Draws the overlays after the grid paints itself: the drag or hover box, the VI trigger
        /// lines and the column separator lines.
        /// </summary>
        private void gridControlHoga_PaintEx(object sender, PaintExEventArgs e)
        {
            // Pens are created on first paint and reused afterwards; the white pen's width
            // _BorderWidth is the same amount RefreshCell inflates by, so the thicker outline is
            // fully erased.
            if (_paintPenWhite == null) _paintPenWhite = new Pen(Brushes.White, _BorderWidth);
            if (_paintPenBlue == null) _paintPenBlue = new Pen(Brushes.Blue, 1);
            if (_paintPenRed == null) _paintPenRed = new Pen(Brushes.Red, 1);

            // A drag in progress takes precedence over hover: only the white box and the count
            // text are drawn.
            if (이동)
            {
                Rectangle r = GetCellBounds(HotTrackedCell);
                e.Cache.DrawRectangle(_paintPenWhite, r);
                drawFormat.LineAlignment = StringAlignment.Center;
                e.Cache.DrawString(이동값, this.gridControlHoga.Font, drawBrushWhite, r, drawFormat);
            }
            else if (HotTrackedCell != null)
            {
                //매매모듈 경우 0,1, 다 화살표
                if (HotTrackedCell.Column.VisibleIndex < 2)
                {
                    Rectangle r = GetCellBounds(HotTrackedCell);
                    r.Width -= 1;
                    e.Cache.DrawRectangle(_paintPenBlue, r);
                    Rectangle rHoga = GetCellBounds(HogaTrackedCell);
                    e.Cache.DrawRectangle(_paintPenBlue, rHoga);
                    rHoga.X += 1;
                    rHoga.Y += 4;
                    e.Cache.DrawString("▶", ft, drawBrushBlack, rHoga);
                }
                else
                {
                    Rectangle r = GetCellBounds(HotTrackedCell);
                    r.Width -= 1;
                    e.Cache.DrawRectangle(_paintPenRed, r);
                    Rectangle rHoga = GetCellBounds(HogaTrackedCell);
                    e.Cache.DrawRectangle(_paintPenRed, rHoga);
                    rHoga.X += 1;
                    rHoga.Y += 4;
                    e.Cache.DrawString("▶", ft, drawBrushBlack, rHoga);
                }
            }

            // VI 발동가 표시
            if (currentJm != null && currentJm.vi구분 == "0")
            {
                // 정상 VI (상방/하방)
                if (currentJm.vi예상상방발동가 > 0)
                {
                    // hogaDspDic is keyed by price, so a line is drawn only when the trigger price
                    // is one of the displayed levels; indexOfGrid - 1 is used as the row handle.
                    if (hogaDspDic.TryGetValue(currentJm.vi예상상방발동가, out var hu))
                    {
                        int rowIdx = hu.indexOfGrid - 1;
                        var gridCell2 = new GridCell(rowIdx, dgvHoga.Columns[2]);
                        var gridCell3 = new GridCell(rowIdx, dgvHoga.Columns[3]);

                        Rectangle rect2 = GetCellBounds(gridCell2);
                        Rectangle rect3 = GetCellBounds(gridCell3);

                        // GetCellBounds returns Rectangle.Empty for rows that are not laid out
                        // (for example scrolled out of view), so no line is drawn for them.
                        if (rect2 != Rectangle.Empty && rect3 != Rectangle.Empty)
                        {
                            // The upward trigger line runs along the bottom edge of columns 2–3;
                            // with rect2.Y = 100 and Height = 20 it lands at y = 119.
                            int heightOffset = rect2.Y + rect2.Height - 1;
                            Point startPoint = new Point(rect2.X, heightOffset);
                            Point endPoint = new Point(rect3.X + rect3.Width - 1, heightOffset);

                            e.Cache.DrawLine(penViLine, startPoint, endPoint);
                        }
                    }
                }

                if (currentJm.vi예상하방발동가 > 0)
                {
                    if (hogaDspDic.TryGetValue(currentJm.vi예상하방발동가, out var hu))
                    {
                        int rowIdx = hu.indexOfGrid - 1;
                        var gridCell2 = new GridCell(rowIdx, dgvHoga.Columns[2]);
                        var gridCell3 = new GridCell(rowIdx, dgvHoga.Columns[3]);

                        Rectangle rect2 = GetCellBounds(gridCell2);
                        Rectangle rect3 = GetCellBounds(gridCell3);

                        if (rect2 != Rectangle.Empty && rect3 != Rectangle.Empty)
                        {
                            // The downward trigger line runs along the top edge of the same two
                            // columns, so the two markers sit on opposite sides of their rows.
                            int heightOffset = rect2.Y;
                            Point startPoint = new Point(rect2.X, heightOffset);
                            Point endPoint = new Point(rect3.X + rect3.Width - 1, heightOffset);

                            e.Cache.DrawLine(penViLine, startPoint, endPoint);
                        }
                    }
                }
            }

            //컬럼 구분선
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo viewInfo = dgvHoga.GetViewInfo() as DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo;
            // Separator lines use Bounds.Right - 1 so they sit inside the column; pen1 follows
            // visible column 0, pen2 follows column 5, and pen3 follows columns 3, 4 and 6. Each
            // line spans from the view's top to 2 px above its bottom.
            if (viewInfo != null && viewInfo.ColumnsInfo != null)
            {
                foreach (GridColumn column in dgvHoga.VisibleColumns)
                {
                    if (column.VisibleIndex == 0)
                    {
                        p1 = new Point(viewInfo.ColumnsInfo[column].Bounds.Right - 1, viewInfo.Bounds.Y);
                        p2 = new Point(viewInfo.ColumnsInfo[column].Bounds.Right - 1, viewInfo.Bounds.Bottom - 2);
                        e.Cache.DrawLine(pen1, p1, p2);
                    }
                    else if (column.VisibleIndex == 5)
                    {
                        p1 = new Point(viewInfo.ColumnsInfo[column].Bounds.Right - 1, viewInfo.Bounds.Y);
                        p2 = new Point(viewInfo.ColumnsInfo[column].Bounds.Right - 1, viewInfo.Bounds.Bottom - 2);
                        e.Cache.DrawLine(pen2, p1, p2);
                    }
                    else if (column.VisibleIndex == 3 || column.VisibleIndex == 4 || column.VisibleIndex == 6)
                    {
                        p1 = new Point(viewInfo.ColumnsInfo[column].Bounds.Right - 1, viewInfo.Bounds.Y);
                        p2 = new Point(viewInfo.ColumnsInfo[column].Bounds.Right - 1, viewInfo.Bounds.Bottom - 2);
                        e.Cache.DrawLine(pen3, p1, p2);
                    }
                }
            }
        }

        //슬롯별 계산 헬퍼 — 강조박스/센터라인/캔들이 모두 동일하게 사용
        public class PriceScale
        {
            /// <summary>
            /// The upper limit maps to chartTop and the lower limit to chartTop + drawH; callers
            /// must ensure sanghan &gt; hahan, or range is zero or negative.
            /// </summary>
            public double sanghan;
            public double hahan;
            public int chartTop;
            public int drawH;
            public double range { get { return sanghan - hahan; } }

            //가격 → 픽셀Y
            public int PriceToY(double price) { return chartTop + (int)((sanghan - price) / range * drawH); }
        }

        /// <summary>
        /// Paints the picture box: fixed slot labels and arrows first, then, only with valid price
        /// limits, the base-price line, the candle and the visible-range band, all through one
        /// PriceScale.
        /// </summary>
        private void PictureScr_Paint(object sender, PaintEventArgs e)
        {
            PriceScale scale = new PriceScale();

            Graphics g = e.Graphics;
            int H = pictureScr.Height;
            int W = pictureScr.Width;

            scale.chartTop = PIC_CHART_TOP;
            int chartBottom = H - PIC_CHART_BOTTOM_PAD;
            scale.drawH = chartBottom - scale.chartTop;

            // 슬롯 배경 구분선 및 텍스트 — 고정 3칸 유지
            DrawSlotLabel(g, W, 0, "T");
            DrawSlotLabel(g, W, 1, "C");
            DrawSlotLabel(g, W, 2, "B");
            // 위/아래 ▲▼ 클릭버튼 (고정)
            DrawSlotArrow(g, W, 3, true);
            // The down arrow receives a pixel y rather than a slot index; DrawSlotArrow interprets
            // its argument differently depending on isUp.
            DrawSlotArrow(g, W, H - PIC_CHART_BOTTOM_PAD, false);

            if (currentJm == null || scale.drawH <= 0) return;

            scale.sanghan = currentJm.상한가;
            scale.hahan = currentJm.하한가;
            double baseline = currentJm.기준가;
            // Zero or negative limits or base price leave only the fixed buttons on screen, and
            // sanghan <= hahan would make PriceToY divide by zero or invert.
            if (scale.sanghan <= 0 || scale.hahan <= 0 || baseline <= 0) return;
            if (scale.sanghan <= scale.hahan) return;

            // 센터(기준가) 구분선 — 캔들과 동일한 가격영역 좌표계
            g.DrawLine(penGijunLine, 0, scale.PriceToY(baseline), W, scale.PriceToY(baseline));

            // 캔들시각화 — 시가/고가/저가/현재가
            double o = currentJm.시가;
            double hi = currentJm.고가;
            double lo = currentJm.저가;
            double c = currentJm.현재가;
            // The candle is skipped until open, high and low are all positive; up is decided by
            // current >= open.
            if (o > 0 && hi > 0 && lo > 0)
            {
                int cx = W / 2;
                // The body is two thirds of the width but at least 6 px; W = 30 gives 20 px,
                // centred from bx = 5.
                int bw = Math.Max(W * 2 / 3, 6);
                int bx = cx - bw / 2;
                bool up = c >= o;
                SolidBrush fill = up ? brushCandleUp : brushCandleDn;
                using (Pen wickPen = new Pen(fill.Color, 2))
                {
                    g.DrawLine(wickPen, cx, scale.PriceToY(hi), cx, scale.PriceToY(lo));
                    int bodyTop = up ? scale.PriceToY(c) : scale.PriceToY(o);
                    int bodyBot = up ? scale.PriceToY(o) : scale.PriceToY(c);
                    // The body height is at least 2 px so a bar with open equal to current still
                    // shows.
                    g.FillRectangle(fill, bx, bodyTop, bw, Math.Max(bodyBot - bodyTop, 2));
                }
            }

            // 현재 보고 있는 가격대(화면에 표시된 행 범위) 강조
            DrawVisibleRange(g, W, H, scale.PriceToY);
        }

        private void DrawSlotLabel(Graphics g, int w, int slotIndex, string text)
        {
            using (Font bigFont = new Font("굴림", 9, FontStyle.Bold))
            using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(200, 255, 255, 255)))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                // Each slot is a band PIC_SLOT high starting at slotIndex * PIC_SLOT;
                // PictureScr_MouseDown uses the same division to pick the button that was clicked.
                g.DrawString(text, bigFont, textBrush, new Rectangle(0, slotIndex * PIC_SLOT, w, PIC_SLOT), sf);
            }
        }

        private void DrawSlotArrow(Graphics g, int w, int yOrSlot, bool isUp)
        {
            // For the up arrow yOrSlot is a slot index, and the centre is 12 px into that slot;
            // for the down arrow it is already a pixel y, and the centre is 12 px below it.
            int ctr = isUp ? yOrSlot * PIC_SLOT + 12 : yOrSlot + 12;
            int cx = w / 2;
            int size = 6;
            // Each triangle is 12 px wide and 6 px tall around (cx, ctr): the up arrow's apex
            // points up, the down arrow's apex points down.
            Point[] arrow = isUp ?
                new Point[] { new Point(cx, ctr - size / 2), new Point(cx - size, ctr + size / 2), new Point(cx + size, ctr + size / 2) } :
                new Point[] { new Point(cx, ctr + size / 2), new Point(cx - size, ctr - size / 2), new Point(cx + size, ctr - size / 2) };
            using (SolidBrush arrowBrush = new SolidBrush(Color.FromArgb(180, 255, 255, 255)))
            {
                g.FillPolygon(arrowBrush, arrow);
            }
        }

        /// <summary>
        /// Highlights the price band between the first and last rows the grid currently lays out,
        /// using the caller's price-to-pixel function.
        /// </summary>
        private void DrawVisibleRange(Graphics g, int w, int h, Func<double, int> PriceToY)
        {
            if (dgvHoga.RowCount < 1) return;

            GridViewInfo viewInfo = dgvHoga.GetViewInfo() as GridViewInfo;
            if (viewInfo == null || viewInfo.RowsInfo.Count == 0) return;

            int firstHandle = viewInfo.RowsInfo.First().RowHandle;
            int lastHandle = viewInfo.RowsInfo.Last().RowHandle;
            // Negative handles are not data rows, so no band is drawn.
            if (firstHandle < 0 || lastHandle < 0) return;

            HOGAUNITDISP top = dgvHoga.GetRow(firstHandle) as HOGAUNITDISP;
            HOGAUNITDISP bottom = dgvHoga.GetRow(lastHandle) as HOGAUNITDISP;
            if (top == null || bottom == null) return;

            int y1 = PriceToY(top.HogaPrice);
            int y2 = PriceToY(bottom.HogaPrice);
            // Rows may be ordered either way by price, so the two y values are swapped to keep y1
            // on top; the height is at least 2 px.
            if (y1 > y2) { int tmp = y1; y1 = y2; y2 = tmp; }
            int rectH = Math.Max(y2 - y1, 2);

            // 현재 화면에 보이는 가격대 구간 반투명 배경
            using (SolidBrush visBrush = new SolidBrush(Color.FromArgb(60, 255, 255, 255)))
            {
                g.FillRectangle(visBrush, 0, y1, w, rectH);
            }
            // 경계선
            using (Pen visPen = new Pen(Color.FromArgb(120, 255, 255, 255), 1))
            {
                g.DrawRectangle(visPen, 0, y1, w - 1, rectH);
            }
        }

        /// <summary>
        /// Clicks above the chart act as buttons, a click in the bottom strip scrolls down by one
        /// row, and a click inside the highlighted band starts a drag handled by
        /// PictureScr_MouseMove.
        /// </summary>
        private void PictureScr_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            if (currentJm == null) return;

            // 위쪽 버튼 영역(고정 0,24,48,72) / 아래쪽 ▼버튼 영역(캔버스 하단 24px)
            int btnH = PIC_SLOT;
            int chartTop = PIC_CHART_TOP;

            if (e.Y < chartTop)
            {
                // 위쪽 버튼: 맨위 / 센터 / 맨아래 / 1칸 위로
                int idx = e.Y / btnH;
                if (idx == 0) dgvHoga.TopRowIndex = 0;
                else if (idx == 1) 센터맞추기();
                else if (idx == 2) dgvHoga.TopRowIndex = dgvHoga.DataRowCount - 1;
                else if (idx == 3 && dgvHoga.TopRowIndex > 0) dgvHoga.TopRowIndex--;
                pictureScr.Invalidate();
                return;
            }

            // 아래쪽 버튼: 1칸 아래로
            if (e.Y > pictureScr.Height - btnH)
            {
                // TopRowIndex is only increased while it is below the last data row index.
                if (dgvHoga.TopRowIndex < dgvHoga.DataRowCount - 1)
                {
                    dgvHoga.TopRowIndex++;
                    pictureScr.Invalidate();
                }
                return;
            }

            // 그리드 중앙 강조 영역 안 클릭했는지 확인
            int vpTop, vpHeight;
            // Returns a height of 0 when the band cannot be computed, which the next check uses to
            // refuse a drag.
            CalcViewportRect(out vpTop, out vpHeight);

            if (vpHeight <= 0) return;

            if (e.Y >= vpTop && e.Y <= vpTop + vpHeight)
            {
                // 드래그 시작
                _picDragging = true;
                // The grab offset is kept so the band does not jump to put its top under the
                // cursor when dragging starts.
                _picDragOffsetY = e.Y - vpTop;
                _picViewportTop = vpTop;
                _picViewportHeight = vpHeight;
            }
        }

        /// <summary>
        /// While dragging, turns the band's centre y back into a price, finds the nearest displayed
        /// price level and scrolls the grid so that level sits mid-view.
        /// </summary>
        private void PictureScr_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_picDragging) return;

            // 드래그된 강조 영역의 중심으로 가격 계산
            int dragTopY = e.Y - _picDragOffsetY;
            int newTopY = PIC_CHART_TOP;
            int newBottomY = pictureScr.Height - PIC_CHART_BOTTOM_PAD;

            // 이동 가능 범위: 차트 범위 내에 강조 영역 중심이 있어야 함
            int halfVp = _picViewportHeight / 2;
            int newCenterY = dragTopY + halfVp;
            // The centre is clamped to the chart area, so dragging past the ends stops at the
            // upper or lower limit.
            newCenterY = Math.Max(newTopY, Math.Min(newCenterY, newBottomY));

            // Y → 가격 → 해당 가격의 데이터 행 인덱스 역산
            double sanghan = currentJm.상한가;
            double hahan = currentJm.하한가;
            int chartH = newBottomY - newTopY;
            // This inverts PriceToY: with sanghan 13000, hahan 7000, chartH 300 and a centre 150
            // px below the top, the price is 13000 - 0.5 * 6000 = 10000.
            double newCenterPrice = sanghan - (double)(newCenterY - newTopY) / chartH * (sanghan - hahan);

            int closestIdx = 0;
            double minDiff = double.MaxValue;
            for (int i = 0; i < hogaDspList.Count; i++)
            {
                double diff = Math.Abs(hogaDspList[i].HogaPrice - newCenterPrice);
                // The strict < keeps the first of two equally near levels.
                if (diff < minDiff)
                {
                    minDiff = diff;
                    closestIdx = i;
                }
            }

            // 그리드 표시행 수의 절반만큼 올려 중앙에 오게
            GridViewInfo viewInfo = dgvHoga.GetViewInfo() as GridViewInfo;
            // When view info is unavailable, 30 visible rows are assumed; subtracting half the
            // visible count puts the nearest level in the middle of the grid.
            int visibleCount = viewInfo != null ? viewInfo.RowsInfo.Count : 30;
            closestIdx = Math.Max(0, closestIdx - visibleCount / 2);
            // Both bounds keep TopRowIndex within 0..Count-1.
            closestIdx = Math.Min(closestIdx, hogaDspList.Count - 1);

            dgvHoga.TopRowIndex = closestIdx;
            pictureScr.Invalidate();
        }

        private void PictureScr_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the drag.
            _picDragging = false;
        }

        /// <summary>
        /// Computes the same band as DrawVisibleRange, with PriceScale's formula written inline; on
        /// any missing data it leaves both outputs at 0.
        /// </summary>
        private void CalcViewportRect(out int vpTop, out int vpHeight)
        {
            vpTop = 0;
            vpHeight = 0;

            if (currentJm == null || dgvHoga.RowCount < 1) return;

            double sanghan = currentJm.상한가;
            double hahan = currentJm.하한가;
            if (sanghan <= hahan || sanghan <= 0) return;

            int chartTopY = PIC_CHART_TOP;
            int chartBottomY = pictureScr.Height - PIC_CHART_BOTTOM_PAD;
            int chartH = chartBottomY - chartTopY;
            if (chartH <= 0) return;

            GridViewInfo viewInfo = dgvHoga.GetViewInfo() as GridViewInfo;
            if (viewInfo == null || viewInfo.RowsInfo.Count == 0) return;

            int firstHandle = viewInfo.RowsInfo.First().RowHandle;
            int lastHandle = viewInfo.RowsInfo.Last().RowHandle;
            if (firstHandle < 0 || lastHandle < 0) return;

            HOGAUNITDISP hFirst = dgvHoga.GetRow(firstHandle) as HOGAUNITDISP;
            HOGAUNITDISP hLast = dgvHoga.GetRow(lastHandle) as HOGAUNITDISP;
            if (hFirst == null || hLast == null) return;

            // The first and last laid-out rows' prices are mapped to y, and the pair is swapped so
            // vpTop is the upper edge.
            int y1 = chartTopY + (int)((sanghan - hFirst.HogaPrice) / (sanghan - hahan) * chartH);
            int y2 = chartTopY + (int)((sanghan - hLast.HogaPrice) / (sanghan - hahan) * chartH);
            if (y1 > y2) { int tmp = y1; y1 = y2; y2 = tmp; }

            vpTop = y1;
            vpHeight = Math.Max(y2 - y1, 2);
        }

        /// <summary>
        /// Over a column header or the vertical scroll bar the method returns without changes, so
        /// the previous hover box stays; over a visible row cell both tracked cells move, and
        /// anywhere else they are cleared.
        /// </summary>
        private void UpdateHotTrackedCell(Point location)
        {
            // 그리드 헤더나 수직스크롤바 위에서는 무시
            GridHitInfo hitInfo = dgvHoga.CalcHitInfo(location);
            if (hitInfo.HitTest == GridHitTest.Column || hitInfo.HitTest == GridHitTest.VScrollBar)
                return;

            if (hitInfo.InRowCell && dgvHoga.IsRowVisible(hitInfo.RowHandle) == RowVisibleState.Visible)
            {
                HotTrackedCell = new GridCell(hitInfo.RowHandle, hitInfo.Column);
                HogaTrackedCell = new GridCell(hitInfo.RowHandle, dgvHoga.Columns[2]);
            }
            else
            {
                HotTrackedCell = null;
                HogaTrackedCell = null;
            }
        }

        private void RefreshCell(GridCell cell)
        {
            if (cell == null) return;

            Rectangle r = GetCellBounds(cell);
            // Inflating by the border width makes the invalidated area include outline pixels
            // drawn outside the cell.
            r.Inflate(_BorderWidth, _BorderWidth);
            dgvHoga.InvalidateRect(r);
        }

        /// <summary>
        /// Returns Rectangle.Empty for a null cell or one the view has not laid out; callers
        /// compare against Empty before drawing.
        /// </summary>
        public Rectangle GetCellBounds(GridCell cell)
        {
            if (cell == null) return Rectangle.Empty;

            GridCellInfo cellInfo = ((GridViewInfo)dgvHoga.GetViewInfo()).GetGridCellInfo(cell.RowHandle, cell.Column);

            if (cellInfo == null) return Rectangle.Empty;
            else return cellInfo.Bounds;
        }

        private void dgvHoga_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing 이동 and refreshing at once removes the drag overlay before any order is
            // sent.
            이동 = false;
            gridControlHoga.Refresh();

            bool 정정주문했니 = false;

            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = dgvHoga.CalcHitInfo(e.Location);
            // Releasing over the scroll bar or a header also takes this branch; then GetRow on
            // that handle normally yields no HOGAUNITDISP and nothing is sent.
            if (hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowCell || hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.VScrollBar || hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.Column)
            {
                if (clickedHogaUnit != null)
                {
                    var hogaUnit = dgvHoga.GetRow(hitInfo.RowHandle) as HOGAUNITDISP;
                    if (hogaUnit != null)
                    {
                        //cell
                        var cloneClickedHogaUnit = clickedHogaUnit;
                        // This is a reference comparison, so releasing on the row where the drag
                        // started sends no order.
                        if (cloneClickedHogaUnit != hogaUnit)
                        {
                            // The release column must match the side armed in dgvHoga_MouseDown;
                            // for example, a sell drag dropped on the buy column sends nothing.
                            // 정정주문 receives the start row, the target row and the side.
                            if (hitInfo.Column.FieldName == "cntMdOrd")
                            {
                                if (이동매도매수구분 == 1)
                                {
                                    정정주문(cloneClickedHogaUnit, hogaUnit, MDMSGB.매도);

                                    정정주문했니 = true;
                                    dgvHoga.FocusedRowHandle = hitInfo.RowHandle;
                                }
                            }
                            else if (hitInfo.Column.FieldName == "cntMsOrd")
                            {
                                if (이동매도매수구분 == 2)
                                {
                                    정정주문(cloneClickedHogaUnit, hogaUnit, MDMSGB.매수);

                                    정정주문했니 = true;
                                    dgvHoga.FocusedRowHandle = hitInfo.RowHandle;
                                }
                            }
                        }
                    }
                }
            }
            else if (!정정주문했니)
            {
                //나머지 범위에서 마우스 업하면 취소
                if (clickedHogaUnit != null)
                {
                    if (이동매도매수구분 == 1)
                    {
                        if (clickedHogaUnit.cntMdOrd > 0)
                        {
                            취소주문(clickedHogaUnit, MDMSGB.매도);
                        }
                    }
                    else if (이동매도매수구분 == 2)
                    {
                        if (clickedHogaUnit.cntMsOrd > 0)
                        {
                            취소주문(clickedHogaUnit, MDMSGB.매수);
                        }
                    }
                }
            }

            // The click state is reset on every release, whatever branch ran.
            클릭했던거해제();
        }
        /// <summary>
        /// Resets the shared click state; -1 matches neither side value, so a later release without
        /// a new press sends nothing.
        /// </summary>
        private void 클릭했던거해제()
        {
            //클릭상태, 클릭값 초기화
            clickedHogaUnit = null;
            이동매도매수구분 = -1;
            이동값 = "";
        }
    }
}
