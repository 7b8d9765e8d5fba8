/*
 * Exports the candles visible in the price chart as space-separated text, either to a .txt file
 * picked in a save dialog or as a string returned to a caller, and handles the bookmark group
 * labels drawn over the chart. Both export paths take the visible window from hScrollBar1, using
 * Value as the first index and LargeChange as the width. They clamp that window to totalCnt and
 * hand it to BuildCandleText, which reads the shared Full* arrays. Clicks on bookmark labels are
 * hit-tested against the drawn layout and open a delete menu, and Dispose detaches the event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ScottPlot;
using ScottPlot.Plottables;
using DevExpress.XtraEditors;

namespace HEALER
{
    public partial class ucChartNew : DevExpress.XtraEditors.XtraUserControl
    {
        private void ExportChartDataVisible()
        {
            // 현재 보이는 구간의 인덱스 계산
            int startIdx = hScrollBar1.Value;
            int count = hScrollBar1.LargeChange;
            // The window can run past the data. For example, with totalCnt=100, Value=90 and
            // LargeChange=20, endIdx is 109 and is clamped to 99, so 10 candles are exported.
            int endIdx = startIdx + count - 1;

            // 그래프를 넘어가는 오른쪽 끝을 가리키지 않도록 조정
            if (endIdx >= totalCnt)
            {
                endIdx = totalCnt - 1;
            }

            // 인덱스 0 이하로 가지 않도록 조정
            if (startIdx < 0)
            {
                startIdx = 0;
            }

            int validCount = endIdx - startIdx + 1;
            // An empty window triggers a notice here. Later failures inside ExportChartDataRange
            // return without any message.
            if (validCount <= 0)
            {
                MessageBox.Show("내보낼 캔들이 없습니다.", "알림", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            ExportChartDataRange(startIdx, validCount);
        }

        /// <summary>
        /// Uses the same window calculation as ExportChartDataVisible but shows no UI. It returns
        /// null when no stock or data is loaded, or when the window is empty.
        /// </summary>
        public string GetVisibleCandleText()
        {
            if (FullTime == null || totalCnt <= 0 || curJm == null)
            {
                return null;
            }

            int startIdx = hScrollBar1.Value;
            int count = hScrollBar1.LargeChange;
            int endIdx = startIdx + count - 1;
            if (endIdx >= totalCnt)
            {
                endIdx = totalCnt - 1;
            }
            if (startIdx < 0)
            {
                startIdx = 0;
            }
            int validCount = endIdx - startIdx + 1;
            if (validCount <= 0)
            {
                return null;
            }

            return BuildCandleText(startIdx, validCount);
        }

        /// <summary>
        /// Checks its inputs again because it is reachable from both export paths. Any range that
        /// does not lie completely inside [0, totalCnt) returns null instead of throwing.
        /// </summary>
        private string BuildCandleText(int startIdx, int count)
        {
            // 차트에 보이는 인덱스 범위에서 데이터 추출 (자동 로드 누적분 포함)
            if (FullTime == null || totalCnt <= 0 || curJm == null)
            {
                return null;
            }
            if (startIdx < 0 || count <= 0 || startIdx + count > totalCnt)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            // The output is the stock name line, then a fixed header line, then one line per
            // candle in ascending index order.
            sb.AppendLine(curJm.종목명);
            sb.AppendLine("일자 시가 고가 저가 종가 거래량 거래대금");

            int endIdx = startIdx + count;
            for (int i = startIdx; i < endIdx; i++)
            {
                // The date is written as yyyyMMdd. The number fields use "#,#", which adds
                // thousands separators and drops decimals, so 1234567 prints as 1,234,567.
                sb.Append(FullTime[i].ToString("yyyyMMdd"));
                sb.Append(" ");
                sb.Append(FullOpen[i].ToString("#,#"));
                sb.Append(" ");
                sb.Append(FullHigh[i].ToString("#,#"));
                sb.Append(" ");
                sb.Append(FullLow[i].ToString("#,#"));
                sb.Append(" ");
                sb.Append(FullClose[i].ToString("#,#"));
                sb.Append(" ");
                sb.Append(FullVol[i].ToString("#,#"));
                sb.Append(" ");
                sb.AppendLine(FullValue[i].ToString("#,#"));
            }

            return sb.ToString();
        }


        /// <summary>지정한 인덱스 구간([startIdx .. startIdx+count-1])을 .txt 파일로 저장하는 공통 helper.</summary>
        private void ExportChartDataRange(int startIdx, int count, string suffix = null)
        {
            string content = BuildCandleText(startIdx, count);
            if (content == null)
            {
                return;
            }

            // 구간의 마지막 일자를 파일명에 사용
            string dtStr = FullTime[startIdx + count - 1].ToString("yyyyMMdd");

            // 파일 다이얼로그로 경로 받기
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = string.IsNullOrEmpty(suffix)
                ? curJm.종목명 + "_" + dtStr
                : curJm.종목명 + "_" + dtStr + "_" + suffix;
            sfd.Title = "차트 데이터 파일 저장 위치 선택";
            sfd.DefaultExt = "txt";
            sfd.Filter = "텍스트 파일 (*.txt)|*.txt|모든 파일 (*.*)|*.*";
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;

            // If the user cancels the dialog, nothing is written. A write failure is reported in a
            // message box and is not rethrown.
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    File.WriteAllText(sfd.FileName, content);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("파일 저장 중 오류가 발생했습니다: " + ex.Message, "오류", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        // ───────────────────────────────────────────────────────
        // 북마크 기능 (Bookmark Group Dropdown)
        // ───────────────────────────────────────────────────────
        private void SetBookmark()
        {
        }

        /// <summary>
        /// Returns an empty list when either server list is null. The result follows the order of
        /// the children list and skips child entries whose parent ID is not found. If the same code
        /// appears twice under one group, that group is listed twice.
        /// </summary>
        private List<(int Id, string 그룹명)> GetBookmarkGroups(string _shcode)
        {
            // 서버 메모리에서 해당 종목이 포함된 북마크 그룹 목록 추출
            List<(int, string)> result = new List<(int, string)>();

            List<SBookmarkParent> parents = MySocket.ServerBookmarkParents;
            List<SBookmarkChild> children = MySocket.ServerBookmarkChildren;

            if (parents == null || children == null)
            {
                return result;
            }

            // 해당 종목이 속한 그룹 ID 목록
            List<int> pids = new List<int>();
            foreach (SBookmarkChild child in children)
            {
                if (child.shcode == _shcode)
                {
                    pids.Add(child.bookmarkPid);
                }
            }

            // 각 그룹 ID를 parent 로 역참조하여 (ID, 그룹명) 쌍 구성
            for (int i = 0; i < pids.Count; i++)
            {
                SBookmarkParent parent = parents.FirstOrDefault(p => p.ID == pids[i]);
                if (parent != null)
                {
                    result.Add((parent.ID, parent.groupName));
                }
            }

            return result;
        }

        // ───────────────────────────────────────────────────────
        // 우하단 오버레이 북마크 라벨 히트 테스트 & 삭제 메뉴
        // ───────────────────────────────────────────────────────

        /// <summary>북마크 앵커 라벨 히트테스트. 데이터 영역 좌상단에 배치하므로 Pixels=(DataRect.Left+5, DataRect.Top+5).</summary>
        private (int Id, string 그룹명)? HitTestBookmark(int x, int y)
        {
            if (_bookmarkAnnotationItems.Count == 0)
            {
                return null;
            }

            // Reads the data area from the most recent render. Before the first render the size is
            // not positive, so nothing is hit.
            PixelRect dataRect = formsPlotPrice.Plot.LastRender.DataRect;
            if (dataRect.Width <= 0 || dataRect.Height <= 0)
            {
                return null;
            }

            // AddText 호출 시 사용한 pixel 좌표와 동일하게 맞춘다.
            int labelX = (int)dataRect.Left + 5;
            int labelY = (int)dataRect.Top + 5;

            // The font and offsets must match the ones used to draw the labels, or the hit boxes
            // drift away from the text.
            using (Font font = new Font("굴림", 14f, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel))
            {
                int pad = TextRenderer.MeasureText(" ", font).Width;
                // The line height is taken from one Hangul glyph and used for every label.
                int h = TextRenderer.MeasureText("가", font).Height;
                const int vPad = 4;
                const int hPad = 2;

                int curX = labelX;
                foreach ((int Id, string 그룹명) item in _bookmarkAnnotationItems)
                {
                    int w = TextRenderer.MeasureText(item.그룹명, font).Width;

                    // Each label's box is widened by hPad on each side and by vPad above and
                    // below, which makes the labels easier to click. The first matching label
                    // wins.
                    if (x >= curX - hPad && x <= curX + w + hPad &&
                        y >= labelY - vPad && y <= labelY + h + vPad)
                    {
                        return (item.Id, item.그룹명);
                    }

                    // Labels are placed left to right, and each is followed by a gap one space
                    // wide.
                    curX += w + pad;
                }
            }

            return null;
        }

        /// <summary>북마크 라벨 클릭 시 삭제 메뉴 표시.</summary>
        private void ShowBookmarkDeleteMenu(int parentId, string groupName, Point location)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            // The menu is built again on every call. parentId is captured, but the stock code is
            // read from curJm when the item is clicked.
            menu.Items.Add("[" + groupName + "] 북마크에서 삭제", null, (s, ev) =>
            {
                if (curJm == null) return;
                GlobalCurrent.북마크삭제(parentId, curJm.종목코드);
                if (listBoxBookmark.Visible)
                {
                    listBoxBookmark.Invalidate();
                }
                // Redraws so that the deleted group's label disappears from the overlay.
                DrawChart();
            });

            // 메뉴가 닫히는 즉시 한쪽(_bookmarkMenuOpen: MouseMove 게이트)과
            // 쿨다운(_bookmarkMenuClosedTick), 그리고 이번 클릭 사이클 추적 플래그를 해제한다.
            menu.Closed += (s, ev) =>
            {
                _bookmarkMenuOpen = false;
                _bookmarkMenuEverClosed = true;
                _bookmarkMenuClosedTick = Environment.TickCount;
            };

            // Set before Show so that the MouseMove gate is already active while the menu is open.
            _bookmarkMenuOpen = true;
            menu.Show(formsPlotPrice, location);
        }

        /// <summary>
        /// Detaches handlers from static, socket and parent-form events so those sources no longer
        /// reach this control after disposal. The timer is stopped before it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClassEbest.EbestChartReceive8412 -= ClassEbest_EbestChartReceive8412;
                ClassEbest.EbestChartReceive8410 -= ClassEbest_EbestChartReceive8410;
                GlobalCurrent.CurrentJmcodeChanged -= ClassCurrent_CurrentJmcodeChanged;
                ClassEbest.EbestJisuUpdated -= OnJisuUpdated;
                ClassEbest.EbestJisuMinuteUpdated -= OnJisuMinuteReceived;
                MySocket.OnLineNotify -= OnLineNotifyReceived;
                if (fmain != null)
                {
                    fmain.thisReady -= _fmain_thisReady1;
                }
                _realChartTimer?.Stop();
                _realChartTimer?.Dispose();
                _infoOverlay?.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Runs whether or not disposing is true, so base cleanup always takes place.
            base.Dispose(disposing);
        }
    }
}
