/*
 * Holds the trade settings for one JM: base position, reserved buy, take-profit and stop-loss
 * switches and thresholds. It is a plain property bag with no logic beyond its defaults, so the
 * rules that apply these values live in the code that reads them.
 */
using System;
using System.Collections.Generic;

namespace HEALER
{
    public class 매매설정
    {
        public JM jm { get; set; }

        // 기본설정
        public long 기초매수단가 { get; set; }
        public long 기초보유수량 { get; set; }

        // 매수설정
        public bool 예약매수스위치 { get; set; }
        public long 예약매수금액 { get; set; }
        public long 예약매수호가 { get; set; }
        public bool 신용매수스위치 { get; set; }

        // 익절설정
        public bool 익절스위치 { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add dates without a null check unless the list
        /// is reassigned.
        /// </summary>
        public List<DateTime> 익절_수익률이상시매일매도일자리스트 { get; set; } = new List<DateTime>();
        public bool 익절1_여부수익률이상시매일매도 { get; set; }
        public double 익절1_기준수익률 { get; set; }

        // 익절 실행 기준 (5단계 수익률)
        public double 익절실행수익률1 { get; set; } = 15;
        public double 익절실행수익률2 { get; set; } = 30;
        public double 익절실행수익률3 { get; set; } = 50;
        public double 익절실행수익률4 { get; set; } = 75;
        public double 익절실행수익률5 { get; set; } = 100;

        // 익절 실행 비율
        public double 익절실행비율1 { get; set; } = 20;
        public double 익절실행비율2 { get; set; } = 20;
        public double 익절실행비율3 { get; set; } = 20;
        public double 익절실행비율4 { get; set; } = 20;
        public double 익절실행비율5 { get; set; } = 100;

        // 익절 여부
        public bool 익절실행여부1 { get; set; }
        public bool 익절실행여부2 { get; set; }
        public bool 익절실행여부3 { get; set; }
        public bool 익절실행여부4 { get; set; }
        public bool 익절실행여부5 { get; set; }

        // 익절 완료일
        public string 익절완료일1 { get; set; }
        public string 익절완료일2 { get; set; }
        public string 익절완료일3 { get; set; }
        public string 익절완료일4 { get; set; }
        public string 익절완료일5 { get; set; }

        public bool 익절2_전고점에닿으면익절 { get; set; }
        public double 익절2_매도비율 { get; set; }

        // 손절설정
        public bool 손절스위치 { get; set; }
        public long 손절_호가 { get; set; }
        public double 손절_손실률 { get; set; }
        public double 손절_5일선하락율 { get; set; }
        public double 손절_일간하락율 { get; set; }

        /// <summary>
        /// DateTime.MinValue marks that no time is set, since any real time compares later.
        /// </summary>
        public DateTime 거부복원시각 { get; set; } = DateTime.MinValue;

        public 매매설정(JM _jm)
        {
            jm = _jm;
        }
    }
}
