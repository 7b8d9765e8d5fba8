/*
 * Keeps the state of the logged-in account: the cash balance, the 운용자금 operating funds and their
 * ceiling, plus fixed-size arrays of pending orders (NONE) and holdings (HAVE) shown in the grid.
 * Each array is compact: slots 0..Cnt-1 are filled, and removal moves the last entry into the
 * hole. Every mutator checks the account number against 현재계좌번호 and does nothing (or returns null)
 * on a mismatch. Reads and writes of the money fields, arrays and counts go through the ObjBoyoo
 * lock, because order and balance events arrive on other threads.
 */
using System;
using System.Collections.Generic;


namespace HEALER
{
    public static class Boyoo
    {
        // 현재로그인할 계좌번호
        public static string 현재계좌번호 { get; set; }
        public static string 현재계좌비밀번호 { get; set; }
        // 직전 계좌
        public static string 마지막계좌번호 { get; set; }
        public static string 마지막계좌비밀번호 { get; set; }
        // ★ 스레드 안전: OCX 체결/잔고 이벤트 스레드와 동시 쓰기 → 락 경유
        static long _cash;
        static long _운용자금;
        /// <summary>
        /// Holds the last value assigned through the 운용자금 setter and is the upper bound that 운용자금원복
        /// clamps to.
        /// </summary>
        static long _운용자금설정치;
        public static long Cash { get { lock (ObjBoyoo) return _cash; } set { lock (ObjBoyoo) _cash = value; } }
        public static long 운용자금
        {
            get { lock (ObjBoyoo) return _운용자금; }
            // Assigning resets both the balance and the ceiling; setting 1,000,000 makes both
            // 1,000,000 even if some was already deducted.
            set { lock (ObjBoyoo) { _운용자금 = value; _운용자금설정치 = value; } }
        }

        public static List<string> 계좌리스트 { get; set; } = new List<string>();

        /// <summary>
        /// Fixed capacity of 150 holdings; when it is full, 보유생성 and 보유생성신용 log and skip
        /// registration but still update the HAVE values.
        /// </summary>
        public static HAVE[] ArrayHave { get; set; } = new HAVE[150];
        /// <summary>
        /// Fixed capacity of 400 pending orders; beyond that, 미체결생성 returns a new NONE without
        /// storing it, so 미체결찾기 cannot find it later.
        /// </summary>
        public static NONE[] ArrayNone { get; set; } = new NONE[400];
        static readonly object ObjBoyoo = new object();
        public static int CntHave { get; set; } = 0;
        public static int CntNone { get; set; } = 0;

        // 현금 조정 : 1은 추가 , 0은 설정 , -1은 차감
        public static long SetCash(Int32 _isUpDwnFix, long _value)
        {
            // Mode 1 adds, mode 0 overwrites and mode -1 subtracts, clamped. Each returns the
            // amount applied; any other mode changes nothing and returns 0.
            lock (ObjBoyoo)
            {
                // Add mode does not clamp, so a negative value lowers the balance and can push it
                // below zero.
                if (_isUpDwnFix == 1) { _cash += _value; return _value; }
                if (_isUpDwnFix == 0) { _cash = _value; return _value; }
                if (_isUpDwnFix == -1)
                {
                    // Subtraction never takes more than the balance: with _cash 500 and a request
                    // of 800, use is 500, _cash becomes 0 and 500 is returned for the trade to
                    // use.
                    long use = (_value > _cash) ? _cash : _value;
                    if (use < 0) use = 0;
                    _cash -= use;  // 실행된 다음 빼기하기
                    return use;    // 매매에서 사용하는 값으로 리턴하기
                }
                return 0;
            }
        }

        // 매수 운용자금 원자적 차감 — 검사→차감 사이 타스레드 선점 방지.
        // 실제 차감액 리턴(실패 시 원복에 사용)
        public static long 운용자금차감(long _금액)
        {
            // Clamps to what is left. With 300,000 available and a request of 500,000, the balance
            // drops to 0 and 300,000 is returned; that returned amount is what a caller should
            // pass to 운용자금원복 on failure.
            lock (ObjBoyoo)
            {
                long use = (_금액 > _운용자금) ? _운용자금 : _금액;
                if (use < 0) use = 0;
                _운용자금 -= use;
                return use;
            }
        }

        // 운용자금 원복(설정치 상한 클램프)
        public static void 운용자금원복(long _금액)
        {
            lock (ObjBoyoo)
            {
                _운용자금 += _금액;
                // Restoring cannot exceed the last set value: with a ceiling of 1,000,000, a
                // balance of 900,000 and 200,000 restored, the result is 1,000,000.
                if (_운용자금 > _운용자금설정치) _운용자금 = _운용자금설정치;
            }
        }

