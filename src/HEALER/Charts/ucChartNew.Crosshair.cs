/*
 * Handles mouse interaction over the stacked price and volume ScottPlot charts, which share one
 * crosshair position: the plot under the cursor gets a full crosshair, and the other plot gets
 * only the vertical line. Both MouseMove handlers first handle left-button drag panning, which
 * turns pixel distance into a candle count through hScrollBar1.LargeChange and redraws. In
 * index-chart mode they instead extend a diagonal being drawn or hand off to the HandleJisu
 * methods. _lastCrosshairX and _lastCrosshairY hold the last candle index and pixel row, so small
 * moves skip redrawing; MouseLeave resets them to -1, and RestoreCrosshairIfMouseOver uses them to
 * redraw. Clicks on the volume plot select, draw, store or delete KOSDAQ_CODE diagonals and
 * horizontal lines through MySocket, and TrackMouse builds the info values for the hovered candle.
 */
using DevExpress.XtraEditors;
using ScottPlot.Plottables;
using ScottPlot.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HEALER
{
	public partial class ucChartNew : XtraUserControl
	{
		/// <summary>
		/// Re-shows both crosshairs from the current cursor position without calling Refresh, so
		/// the caller must redraw the plots afterwards for the change to appear.
		/// </summary>
		private void RestoreCrosshairIfMouseOver()
		{
			// A negative _lastCrosshairX means no hover is remembered, since
			// FormsPlotPrice_MouseLeave sets it to -1.
			if (_lastCrosshairX < 0 || viewCl == null || viewCl.Length == 0)
				return;
			if (!hasFinishedInitial)
				return;
			// Cursor.Position is in screen coordinates, so it is converted into each plot's client
			// space before the hit test.
			var priceClient = formsPlotPrice.PointToClient(Cursor.Position);
			var volumeClient = formsPlotVolume.PointToClient(Cursor.Position);
			bool onPrice = formsPlotPrice.ClientRectangle.Contains(priceClient);
			bool onVolume = formsPlotVolume.ClientRectangle.Contains(volumeClient);
			if (!onPrice && !onVolume)
				return;
			int x = _lastCrosshairX;
			if (x < 0 || x >= viewTime.Length)
				return;
			// A joogiInt of 2 or more shows the date only; smaller values append HH:mm.
			string dateStr = joogiInt >= 2 ? viewTime[x].ToString("yy.MM.dd") : viewTime[x].ToString("yy.MM.dd HH:mm");
			if (onPrice)
			{
				var coords = formsPlotPrice.Plot.GetCoordinates(new ScottPlot.Pixel(priceClient.X, priceClient.Y));
				// On a log axis the plot Y is log10 of the price, so 10^Y restores it; for example
				// Y = 4.5 shows about 31,623.
				double displayY = logScaleCheck ? Math.Pow(10, coords.Y) : coords.Y;
				if (_crosshairPrice != null)
				{
					_crosshairPrice.IsVisible = true;
					_crosshairPrice.HorizontalLine.IsVisible = true;
					_crosshairPrice.Position = new ScottPlot.Coordinates(coords.X, coords.Y);
					// The "#,#" format renders 0 as an empty string, so a zero value shows no
					// label text.
					_crosshairPrice.HorizontalLine.Text = displayY.ToString("#,#");
					_crosshairPrice.VerticalLine.IsVisible = true;
				}
				if (_crosshairVolume != null)
				{
					_crosshairVolume.IsVisible = true;
					// Y is fixed at 0 because the volume plot's horizontal line is hidden here;
					// only X matters.
					_crosshairVolume.Position = new ScottPlot.Coordinates(coords.X, 0);
					_crosshairVolume.HorizontalLine.IsVisible = false;
					_crosshairVolume.HorizontalLine.Text = "";
					_crosshairVolume.VerticalLine.IsVisible = true;
					_crosshairVolume.VerticalLine.Text = dateStr;
				}
			}
			else if (onVolume)
			{
				var coords = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(volumeClient.X, volumeClient.Y));
				// The volume label shows the hovered candle's volume, not the cursor's Y value.
				double displayY = (x >= 0 && x < viewVo.Length) ? viewVo[x] : 0.0;
				if (_crosshairVolume != null)
				{
					_crosshairVolume.IsVisible = true;
					_crosshairVolume.Position = new ScottPlot.Coordinates(coords.X, coords.Y);
					_crosshairVolume.HorizontalLine.IsVisible = true;
					// Volumes of 10,000 or more are divided by 10,000 and given the 만 suffix; for
					// example 1,234,567 becomes 123.4567 and prints as "123만".
					_crosshairVolume.HorizontalLine.Text = displayY >= 10000.0 ? (displayY / 10000.0).ToString("#,#") + "만" : displayY.ToString("#,#");
					_crosshairVolume.VerticalLine.IsVisible = true;
					_crosshairVolume.VerticalLine.Text = dateStr;
				}
				if (_crosshairPrice != null)
				{
					_crosshairPrice.IsVisible = true;
					_crosshairPrice.HorizontalLine.IsVisible = false;
					_crosshairPrice.HorizontalLine.Text = "";
					_crosshairPrice.VerticalLine.IsVisible = true;
					var limits = formsPlotPrice.Plot.Axes.GetLimits();
					// The horizontal line is hidden, so the point is parked at the vertical middle
					// of the current axis limits to keep it inside the view.
					_crosshairPrice.Position = new ScottPlot.Coordinates(coords.X, (limits.Top + limits.Bottom) / 2.0);
				}
			}
		}

		private void FormsPlotPrice_MouseMove(object sender, MouseEventArgs e)
		{
			if (_chartDragging && e.Button == MouseButtons.Left)
			{
				// Drag panning scales pixels to candles: with width 1000, LargeChange 200 and a
				// 250 px drag to the right, deltaCandles is 50 and the first visible candle moves
				// back by 50.
				int deltaX = e.X - _dragStartX;
				int totalCandles = hScrollBar1.LargeChange;
				int pixelWidth = formsPlotPrice.Width;
				// Prevents division by zero when the plot is collapsed to zero width.
				if (pixelWidth <= 0) pixelWidth = 1;
				int deltaCandles = (int)Math.Round((double)deltaX / pixelWidth * totalCandles);
				int newVal = _dragStartScrollVal - deltaCandles;
				if (newVal < hScrollBar1.Minimum) newVal = hScrollBar1.Minimum;
				// The highest reachable first candle is Maximum − LargeChange + 1; the next line
				// clamps to 0 when fewer candles exist than fit on screen.
				if (newVal > hScrollBar1.Maximum - hScrollBar1.LargeChange + 1) newVal = hScrollBar1.Maximum - hScrollBar1.LargeChange + 1;
				if (newVal < 0) newVal = 0;
				if (newVal != hScrollBar1.Value)
				{
					// The handler is detached so setting Value does not run
					// hScrollBar1_ValueChanged; the chart is redrawn once directly below.
					hScrollBar1.ValueChanged -= hScrollBar1_ValueChanged;
					hScrollBar1.Value = newVal;
					hScrollBar1.ValueChanged += hScrollBar1_ValueChanged;
					if (_jisuChartMode)
						DrawJisuFullChart();
					else
						DrawChart();
				}
				// Returning here keeps the crosshair and info panel frozen while dragging.
				return;
			}
			if (_jisuChartMode)
			{
				if (사선그리는중)
				{
					// A diagonal started on the volume plot ignores moves over the price plot.
					if (_jisuDiagOnKosdaq)
						return;
					_infoOverlay?.Hide();
					ExtrapolateDiagonalEndPoint(e.X, e.Y);
					DrawJisuFullChart();
					return;
				}
				if (e.Button != MouseButtons.None)
					return;
				HandleJisuCrosshair(e.X, e.Y);
				return;
			}
			// Outside index mode, a pressed button blocks the crosshair unless a diagonal is being
			// drawn.
			if (e.Button != MouseButtons.None && !사선그리는중) return;
			if (사선그리는중)
			{
				_infoOverlay?.Hide();
				ExtrapolateDiagonalEndPoint(e.X, e.Y);
				DrawChart();
			}
			else if (viewCl != null && viewCl.Length != 0)
			{
				if (!hasFinishedInitial)
					return;
				var mouseCoordinates = formsPlotPrice.Plot.GetCoordinates(new ScottPlot.Pixel(e.X, e.Y));
				// Plot X is the candle index, so rounding picks the nearest candle; negative
				// values clamp to the first candle.
				int x = (int)Math.Round(mouseCoordinates.X);
				if (x < 0) x = 0;
				// Past the last candle, both crosshairs and all overlays are hidden instead of
				// being clamped.
				if (x >= viewTime.Length)
				{
					if (_crosshairPrice != null) { _crosshairPrice.IsVisible = false; formsPlotPrice.Refresh(); }
					if (_crosshairVolume != null) { _crosshairVolume.IsVisible = false; formsPlotVolume.Refresh(); }
					_infoOverlay?.Hide();
					lblOhlcLegend.Visible = false;
					lblDateBox.Visible = false;
					return;
				}
				// The crosshair is redrawn only when the candle changes or the cursor moves 2 px
				// or more vertically, which cuts Refresh calls.
				if (_lastCrosshairX != x || Math.Abs(_lastCrosshairY - e.Y) >= 2)
				{
					_lastCrosshairX = x;
					_lastCrosshairY = e.Y;
					double displayY = logScaleCheck ? Math.Pow(10, mouseCoordinates.Y) : mouseCoordinates.Y;
					if (_crosshairPrice != null)
					{
						_crosshairPrice.IsVisible = true;
						_crosshairPrice.HorizontalLine.IsVisible = true;
						_crosshairPrice.Position = new ScottPlot.Coordinates(mouseCoordinates.X, mouseCoordinates.Y);
						_crosshairPrice.HorizontalLine.Text = displayY.ToString("#,#");
						_crosshairPrice.VerticalLine.IsVisible = true;
						formsPlotPrice.Refresh();
					}
					if (_crosshairVolume != null)
					{
						_crosshairVolume.IsVisible = true;
						_crosshairVolume.Position = new ScottPlot.Coordinates(mouseCoordinates.X, 0);
						_crosshairVolume.HorizontalLine.IsVisible = false;
						_crosshairVolume.HorizontalLine.Text = "";
						_crosshairVolume.VerticalLine.IsVisible = true;
						string dateStr = joogiInt >= 2 ? viewTime[x].ToString("yy.MM.dd") : viewTime[x].ToString("yy.MM.dd HH:mm");
						_crosshairVolume.VerticalLine.Text = dateStr;
						formsPlotVolume.Refresh();
					}
				}
				// TrackMouse runs on every move, even when the crosshair redraw was skipped; false
				// here versus true from the volume plot tells ApplyTrackResult which plot is the
				// source.
				var trackResult = TrackMouse(e.X, e.Y);
				if (trackResult != null)
					ApplyTrackResult(trackResult, false);
				// Returns keyboard focus to the editor or list captured in
				// FormsPlotPrice_MouseEnter.
				if (_savedFocusControl != null)
					_savedFocusControl.Focus();
			}
		}

		private void FormsPlotPrice_MouseEnter(object sender, EventArgs e)
		{
			// Walks down nested ActiveControl chains to reach the innermost focused control.
			Control control = ParentForm?.ActiveControl;
			while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
				control = ((ContainerControl)control).ActiveControl;
			// Only text and list editors other than formsPlotPrice and listBoxBookmark are
			// remembered; anything else clears the saved control.
			if (control != null && control != formsPlotPrice && control != listBoxBookmark
				&& (control is TextBox || control is TextEdit || control is ListBox || control is ListBoxControl))
			{
				_savedFocusControl = control;
			}
			else
			{
				_savedFocusControl = null;
			}
		}

		private void FormsPlotPrice_MouseLeave(object sender, EventArgs e)
		{
			// Moving from one plot onto the other raises MouseLeave, so it counts as leaving only
			// when the cursor is over neither plot.
			var mousePos = Cursor.Position;
			bool onPrice = formsPlotPrice.ClientRectangle.Contains(formsPlotPrice.PointToClient(mousePos));
			bool onVolume = formsPlotVolume.ClientRectangle.Contains(formsPlotVolume.PointToClient(mousePos));
			if (onPrice || onVolume)
				return;
			_savedFocusControl = null;
			_infoOverlay?.Hide();
			// -1 marks "no hover", which makes RestoreCrosshairIfMouseOver return early.
			_lastCrosshairX = -1;
			_lastCrosshairY = -1;
			if (_jisuChartMode)
			{
				// In index mode the crosshairs are looked up on each plot through GetLastCrosshair
				// rather than taken from the fields.
				var priceCross = GetLastCrosshair(formsPlotPrice.Plot);
				if (priceCross != null) { priceCross.IsVisible = false; formsPlotPrice.Refresh(); }
				var volCross = GetLastCrosshair(formsPlotVolume.Plot);
				if (volCross != null) { volCross.IsVisible = false; formsPlotVolume.Refresh(); }
				return;
			}
			else
			{
				if (_crosshairPrice != null)
				{
					_crosshairPrice.IsVisible = false;
					formsPlotPrice.Refresh();
				}
				if (_crosshairVolume != null)
				{
					_crosshairVolume.IsVisible = false;
					formsPlotVolume.Refresh();
				}
			}
			lblOhlcLegend.Visible = false;
			lblDateBox.Visible = false;
		}

		private void FormsPlotVolume_MouseDown(object sender, MouseEventArgs e)
		{
			// Together with the next check, any click on the volume plot turns btnDiagonal off in
			// either mode.
			if (_jisuChartMode && btnDiagonal.Checked)
				btnDiagonal.Checked = false;
			if (!_jisuChartMode && btnDiagonal.Checked)
				btnDiagonal.Checked = false;
			// Starting a KOSDAQ diagonal sets both endpoints to the press point, so a click
			// without a drag leaves equal dates, which MouseUp rejects.
			if (_jisuChartMode && _btnDiagonalKosdaq != null && _btnDiagonalKosdaq.Checked && e.Button == MouseButtons.Left)
			{
				사선그리는중 = true;
				_jisuDiagOnKosdaq = true;
				var pos = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(e.X, e.Y));
				int x = (int)Math.Round(pos.X);
				if (x < 0) x = 0;
				if (x >= viewTime.Length) x = viewTime.Length - 1;
				curJm.xDate1 = viewTime[x];
				curJm.yValue1 = pos.Y;
				curJm.xDate2 = curJm.xDate1;
				curJm.yValue2 = curJm.yValue1;
				return;
			}
			if (_jisuChartMode && e.Button == MouseButtons.Left
				&& (_btnDiagonalKosdaq == null || !_btnDiagonalKosdaq.Checked))
			{
				// A left click near a stored KOSDAQ diagonal selects it and opens the adjust panel
				// instead of starting a drag.
				var diag = FindNearestJisuDiagonal(formsPlotVolume, _jisuDiagKosdaq, GlobalChart.KosdaqDates,
					hScrollBar1.Value, e.X, e.Y, 8.0);
				if (diag != null)
				{
					선택된사선 = diag;
					MoveDiagAdjustPanel(true);
					panelControl3.Visible = true;
					return;
				}
				// Clicking away from any diagonal clears the current selection.
				if (panelControl3.Visible)
				{
					선택된사선 = null;
					panelControl3.Visible = false;
				}
			}
			// A left press starts drag panning, which is finished by FormsPlotVolume_MouseUp.
			if (e.Button == MouseButtons.Left)
			{
				_chartDragging = true;
				_dragStartX = e.X;
				_dragStartScrollVal = hScrollBar1.Value;
				formsPlotVolume.Cursor = Cursors.Hand;
			}
			// A right click first tries to delete the nearest diagonal; otherwise it toggles a
			// horizontal line at the clicked value.
			if (_jisuChartMode && e.Button == MouseButtons.Right)
			{
				선택된사선 = null;
				panelControl3.Visible = false;
				var pos = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(e.X, e.Y));
				double curVal = pos.Y;
				var nearDiag = FindNearestJisuDiagonal(formsPlotVolume, _jisuDiagKosdaq, GlobalChart.KosdaqDates,
					hScrollBar1.Value, e.X, e.Y, 8.0);
				if (nearDiag != null)
				{
					MySocket.DeleteDiagonal(nearDiag.Id, nearDiag.GroupId, nearDiag.Shcode);
					_jisuDiagKosdaq.Remove(nearDiag);
					DrawJisuFullChart();
					return;
				}
				// The values 2 px above and below the cursor form a tolerance band; for example,
				// if they map to 812.4 and 807.9, a stored line at 810 falls inside it and is
				// deleted.
				var p1 = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(e.X, e.Y - 2));
				var p2 = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(e.X, e.Y + 2));
				double val1 = p1.Y, val2 = p2.Y;
				// Orders the band so val1 is the upper bound whatever the axis direction.
				if (val1 < val2) { double t = val1; val1 = val2; val2 = t; }
				int userGroupid = MySocket.GetUserGroupid();
				MySocket.GetLineGroupShcode(userGroupid, KOSDAQ_CODE);
				DataTable dt = MySocket.GetLineTable();
				bool deleted = false;
				foreach (DataRowView drv in dt.DefaultView)
				{
					var row = drv.Row;
					// Deleted rows stay in the table until accepted, and reading their fields
					// throws an exception.
					if (row.RowState == DataRowState.Deleted) continue;
					int val = Convert.ToInt32(row["value"]);
					if (val2 <= val && val <= val1)
					{
						row.Delete();
						deleted = true;
						// Only the first matching line is removed per click.
						break;
					}
				}
				if (!deleted)
				{
					DataRow newRow = dt.NewRow();
					newRow["groupid"] = userGroupid;
					newRow["shcode"] = KOSDAQ_CODE;
					// Convert.ToInt32 rounds to the nearest integer, so 810.6 is stored as 811.
					newRow["value"] = Convert.ToInt32(curVal);
					newRow["joogi"] = "일";
					dt.Rows.Add(newRow);
				}
				// MySave is called while lineTable and lineGgrid hold the KOSDAQ rows; lineTable
				// is then reloaded for KOSPI_CODE, so this order matters.
				lineTable = dt;
				lineGgrid.DataSource = lineTable;
				MySave();
				// The copy gives the KOSDAQ grid its own table, independent of the lineTable
				// reload below.
				_jisuLineTableKosdaq = dt.Copy();
				if (_lineGridKosdaq != null)
					_lineGridKosdaq.DataSource = _jisuLineTableKosdaq;
				MySocket.GetLineGroupShcode(userGroupid, KOSPI_CODE);
				lineTable = MySocket.GetLineTable();
				lineGgrid.DataSource = lineTable;
				DrawJisuFullChart();
			}
		}

		private void FormsPlotVolume_MouseUp(object sender, MouseEventArgs e)
		{
			// Ending a drag takes priority over finishing a diagonal.
			if (_chartDragging)
			{
				_chartDragging = false;
				formsPlotVolume.Cursor = Cursors.Default;
				return;
			}
			if (사선그리는중 && _jisuDiagOnKosdaq)
			{
				사선그리는중 = false;
				_jisuDiagOnKosdaq = false;
				if (_btnDiagonalKosdaq != null)
					_btnDiagonalKosdaq.Checked = false;
				// The diagonal is stored only if a start date exists, the two dates differ (a real
				// drag), and both values are positive.
				if (curJm.xDate1 != DateTime.MinValue && curJm.xDate1 != curJm.xDate2 && curJm.yValue1 > 0 && curJm.yValue2 > 0)
				{
					int userGroupid = MySocket.GetUserGroupid();
					var diag = new DiagonalItem
					{
						GroupId = userGroupid,
						Shcode = KOSDAQ_CODE,
						Joogi = "일",
						Date1 = curJm.xDate1,
						Price1 = curJm.yValue1,
						Date2 = curJm.xDate2,
						Price2 = curJm.yValue2,
						Color = ColorToArgbInt(GlobalSetting.ColorDiagonal),
						Thickness = thicknessDiagonal
					};
					// The id returned by InsertDiagonal is what DeleteDiagonal later receives.
					diag.Id = MySocket.InsertDiagonal(diag);
					_jisuDiagKosdaq.Add(diag);
					// MinValue and -1 are the empty markers that the check above tests for.
					curJm.xDate1 = DateTime.MinValue;
					curJm.yValue1 = -1;
					curJm.xDate2 = DateTime.MinValue;
					curJm.yValue2 = -1;
				}
				DrawJisuFullChart();
			}
		}

		private void FormsPlotVolume_MouseMove(object sender, MouseEventArgs e)
		{
			if (_chartDragging && e.Button == MouseButtons.Left)
			{
				int deltaX = e.X - _dragStartX;
				int totalCandles = hScrollBar1.LargeChange;
				int pixelWidth = formsPlotVolume.Width;
				if (pixelWidth <= 0) pixelWidth = 1;
				int deltaCandles = (int)Math.Round((double)deltaX / pixelWidth * totalCandles);
				int newVal = _dragStartScrollVal - deltaCandles;
				if (newVal < hScrollBar1.Minimum) newVal = hScrollBar1.Minimum;
				if (newVal > hScrollBar1.Maximum - hScrollBar1.LargeChange + 1) newVal = hScrollBar1.Maximum - hScrollBar1.LargeChange + 1;
				if (newVal < 0) newVal = 0;
				if (newVal != hScrollBar1.Value)
				{
					hScrollBar1.ValueChanged -= hScrollBar1_ValueChanged;
					hScrollBar1.Value = newVal;
					hScrollBar1.ValueChanged += hScrollBar1_ValueChanged;
					if (_jisuChartMode)
						DrawJisuFullChart();
					else
						DrawChart();
				}
				return;
			}
			if (_jisuChartMode)
			{
				if (사선그리는중 && _jisuDiagOnKosdaq)
				{
					_infoOverlay?.Hide();
					ExtrapolateDiagonalEndPoint(e.X, e.Y);
					DrawJisuFullChart();
					return;
				}
				if (e.Button != MouseButtons.None)
					return;
				HandleJisuCrosshairFromVolume(e.X, e.Y);
				return;
			}
			if (viewCl == null || viewCl.Length == 0) return;
			if (!hasFinishedInitial)
				return;
			var mouseCoordinates = formsPlotVolume.Plot.GetCoordinates(new ScottPlot.Pixel(e.X, e.Y));
			int x = (int)Math.Round(mouseCoordinates.X);
			if (x < 0) x = 0;
			if (x >= viewTime.Length)
			{
				if (_crosshairPrice != null)
				{
					_crosshairPrice.IsVisible = false;
					formsPlotPrice.Refresh();
				}
				if (_crosshairVolume != null)
				{
					_crosshairVolume.IsVisible = false;
					formsPlotVolume.Refresh();
				}
				return;
			}
			// Skips work when the candle is unchanged and the cursor moved less than 2 px
			// vertically; _lastCrosshairX is updated only after drawing.
			if (_lastCrosshairX == x && Math.Abs(_lastCrosshairY - e.Y) < 2)
				return;
			_lastCrosshairY = e.Y;
			if (_crosshairVolume != null)
			{
				_crosshairVolume.IsVisible = true;
				_crosshairVolume.Position = new ScottPlot.Coordinates(mouseCoordinates.X, mouseCoordinates.Y);
				_crosshairVolume.HorizontalLine.IsVisible = true;
				double vol = (x >= 0 && x < viewVo.Length) ? viewVo[x] : 0;
				_crosshairVolume.HorizontalLine.Text = vol >= 10000.0 ? (vol / 10000.0).ToString("#,#") + "만" : vol.ToString("#,#");
				_crosshairVolume.VerticalLine.IsVisible = true;
				string dateStr = joogiInt >= 2 ? viewTime[x].ToString("yy.MM.dd") : viewTime[x].ToString("yy.MM.dd HH:mm");
				_crosshairVolume.VerticalLine.Text = dateStr;
				formsPlotVolume.Refresh();
			}
			if (_crosshairPrice != null)
			{
				_crosshairPrice.IsVisible = true;
				_crosshairPrice.HorizontalLine.IsVisible = false;
				_crosshairPrice.HorizontalLine.Text = "";
				_crosshairPrice.VerticalLine.IsVisible = true;
				var limits = formsPlotPrice.Plot.Axes.GetLimits();
				_crosshairPrice.Position = new ScottPlot.Coordinates(mouseCoordinates.X, (limits.Top + limits.Bottom) / 2.0);
				formsPlotPrice.Refresh();
			}
			_lastCrosshairX = x;
			var trackResult = TrackMouse(e.X, e.Y);
			if (trackResult != null)
				ApplyTrackResult(trackResult, true);
		}

		private void UpdateOhlcLegend(int candleIdx)
		{
			// An index outside viewTime hides the legend instead of throwing.
			if (viewCl == null || candleIdx < 0 || candleIdx >= viewTime.Length)
			{
				lblOhlcLegend.Visible = false;
				return;
			}
			double op = viewOp[candleIdx], hi = viewHi[candleIdx], lo = viewLo[candleIdx], cl = viewCl[candleIdx];
			string dateStr;
			string dayOfWeek = viewTime[candleIdx].ToString("ddd");
			if (joogiInt >= 2)
				dateStr = viewTime[candleIdx].ToString("yyyy-MM-dd") + " " + dayOfWeek;
			else
				dateStr = viewTime[candleIdx].ToString("yyyy-MM-dd") + " " + dayOfWeek + " " + viewTime[candleIdx].ToString("HH:mm");
			string opRate = "", hiRate = "", loRate = "", clRate = "";
			// The first candle has no previous close, and a zero close would divide by zero, so
			// both cases leave the rates empty.
			if (candleIdx > 0)
			{
				double prevClose = viewCl[candleIdx - 1];
				if (prevClose > 0)
				{
					double opChange = op - prevClose;
					double hiChange = hi - prevClose;
					double loChange = lo - prevClose;
					double clChange = cl - prevClose;
					opRate = FormatRateStr(opChange, prevClose);
					hiRate = FormatRateStr(hiChange, prevClose);
					loRate = FormatRateStr(loChange, prevClose);
					clRate = FormatRateStr(clChange, prevClose);
				}
			}
			lblOhlcLegend.Text = string.Format("[{0}]  시:{1:#,#} {2}  고:{3:#,#} {4}  저:{5:#,#} {6}  종:{7:#,#} {8}",
				dateStr, op, opRate, hi, hiRate, lo, loRate, cl, clRate);
			lblOhlcLegend.Visible = true;
		}

		/// <summary>
		/// For change 500 and base 10,000 this gives "▲500(5.00%)"; for −500 it gives
		/// "▼-500(-5.00%)"; for zero the "#,#" part is empty, giving "(0.00%)". A zero base must be
		/// filtered out by callers.
		/// </summary>
		private string FormatRateStr(double change, double baseVal)
		{
			string sign = change > 0 ? "▲" : (change < 0 ? "▼" : "");
			double pct = (change * 100.0 / baseVal);
			return $"{sign}{change:#,#}({pct:0.00}%)";
		}

		private void UpdateDateBox(int candleIdx, double dataX)
		{
			if (viewCl == null || candleIdx < 0 || candleIdx >= viewTime.Length)
			{
				lblDateBox.Visible = false;
				return;
			}
			string dateStr = joogiInt >= 2 ? viewTime[candleIdx].ToString("yy.MM.dd") : viewTime[candleIdx].ToString("yy.MM.dd HH:mm");
			lblDateBox.Text = " " + dateStr + " ";
			var plot = formsPlotVolume.Plot;
			var limits = plot.Axes.GetLimits();
			double xRange = limits.Right - limits.Left;
			// Maps dataX linearly over the axis range; for limits 100–300, dataX 150, width 1000
			// and 우측축폭 60, the fraction is 0.25, screenX is 235, and an 80 px label starts at 195.
			double xFraction = xRange > 0 ? (dataX - limits.Left) / xRange : 0;
			float dataLeft = 0;
			float dataWidth = formsPlotVolume.Width - 우측축폭;
			int screenX = (int)(dataLeft + xFraction * dataWidth);
			int pnlX = screenX - lblDateBox.Width / 2;
			int pnlY = formsPlotVolume.Height - lblDateBox.Height / 2 - 9;
			if (pnlX < 0) pnlX = 0;
			// Clamps the label so it stays fully inside the volume plot horizontally.
			if (pnlX + lblDateBox.Width > formsPlotVolume.Width) pnlX = formsPlotVolume.Width - lblDateBox.Width;
			lblDateBox.Location = new Point(pnlX, pnlY);
			lblDateBox.Visible = true;
			lblDateBox.BringToFront();
		}

		private TrackResult TrackMouse(int mouseX, int mouseY)
		{
			// Pixels are always converted with the price plot's transform, even when called from
			// the volume plot.
			ScottPlot.Plot plot = formsPlotPrice.Plot;
			var mousePixel = new ScottPlot.Pixel(mouseX, mouseY);
			var mouseCoordinates = plot.GetCoordinates(mousePixel);
			int mouseX_idx = (int)Math.Round(mouseCoordinates.X);
			if (mouseX_idx < 0) mouseX_idx = 0;
			if (mouseX_idx >= viewTime.Length) mouseX_idx = viewTime.Length - 1;
			double mouseY_val = mouseCoordinates.Y;
			if (logScaleCheck)
				mouseY_val = Math.Pow(10, mouseY_val);
			double currentYvalue_ = mouseY_val;
			int currentYpixel_ = mouseY;
			// The Y value and pixel are also kept in the currentYvalue and currentYpixel fields,
			// besides being returned.
			currentYvalue = currentYvalue_;
			currentYpixel = currentYpixel_;
			double open = viewOp[mouseX_idx];
			double high = viewHi[mouseX_idx];
			double low = viewLo[mouseX_idx];
			double close = viewCl[mouseX_idx];
			string openPrice = open.ToString("#,#");
			string highPrice = high.ToString("#,#");
			string lowPrice = low.ToString("#,#");
			string closePrice = close.ToString("#,#");
			string openRate = "";
			string highRate = "";
			string lowRate = "";
			string closeRate = "";
			if (mouseX_idx > 0)
			{
				double prevClose = viewCl[mouseX_idx - 1];
				if (prevClose > 0)
				{
					// These rates are plain percentages without arrows, unlike FormatRateStr.
					openRate = ((open - prevClose) * 100.0 / prevClose).ToString("0.00") + "%";
					highRate = ((high - prevClose) * 100.0 / prevClose).ToString("0.00") + "%";
					lowRate = ((low - prevClose) * 100.0 / prevClose).ToString("0.00") + "%";
					closeRate = ((close - prevClose) * 100.0 / prevClose).ToString("0.00") + "%";
				}
			}
			string dayOfWeek = viewTime[mouseX_idx].ToString("ddd");
			string currentDate;
			if (joogiInt >= 2)
				currentDate = viewTime[mouseX_idx].ToString("yyyy-MM-dd") + " " + dayOfWeek;
			else
				currentDate = viewTime[mouseX_idx].ToString("yyyy-MM-dd") + " " + dayOfWeek + " " + viewTime[mouseX_idx].ToString("HH:mm");
			string dtstrs = viewTime[mouseX_idx].ToString("yyyy-MM-dd");
			string sayoo = 상승사유해당일자찾기(dtstrs);
			Size chartSize = formsPlotPrice.Size;
			Size pnlSize = pnlCurrent.Size;
			int offsetX;
			int offsetY;
			// The panel goes 50 px right of the cursor if it fits, otherwise to the left; with
			// width 986, panel width 135 and mouse at 850, 136 is not greater than 185, so offsetX
			// is 665.
			if (chartSize.Width - mouseX > pnlSize.Width + 50)
				offsetX = mouseX + 50;
			else
				offsetX = mouseX - pnlSize.Width - 50;
			// The vertical check reserves an extra 160 px below the panel before placing it under
			// the cursor.
			if (chartSize.Height - mouseY > pnlSize.Height + 50 + 160)
				offsetY = mouseY + 50;
			else
				offsetY = mouseY - pnlSize.Height - 50;
			// The panel is 135 px wide without a reason text and 300 px wide with one.
			return new TrackResult
			{
				CurrentDate = currentDate,
				OpenPrice = openPrice,
				HighPrice = highPrice,
				LowPrice = lowPrice,
				ClosePrice = closePrice,
				OpenRate = openRate,
				HighRate = highRate,
				LowRate = lowRate,
				CloseRate = closeRate,
				Sayoo = sayoo,
				YValue = currentYvalue_,
				YPixel = currentYpixel_,
				PnlLocation = new Point(offsetX, offsetY),
				PnlSize = string.IsNullOrEmpty(sayoo) ? new Size(135, pnlSize.Height) : new Size(300, pnlSize.Height),
				PnlVisible = true
			};
		}
	}
}
