/*
 * Sets the horizontal scroll range for the candle chart's visible window and redraws when the
 * window moves. InitializeControls sizes the scrollbar from totalCnt and the measured visible
 * count. It then places the window: it keeps position after appended data, jumps to a pending
 * date, or otherwise shows the newest bars, and only then wires ValueChanged and draws. A line
 * notification for the current code fetches diagonals on a worker task and redraws on the UI
 * thread. SliceViewArrays copies the visible range out of the Full* arrays into the view* arrays
 * used for drawing.
 */
using System;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using ScottPlot;
using ScottPlot.Plottables;

namespace HEALER
{
    public partial class ucChartNew : XtraUserControl
    {
        public void InitializeControls()
        {
            // Nothing can be sized until the full data arrays exist.
            if (FullTime == null) return; 

            // ★ 다른 종목 클릭 시 기존에 열려있던 호가창(lbxJm) 강제 숨김!
            if (lbxJm.Visible) lbxJm.Visible = false;

            // ★ 초기 로드에서 라벨을 그리기 전에 캐시 초기화
            _cachedLineAreaPx = -1;

            intInputCnt.Value = totalCnt; 

            // 렌더링 가능한 시스템 상의 최대 개수 연산
            int calcMax = 표시개수측정();
            _maxVisibleCount = calcMax; // 필드 캐싱
            intInputCntView.Value = calcMax; 

            // Detached so the Value assignments below do not each fire a redraw before setup is
            // finished; it is re-attached after positioning.
            hScrollBar1.ValueChanged -= hScrollBar1_ValueChanged;

            hScrollBar1.Maximum = totalCnt - 1;
            hScrollBar1.Minimum = 0;
            hScrollBar1.LargeChange = calcMax;
            hScrollBar1.SmallChange = 1;
            if (_isAppendingData)
            {
                // ★ 데이터 추가 시: 추가된 봉 수만큼 스크롤 이동 (화면 위치 유지)
                int added = totalCnt - _prevTotalCnt;
                // Example: previous scroll 100, previous total 500, new total 505 gives added 5
                // and newScroll 105. The result is clamped so the window never runs past the last
                // bar, and to 0 when fewer bars exist than fit.
                int newScroll = _prevScrollVal + added;
                if (newScroll > totalCnt - calcMax) newScroll = totalCnt - calcMax;
                if (newScroll < 0) newScroll = 0;
                hScrollBar1.Value = newScroll;
                _isAppendingData = false;
            }
            else
            {
                // Example: totalCnt 300 and calcMax 120 give first index 180, so the latest 120
                // bars show; with fewer bars than fit the value is negative and clamps to 0.
                int maxPossibleFirstIndex = totalCnt - calcMax;
                if (maxPossibleFirstIndex < 0) maxPossibleFirstIndex = 0;
                hScrollBar1.Value = maxPossibleFirstIndex;
            }

            // ★ 날짜 선택으로 진입했으면 해당 일자(일간은 그 날, 주·월간은 가장 가까운 이전 날)를
            //    오른쪽 가장자리에 맞춰 보여준다.
            if (_pendingFmDate.HasValue)
            {
                // Applied only when joogiInt is 2 and the pending code matches the loaded code;
                // the pending date is cleared either way, so it is used at most once.
                if (joogiInt == 2 && _pendingFmCode == currentJmCode && totalCnt > 0)
                {
                    int targetIdx = FindNearestDayIndex(_pendingFmDate.Value);
                    if (targetIdx >= 0)
                        hScrollBar1.Value = ComputeRightAlignedScroll(targetIdx, calcMax);
                }

                _pendingFmDate = null;
                _pendingFmCode = null;
            }

            // 이벤트 연결은 위 처리가 끝난 뒤에
            hScrollBar1.ValueChanged += hScrollBar1_ValueChanged;

            // This flag gates DrawChart in the scroll handler.
            hasFinishedInitial = true;
            hScrollBar1.Enabled = true;
            DrawChart();
        }

        private void hScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            // In jisu mode the scroll redraws the full jisu chart without checking
            // hasFinishedInitial.
            if (_jisuChartMode)
            {
                DrawJisuFullChart();
                return;
            }
            if (hasFinishedInitial)
            {
                DrawChart();
            }
        }

        private void OnLineNotifyReceived(int notiGroupid, string notiShcode)
        {
            // Calls off the UI thread are re-posted to it asynchronously.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => OnLineNotifyReceived(notiGroupid, notiShcode)));
                return;
            }

            if (currentJmCode == notiShcode)
            {
                // ★ SOCK_LTRDG para에서 진입방향을 통보하므로 행/열 정보는 룩업 폐지
                int gid = MySocket.GetUserGroupid();
                // Copied to locals so the background task works with the values captured at this
                // moment.
                string code = notiShcode;
                string joogi = joogiStr;

                // The GetLineGroupShcode result is discarded; only the GetDiagonals result is
                // kept. The continuation runs on the UI context and skips faulted tasks or a
                // disposed control.
                Task.Run(() =>
                {
                    MySocket.GetLineGroupShcode(gid, code);
                    return MySocket.GetDiagonals(gid, code, joogi);
                }).ContinueWith(t => {
                    if (!t.IsFaulted && !IsDisposed)
                    {
                        // ★ 대각선 두 번 갱신 방지 (수신된 패킷 리스트 강제 캐싱!)
                        diagonalList = t.Result;
                        DrawChart();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }



        private void SliceViewArrays(int startIndex, int duration)
        {
            // ★ 슬라이스 파라미터 캐싱 체크
            if (startIndex == _lastSliceStart && duration == _lastSliceDuration && _dataVersion == _lastSliceDataVersion)
            {
                return; // 배열 재할당 및 Array.Copy 6회 생략!
            }

            // ★ 방어 로직: 용량 초과 방지 (Runtime Panic 방지)
            if (startIndex < 0) startIndex = 0;
            if (duration <= 0) duration = 1;

            // Example with totalCnt 50: start 40 and duration 20 become duration 10; start 60
            // gives duration -10, which becomes duration 1 at start 49.
            if (startIndex + duration > totalCnt) 
            {
                duration = totalCnt - startIndex;
                if (duration <= 0) {
                    duration = 1;
                    startIndex = Math.Max(0, totalCnt - 1);
                }
            }
            if (startIndex + duration > _fullCapacity)
            {
                duration = _fullCapacity - startIndex;
                // When start is at or past _fullCapacity, nothing is copied and the cache keys
                // stay unchanged.
                if (duration <= 0) return;
            }

            viewTime = new DateTime[duration];
            viewOp   = new double[duration];
            viewHi   = new double[duration];
            viewLo   = new double[duration];
            viewCl   = new double[duration];
            viewVo   = new double[duration];

            Array.Copy(FullTime, startIndex, viewTime, 0, duration);
            Array.Copy(FullOpen, startIndex, viewOp, 0, duration);
            Array.Copy(FullHigh, startIndex, viewHi, 0, duration);
            Array.Copy(FullLow, startIndex, viewLo, 0, duration);
            Array.Copy(FullClose, startIndex, viewCl, 0, duration);
            Array.Copy(FullVol, startIndex, viewVo, 0, duration);

            // The keys store the clamped values, so a repeat call with the same out-of-range
            // arguments does not match and slices again.
            _lastSliceStart = startIndex;
            _lastSliceDuration = duration;
            _lastSliceDataVersion = _dataVersion;
        }

    }
}