        /// <summary>
        /// Upserts by 주문번호. An existing entry is updated in place, otherwise a new one is appended.
        /// </summary>
        public static NONE 미체결생성(string _accNo, JM _jm, string _주문번호, string _원주문번호, MDMSGB _매도수구분, long _주문수량, long _체결수량, long _미체결수량, long _주문가격, string _호가유형코드, 거래소 _거래소구분)
        {
            NONE 결과 = null;
            if (_accNo == 현재계좌번호)
            {
                lock (ObjBoyoo)
                {
                    for (int i = 0; i < CntNone; i++)
                    {
                        if (ArrayNone[i].주문번호 == _주문번호) { 결과 = ArrayNone[i]; break; }
                    }
                    if (결과 != null)
                    {
                        // 체결로 미체결이 줄 때 수정가능수량도 함께 줄임(정정/취소 진행분 제외)
                        long 진행분 = 결과.미체결수량 - 결과.수정가능수량; if (진행분 < 0) 진행분 = 0;
                        // 진행분 is the part already claimed by pending modify/cancel requests (old
                        // 미체결 minus 수정가능). It must be computed before 미체결수량 is overwritten.
                        // Example: old 미체결 100 and 수정가능 70 give 진행분 30; a new 미체결 of 80 gives
                        // newMi 50.
                        long newMi = _미체결수량 - 진행분; if (newMi < 0) newMi = 0;
                        결과.원주문번호 = _원주문번호; 결과.매도수구분 = _매도수구분; 결과.주문가격 = _주문가격; 결과.주문수량 = _주문수량;
                        결과.체결수량 = _체결수량; 결과.미체결수량 = _미체결수량;
                        결과.수정가능수량조정(0, newMi);
                        결과.호가유형코드 = _호가유형코드; 결과.거래소구분 = _거래소구분;
                    }
                    else
                    {
                        결과 = new NONE(_jm, _주문번호, _원주문번호, _매도수구분, _호가유형코드, _주문가격, _주문수량, _체결수량, _미체결수량, _거래소구분);
                        if (CntNone < ArrayNone.Length)
                        {
                            ArrayNone[CntNone] = 결과;
                            CntNone++;
                        }
                    }
                }
            }
            return 결과;
        }

        public static void 미체결제거(string _accNo, string _주문번호)
        {
            if (_accNo == 현재계좌번호)
            {
                lock (ObjBoyoo)
                {
                    for (int i = 0; i < CntNone; i++)
                    {
                        if (ArrayNone[i].주문번호 == _주문번호)
                        {
                            // Swap-remove: the last entry fills slot i, so array order is not
                            // preserved, and the old last slot is nulled.
                            if (i != (CntNone - 1) && CntNone > 1)
                                ArrayNone[i] = ArrayNone[CntNone - 1];
                            CntNone--;
                            ArrayNone[CntNone] = null;
                            break;
                        }
                    }
                }
            }
        }

        public static NONE 미체결찾기(string _accNo, string _주문번호)
        {
            if (_accNo == 현재계좌번호)
            {
                lock (ObjBoyoo)
                {
                    for (int i = 0; i < CntNone; i++)
                    {
                        if (ArrayNone[i].주문번호 == _주문번호)
                            return ArrayNone[i];
                    }
                }
            }
            return null;
        }

