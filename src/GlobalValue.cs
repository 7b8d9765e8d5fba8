/*
 * Holds process-wide static session settings and a shared, thread-safe map of JM objects keyed by
 * code.
 */
using System.Collections.Concurrent;

namespace HEALER
{
    public static class GlobalValue
    {
        public static bool 실서버여부 { get; set; } // 모의투자 하려면 false

        public static int 증권사번호 { get; set; }
        public static string 공인인증계좌번호 { get; set; }

        public static string LoginId { get; set; } = "";
        public static string LoginPw { get; set; } = "";
        public static string CertPw { get; set; } = "";
        public static bool IsSaveLogin { get; set; } = true;

        // 유저아이디 int
        public static int UserIdInt { get; set; }

        /// <summary>
        /// This is a public field, so other code can read or change it directly, not only through
        /// AddJm.
        /// </summary>
        public static ConcurrentDictionary<string, JM> jmDic = new ConcurrentDictionary<string, JM>();
        public static JM AddJm(string _종목코드, string _종목명, string _시장구분, string _etf구분, double _기준가, double _상한가, double _하한가)
        {
            JM jm = new JM(_종목코드, _종목명, _시장구분, _etf구분, _기준가, _상한가, _하한가);
            // TryAdd is atomic: when two callers add the same code, exactly one gets the new JM
            // and the other gets null, and an existing entry is never replaced.
            if (jmDic.TryAdd(_종목코드, jm))
            {
                return jm;
            }
            else
            {
                return null;
            }
        }
    }
}
