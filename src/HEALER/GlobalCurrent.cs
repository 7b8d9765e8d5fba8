/*
 * Holds the application-wide current selection state and a lock-guarded lookup table of stocks. It
 * relays selection, theme, chart-date, bookmark and extracted-chart-line changes to subscribers
 * through static events. Rows enter the lookup table through 종목넣기 and are read back by typed
 * search and primary-key lookups, all under the same private lock. The three selection methods
 * (종목선정, FM날짜선정, 테마선정) do nothing until 초기로딩완료 is set true. They check their input against jmDic
 * or a simple range before raising an event.
 */
using System;
using System.Collections.Concurrent;
using System.Data;

namespace HEALER
{
    static class GlobalCurrent
    {
        /// <summary>
        /// Captures the instance GlobalValue.jmDic refers to when this class is first initialized;
        /// 종목선정 and FM날짜선정 use it to ignore unknown codes.
        /// </summary>
        private static ConcurrentDictionary<string, JM> jmDic { get; set; } = GlobalValue.jmDic;

        public static DataTable jmTable { get; set; } = TableHelper.CreateJongmokTable();

        /// <summary>
        /// Guards every read and write of jmTable in this class, since DataTable is not safe for
        /// concurrent writes.
        /// </summary>
        private static readonly object jmTableLock = new object();


        public sealed class ChoochoolChartLine
        {
            public string 종목코드;
            public bool 사선;
            public double 저항선;
            public DateTime 날자1;
            public DateTime 날자2;
            public double 가격1;
            public double 가격2;
        }

        public static ChoochoolChartLine 추출차트라인 { get; private set; }

        public static event Action 추출차트라인변경;

        /// <summary>
        /// Replaces the line and then raises 추출차트라인변경 with no arguments, so handlers read the new
        /// value from 추출차트라인; the event fires even when the same line or null is passed.
        /// </summary>
        public static void 추출차트라인설정(ChoochoolChartLine line)
        {
            추출차트라인 = line;
            추출차트라인변경?.Invoke();
        }





        public delegate void MyDel_CurrentChanged(JM _jm);
        public static event MyDel_CurrentChanged CurrentJmcodeChanged;

        public delegate void MyDel_ThemaChanged(int _themaid);
        public static event MyDel_ThemaChanged CurrentThemaIdChanged;

        public delegate void MyDel_FmDateSelected(string _shcode, DateTime _date);
        public static event MyDel_FmDateSelected FmDateSelected;

        /// <summary>
        /// 종목이 추가될때
        /// </summary>
        public static void 종목넣기(string _code, string _name, string _gb, double _stanPrice, double _maxPrice, double _minPrice)
        {
            // 검색 테이블에 추가
            // 자동검색시에 검색된 종목들은 여기에 계속 추가된다. 따라서 용량 문제가 발생할 수 있는데 매우 적은 케이스이므로 일단 그냥 진행한다.
            lock (jmTableLock)
            {
                var r = jmTable.NewRow();
                r["code"] = _code;
                r["name"] = _name;
                r["gb"] = _gb;
                r["stanPrice"] = _stanPrice;
                r["maxPrice"] = _maxPrice;
                r["minPrice"] = _minPrice;
                // code is the table's primary key, so adding a code already present makes Rows.Add
                // throw a ConstraintException, which this method does not catch.
                jmTable.Rows.Add(r);
            }
        }

        /// <summary>
        /// Starts as "000000", so the first accepted selection of any other code raises
        /// CurrentJmcodeChanged.
        /// </summary>
        public static string 현재종목코드 { get; set; } = "000000";
        public static bool 초기로딩완료 { get; set; } = false;

        /// <summary>
        /// 종목이 선정될 때
        /// </summary>
        public static void 종목선정(string _shcode)
        {
            if (초기로딩완료 == false)
                return;

            if (jmDic.TryGetValue(_shcode, out JM jm) == true)
            {
                // Reselecting the current code raises nothing: selecting A, then A, then B raises
                // the event twice.
                if (현재종목코드 != _shcode)
                {
                    현재종목코드 = _shcode;
                    CurrentJmcodeChanged?.Invoke(jm);
                }
            }
        }