        // 특정 종목의 전체 미체결을 취소 주문합니다.  호가취소
        public static void 특정종목전체취소주문하기(JM _jm)
        {
            // Cancels only the modifiable remainder. It lowers 수정가능수량 by that amount before
            // queueing, so an order with nothing modifiable left sends no cancel.
            Action<NONE> 취소주문 = delegate (NONE _none)
            {
                if (_none.수정가능수량 > 0)
                {
                    long 취소수량 = _none.수정가능수량;
                    _none.수정가능수량조정(-1, 취소수량);
                    MaemaeTime.주문전송해야함("", _none.거래소구분.ToString(), _jm, 신정취.취소주문, 취소수량, _none.주문가격, _none.매도수구분 == MDMSGB.매도 ? "1" : "2", _none.호가유형코드, _none.주문번호, "000", "");
                }
            };

            // The whole scan, including each cancel send, runs while ObjBoyoo is held.
            lock (ObjBoyoo)
            {
                for (int i = 0; i < CntNone; i++)
                {
                    if (ArrayNone[i].종목코드 == _jm.종목코드)
                    {
                        취소주문(ArrayNone[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the symbol's cash HAVE (_jm.have) and registers it in ArrayHave at most once,
        /// matched by reference. If _jm.have is null, nothing is recorded. The values are written
        /// before the lock is taken.
        /// </summary>
        public static void 보유생성(string _accNo, JM _jm, long _보유수량, long _매도가능수량, long _평균매수단가, long _매입금액, long _평가금액, long _평가손익, double _수익률)
        {
            if (_accNo != 현재계좌번호 || _jm == null) return;
            HAVE have = _jm.have;
            if (have != null)
            {
                have.SetValue(_보유수량, _매도가능수량, _평균매수단가, _매입금액, _평가금액, _평가손익, _수익률);
                lock (ObjBoyoo)
                {
                    bool 등록됨 = false;
                    for (int i = 0; i < CntHave; i++)
                    {
                        if (object.ReferenceEquals(ArrayHave[i], have)) { 등록됨 = true; break; }
                    }
                    if (!등록됨)
                    {
                        if (CntHave < ArrayHave.Length) { ArrayHave[CntHave] = have; CntHave++; }
                        else MyLog.AddLogMM($"[보유] ★ArrayHave 용량({ArrayHave.Length}) 초과 — {_jm.종목코드} 그리드 미표시(haveDic 정산은 정상, 6차 P3-15)");
                    }
                }
            }
        }

        // 신용 슬라이스 그리드 등록(iSubtype/LoanDt 키잉). 만기일자=yyyyMMdd, 신용금액=조회값.
        public static void 보유생성신용(string _accNo, JM _jm, long _보유수량, long _매도가능수량, long _평균매수단가, long _매입금액, long _평가금액, long _평가손익, double _수익률, string _신용구분코드, string _대출일자, string _만기일자, long _신용금액)
        {
            if (_accNo != 현재계좌번호 || _jm == null) return;
            // Each credit slice is keyed by 신용구분코드 and 대출일자, with nulls treated as "". The same
            // key reuses the same HAVE, so the reference check below prevents duplicate grid rows.
            HAVE have = _jm.GetOrCreateHave(true, _신용구분코드 ?? "", _대출일자 ?? "");
            have.SetValue(_보유수량, _매도가능수량, _평균매수단가, _매입금액, _평가금액, _평가손익, _수익률);
            have.만기일자 = _만기일자 ?? "";
            have.신용금액 = _신용금액;
            lock (ObjBoyoo)
            {
                bool 등록됨 = false;
                for (int i = 0; i < CntHave; i++)
                {
                    if (object.ReferenceEquals(ArrayHave[i], have)) { 등록됨 = true; break; }
                }
                if (!등록됨)
                {
                    if (CntHave < ArrayHave.Length) { ArrayHave[CntHave] = have; CntHave++; }
                    else MyLog.AddLogMM($"[보유] ★ArrayHave 용량({ArrayHave.Length}) 초과 — {_jm.종목코드} 신용 슬라이스 [{_신용구분코드}_{_대출일자}] 그리드 미표시(haveDic 정산은 정상, 6차 P3-15)");
                }
            }
        }

        /// <summary>
        /// Removes only the first non-credit entry for the code; credit slices of the same symbol
        /// stay and are removed through 보유제거슬라이스.
        /// </summary>
        public static void 보유제거(string ccNo, string _종목코드)
        {
            if (ccNo == 현재계좌번호)
            {
                lock (ObjBoyoo)
                {
                    for (int i = 0; i < CntHave; i++)
                    {
                        if (ArrayHave[i].jm.종목코드 == _종목코드 && !ArrayHave[i].is신용)
                        {
                            if (i != (CntHave - 1) && CntHave > 1)
                                ArrayHave[i] = ArrayHave[CntHave - 1];
                            CntHave--;
                            break;
                        }
                    }
                }
            }
        }

        // 특정 슬라이스(신용 포함) 그리드 제거
        public static void 보유제거슬라이스(string _accNo, HAVE _have)
        {
            if (_accNo != 현재계좌번호 || _have == null) return;
            // Removes the given slice from the grid if present. The symbol's own slice list is
            // then cleaned as well, even when the slice was not in ArrayHave.
            lock (ObjBoyoo)
            {
                for (int i = 0; i < CntHave; i++)
                {
                    if (ArrayHave[i] == _have)
                    {
                        if (i != (CntHave - 1) && CntHave > 1)
                            ArrayHave[i] = ArrayHave[CntHave - 1];
                        CntHave--;
                        break;
                    }
                }
            }
            // 종목의 슬라이스 목록(haveDic)에서도 정리
            _have.jm?.RemoveHaveSlice(_have.SliceKey);
        }

        /// <summary>
        /// Finds only the cash (non-credit) holding for a code; credit slices are never returned
        /// here.
        /// </summary>
        public static HAVE 보유찾기(string ccNo, string _종목코드)
        {
            if (ccNo == 현재계좌번호)
            {
                lock (ObjBoyoo)
                {
                    for (int i = 0; i < CntHave; i++)
                    {
                        if (ArrayHave[i].jm.종목코드 == _종목코드 && !ArrayHave[i].is신용)
                            return ArrayHave[i];
                    }
                }
            }
            return null;
        }
    }
}
