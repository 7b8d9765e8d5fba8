using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace HEALER
{
    public sealed class AlarmHit
    {
        public double 가격;  // 트리거 가격 (이 선을 건넌 값)
        public bool 이상;    // true = 상방 돌파("↑"), false = 하방 돌파("↓")
    }

    /// <summary>
    /// 종목별 알람 슬롯 (최대 4개) — UI 행 단위.
    ///
    /// 발동 규칙은 단 하나 "가격 선을 한 번 건널 때" 뿐. 건너면 방향(이상 변수)에 따라 알림:
    ///   이상=true  ("↑"): 직전 틱 &lt; 가격 AND 현재 ≥ 가격 → 상방 돌파
    ///   이상=false ("↓"): 직전 틱 &gt; 가격 AND 현재 ≤ 가격 → 하방 돌파
    /// 슬롯당 1회 — ARM(발동==0)일 때만 비교/발동, 발동 시 DISARM(1). 슬롯별 최초 1틱은
    /// 기준만 기록(발동 없음). 재무장 시 전 슬롯 ARM.
    /// </summary>
    public class AlarmSetting
    {
        public const int MAX = 4;

        public string 종목코드 { get; set; }
        public string 종목명 { get; set; }
        public bool 사용 { get; set; } = true;

        // 슬롯 배열 (MAX=4). 0 = 빈 슬롯. index = UI 행 번호.
        public double[] 가격 = new double[MAX];
        public bool[]   이상 = new bool[MAX];   // true = 기준가 이상 (UI "↑" 선)

        // 틱 경로 (타이머 스레드) 전용 런타임 상태 — 직렬화 없음, 종목별/슬롯별 독립
        private readonly double[] 직전가 = new double[MAX];
        private readonly int[]    발동   = new int[MAX];   // slot-safe 원자 ARM/DISARM

        public AlarmSetting(string code, string name)
        {
            종목코드 = code;
            종목명 = name;
            // NaN marks a slot that has no previous tick yet.
            for (int i = 0; i < MAX; i++) 직전가[i] = double.NaN;
        }

        /// <summary>가격 &gt; 0 슬롯이 하나라도 있으면 true (저장 대상 판단)</summary>
        public bool 활성슬롯있음()
        {
            for (int i = 0; i < MAX; i++) if (가격[i] > 0) return true;
            return false;
        }

        /// <summary>재등록/저장 시: 모든 슬롯 발동 상태와 직전가 초기화 (ARM 리셋)</summary>
        public void 재무장()
        {
            for (int i = 0; i < MAX; i++)
            {
                직전가[i] = double.NaN;
                Volatile.Write(ref 발동[i], 0);
            }
        }

        /// <summary>
        /// 설정 저장 시 기존 런타임 상태 이어받기. 슬롯별로 가격·방향이 같으면 DISARM/직전가 유지,
        /// 바뀐 슬롯만 ARM.
        /// </summary>
        public void 런타임상태이어받기(AlarmSetting old)
        {
            for (int i = 0; i < MAX; i++)
            {
                // Prices are compared with exact double equality. Empty slots are always reset.
                if (old != null && 가격[i] > 0 && 가격[i] == old.가격[i] && 이상[i] == old.이상[i])
                {
                    직전가[i] = old.직전가[i];
                    Volatile.Write(ref 발동[i], Volatile.Read(ref old.발동[i]));
                }
                else
                {
                    직전가[i] = double.NaN;
                    Volatile.Write(ref 발동[i], 0);
                }
            }
        }

        /// <summary>
        /// 틱 평가 — 타이머 스레드 전제. ARM된 슬롯만 평가 (슬롯당 1회).
        /// 반환: 이번 틱에 발동한 슬롯들의 트리거 목록 (없으면 null)
        /// </summary>
        public List<AlarmHit> Evaluate(double price)
        {
            if (!사용) return null;
            // NaN or non-positive prices are ignored without touching 직전가.
            if (double.IsNaN(price) || price <= 0) return null;

            List<AlarmHit> hits = null;
            for (int i = 0; i < MAX; i++)
            {
                double 기준 = 가격[i];
                if (기준 <= 0) continue;
                if (Volatile.Read(ref 발동[i]) != 0) continue;   // DISARM — 슬롯 자신만 차단

                double 직전 = 직전가[i];
                // The previous price is updated before the crossing test, and only while the slot
                // is armed. A disarmed slot keeps the price of the tick it fired on.
                직전가[i] = price;                              // ARM 상태에서만 추적 (이 슬롯)
                // The first tick after construction or re-arm only records a baseline. A price
                // already beyond the line when the alarm is set never fires.
                if (double.IsNaN(직전)) continue;               // 슬롯 첫 틱 = 기준만 기록

                bool 하향 = !이상[i];                           // UI↓(false) → 하방 돌파, UI↑(true) → 상방
                // Touching the line counts. On a 50,000 ↑ line, 49,900 then 50,000 fires. 50,000
                // then 50,100 does not, because the previous price is not strictly below.
                bool 건넘 = 하향 ? (직전 > 기준 && price <= 기준)
                                 : (직전 < 기준 && price >= 기준);
                if (!건넘) continue;                            // 미도달/복귀 이탈 — 차단 아님, 직전가만 앞으로
                // Only one caller can move the slot from 0 to 1. If the slot was disarmed in
                // between, this tick reports nothing. Example: for a 50,000 ↑ line with a previous
                // price of 49,900, a tick at 50,000 hits once and disarms the slot.
                if (Interlocked.CompareExchange(ref 발동[i], 1, 0) != 0) continue;
                (hits ?? (hits = new List<AlarmHit>())).Add(new AlarmHit { 가격 = 기준, 이상 = 이상[i] });
            }
            return hits;
        }

        /// <summary>종목행 트레일에 표시: 설정된 슬롯을 슬롯 순서대로 "50,000↑, 55,000↓"</summary>
        public string 요약()
        {
            var parts = new List<string>();
            for (int i = 0; i < MAX; i++)
                if (가격[i] > 0)
                    parts.Add(가격[i].ToString("N0") + (이상[i] ? "↑" : "↓"));
            return string.Join(", ", parts);
        }
    }
}