        /// <summary>
        /// 차트돌리다의 날짜가 선택될 때
        /// </summary>
        public static void FM날짜선정(string _shcode, DateTime _date)
        {
            if (초기로딩완료 == false)
                return;

            if (string.IsNullOrEmpty(_shcode))
                return;

            if (jmDic.ContainsKey(_shcode))
            {
                // Unlike 종목선정 there is no duplicate check, so the same code and date raise
                // FmDateSelected every time.
                FmDateSelected?.Invoke(_shcode, _date);
            }
        }

        /// <summary>
        /// -1 marks no theme; 테마선정 rejects negative ids, so once a theme is chosen this stays
        /// non-negative.
        /// </summary>
        public static int 현재테마id { get; set; } = -1;
        public static void 테마선정(int _themaid)
        {
            if (초기로딩완료 == false)
                return;

            if (_themaid < 0)
                return;

            if (현재테마id != _themaid)
            {
                현재테마id = _themaid;
                CurrentThemaIdChanged?.Invoke(_themaid);
            }
        }


        /// <summary>
        /// 종목 타이핑 검색.
        /// </summary>
        public static DataRow[] 종목타이핑검색(string _str)
        {
            if (string.IsNullOrEmpty(_str))
                return new DataRow[] { };

            // Doubles single quotes for the filter's string literal and wraps [, * and % in
            // brackets so LIKE matches them literally, e.g. a%b becomes a[%]b; the [ replacement
            // runs first so the brackets added for * and % are not escaped again.
            string str = _str.Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
            try
            {
                lock (jmTableLock)
                {
                    // Matches the typed text anywhere inside either the code or the name.
                    return jmTable.Select(string.Format("code LIKE '%{0}%' or name LIKE '%{0}%'", str));
                }
            }
            catch
            {
                // Any failure while evaluating the filter yields an empty array rather than an
                // exception.
                return new DataRow[] { };
            }
        }

        /// <summary>
        /// 종목 코드로 검색해서 피,닥을 구분한다.
        /// </summary>
        public static string 구분찾기(string _jmCode)
        {
            lock (jmTableLock)
            {
                // Rows.Find looks up by the primary key code; an unknown code falls through to the
                // empty-string result.
                var dr = jmTable.Rows.Find(_jmCode);
                if (dr != null)
                {
                    return dr["gb"].ToString();
                }
            }
            return string.Empty;
        }

        public static string[] 종목정보찾기(string _jmCode)
        {
            lock (jmTableLock)
            {
                var dr = jmTable.Rows.Find(_jmCode);
                if (dr != null)
                {
                    // Maps gb "1" to 피 and any other value to 닥; null is returned below when the
                    // code is absent.
                    return new[] { dr["code"].ToString(), dr["name"].ToString(), dr["gb"].ToString() == "1" ? "피" : "닥" };
                }
            }
            return null;
        }

        public delegate void EventHandlerBookmark(int bookmarkGroupid, string shcode, string shname);
        public static event EventHandlerBookmark eventBookmark;

        public delegate void EventHandlerBookmarkRemove(int bookmarkGroupid, string shcode);
        public static event EventHandlerBookmarkRemove eventBookmarkRemove;

        public static void 북마크추가(int bookmarkGroupid, string shcode, string shname)
        {
            // Group ids below zero and empty codes or names are dropped without raising the event.
            if (bookmarkGroupid > -1 && !string.IsNullOrEmpty(shcode) && !string.IsNullOrEmpty(shname))
            {
                eventBookmark?.Invoke(bookmarkGroupid, shcode, shname);
            }
        }

        public static void 북마크삭제(int bookmarkGroupid, string shcode)
        {
            if (bookmarkGroupid > -1 && !string.IsNullOrEmpty(shcode))
            {
                eventBookmarkRemove?.Invoke(bookmarkGroupid, shcode);
            }
        }
    }
}
