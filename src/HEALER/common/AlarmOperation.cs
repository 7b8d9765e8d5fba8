using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace HEALER
{
    /// <summary>
    /// 알람 도메인 운영 — 가격 알람 설정을 AlarmOperation 의 사전에 보관
    /// (설정창은 GlobalSetting.SaveAlarmSetting 로 파일 저장).
    /// </summary>
    public static class AlarmOperation
    {
        /// <summary>키: 종목코드</summary>
        private static readonly ConcurrentDictionary<string, AlarmSetting> _dic
            = new ConcurrentDictionary<string, AlarmSetting>();

        /// <summary>종목 알람 설정이 추가/변경됨 → 표시 갱신</summary>
        public static event Action<string> 알람변경됨;
        /// <summary>종목 알람 설정이 삭제됨 → 표시 갱신</summary>
        public static event Action<string> 알람삭제됨;

        /// <summary>종목코드로 알람 설정 조회</summary>
        public static AlarmSetting 알람찾기(string code)
        {
            if (string.IsNullOrEmpty(code)) return null;
            AlarmSetting a;
            return _dic.TryGetValue(code, out a) ? a : null;
        }

        /// <summary>직렬화용 스냅샷 (종목코드 오름차순 — 결정적 파일)</summary>
        public static AlarmSetting[] Snapshot()
        {
            var l = new List<AlarmSetting>(_dic.Values);
            // An ordinal sort by code keeps the file order independent of the dictionary's
            // enumeration order.
            l.Sort((a, b) => string.CompareOrdinal(a.종목코드, b.종목코드));
            return l.ToArray();
        }

        /// <summary>종목코드 등록 (이미 있으면 교체, 항상 재무장)</summary>
        public static void 알람등록(AlarmSetting a)
        {
            if (a == null || string.IsNullOrEmpty(a.종목코드)) return;
            // Unlike 알람저장, this always re-arms, so every fired slot can fire again.
            a.재무장();
            _dic[a.종목코드] = a;
            알람변경됨?.Invoke(a.종목코드);
        }

        /// <summary>
        /// 설정창 "설정 반영" 경로.
        /// 기존 설정이 있으면 가격·방향이 같을 때만 런타임 상태(DISARM/직전가) 유지,
        /// 바뀌면 재무장. 활성 슬롯이 하나도 없으면 삭제 처리.
        /// </summary>
        public static void 알람저장(AlarmSetting a)
        {
            if (a == null || string.IsNullOrEmpty(a.종목코드)) return;
            // If no slot is above zero, the setting is removed instead of stored. Clearing every
            // price and saving therefore deletes the alarm and raises 알람삭제됨.
            if (!a.활성슬롯있음())
            {
                알람제거(a.종목코드);
                return;
            }
            AlarmSetting old;
            // A different stored instance keeps runtime state for each slot whose price and
            // direction are unchanged, so saving from the edit card does not re-fire a line that
            // already fired. If nothing is stored, or the stored object is this same instance,
            // every slot is re-armed.
            if (_dic.TryGetValue(a.종목코드, out old) && !ReferenceEquals(old, a))
                a.런타임상태이어받기(old);
            else
                a.재무장();
            _dic[a.종목코드] = a;
            알람변경됨?.Invoke(a.종목코드);
        }

        /// <summary>명시적 삭제</summary>
        public static void 알람제거(string code)
        {
            if (string.IsNullOrEmpty(code)) return;
            AlarmSetting dummy;
            // 알람삭제됨 is raised only when the code was present. Removing an unknown code is silent.
            if (_dic.TryRemove(code, out dummy))
            {
                알람삭제됨?.Invoke(code);
            }
        }

        /// <summary>표시(요약) 갱신 통지</summary>
        public static void 표시갱신통지(string code)
        {
            // Copying the handler to a local first means an unsubscribe between the check and the
            // call cannot leave a null to invoke.
            var h = 알람변경됨;
            if (h != null) h(code);
        }

        /// <summary>
        /// 체결(틱) 평가 — 알람 있는 종목만 평가.
        /// 발동 처리는 메시지 전송 큐에 넣기만 한다(SendMessageFireAndForget).
        /// 텔레그램 설정 미완료면 평가·발동·disarm 전부 건너뜀 (HasConfig false)
        /// </summary>
        public static void OnChegyul(RealChegyul c)
        {
            if (!GlobalSetting.AlarmEnabled) return;   // 전역 토글 OFF 즉시 탈출
            if (c == null || string.IsNullOrEmpty(c.종목코드)) return;
            AlarmSetting a;
            if (!_dic.TryGetValue(c.종목코드, out a)) return;
            // This runs after the lookup and before Evaluate. Without config, previous prices are
            // not tracked and no slot is disarmed, so the slots stay armed.
            if (!TelegramClient.HasConfig) return;
            var hits = a.Evaluate(c.현재가);
            if (hits == null || hits.Count == 0) return;

            // ─── 돌파 알림에 해당 종목 시나리오를 같이 실어 발송.
            //     시나리오 원본은 GlobalValue.jmDic 의 종목 scenario.
            //     시나리오가 비어 있으면 돌파 알림만 발송.
            string scn;
            {
                JM jm;
                scn = GlobalValue.jmDic.TryGetValue(c.종목코드, out jm) ? jm.scenario : "";
            }
            // A null scenario becomes empty. A whitespace-only scenario counts as empty, so only
            // the breakout text is sent.
            scn = (scn ?? "").Trim();

            foreach (var hit in hits)
            {
                string dir = hit.이상 ? "상방돌파" : "하방돌파";
                // 형식 고정: "🔔 종목명 기준가 방향\n현재가 xxx" — 현재가는 틱 현재가
                string text = "🔔 " + (a.종목명 ?? a.종목코드)
                            + " " + hit.가격.ToString("N0") + " " + dir
                            + "\n현재가 " + c.현재가.ToString("N0");
                // 시나리오가 있으면 맨 마지막에 덧붙임
                if (scn.Length > 0) text += "\n\n[시나리오]\n" + scn;
                TelegramClient.SendMessageFireAndForget(text);  // enqueue만
            }
        }

    }
}
