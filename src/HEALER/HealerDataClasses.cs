/*
 * Holds the shared wire types and a byte reader for the Healer protocol. BinHelper gives static
 * fixed-offset readers over byte arrays, and the classes below are plain property bags that
 * JavaScriptSerializer maps to and from JSON. HealerClient serializes a HealerRequest as an object
 * with "cmd" and "p" keys, and it deserializes each incoming message into a HealerResponse.
 * RequestList<T> turns each item of the response data into a T by serializing it and then
 * deserializing it as T, so the property names here are the JSON keys those items bind to.
 */
using System;
using System.Collections.Generic;

namespace HEALER
{
    // ==========================================
    // 공용 유틸 — 바이너리 읽기
    // ==========================================
    public static class BinHelper
    {
        /// <summary>Little-endian 고정 길이 바이트 배열에서 null-trim 문자열 읽기</summary>
        public static string ReadFixedString(byte[] src, int offset, int byteLen)
        {
            // end stays at offset until a non-zero byte is seen, so a field whose first byte is
            // zero reads as an empty string.
            var end = offset;
            // The scan indexes src up to offset+byteLen-1, so a field running past the array end
            // throws IndexOutOfRangeException instead of being clipped.
            for (int i = offset; i < offset + byteLen; i++)
            {
                // The string stops at the first zero byte, and bytes after it are ignored: with
                // 'A','B',0,'C' and byteLen 4, end becomes offset+2 and the result is "AB".
                // Trailing spaces are kept, unlike the TrimEnd('\0',' ') used in ParseDayRecord.
                if (src[i] == 0) break;
                end = i + 1;
            }
            return System.Text.Encoding.UTF8.GetString(src, offset, end - offset);
        }

        /// <summary>
        /// BitConverter reads in the host's byte order, so these helpers decode little-endian data
        /// only on little-endian machines, and they throw if fewer than the needed bytes remain
        /// after offset.
        /// </summary>
        public static int ReadInt(byte[] src, int offset)
        {
            return BitConverter.ToInt32(src, offset);
        }

        public static long ReadLong(byte[] src, int offset)
        {
            return BitConverter.ToInt64(src, offset);
        }

        public static double ReadDouble(byte[] src, int offset)
        {
            return BitConverter.ToDouble(src, offset);
        }
    }
    // ==========================================
    // Healer 서버 프로토콜 데이터 클래스
    // ==========================================

    public class HealerRequest
    {
        public string cmd { get; set; }
        /// <summary>
        /// Starts out as an empty dictionary, so a request built without parameters still
        /// serializes "p" as {} and not null.
        /// </summary>
        public Dictionary<string, object> p { get; set; } = new Dictionary<string, object>();
    }

    public class HealerResponse
    {
        /// <summary>
        /// SendRequest treats a null or empty cmd as matching any pending command and returns it to
        /// the waiting caller.
        /// </summary>
        public string cmd { get; set; }
        public string result { get; set; }   // "OK" / "ERROR" / "NOTIFY"
        public string msg { get; set; }
        /// <summary>
        /// JavaScriptSerializer fills this with Dictionary&lt;string, object&gt; for a JSON object
        /// and ArrayList for a JSON array. Login and RequestList cast data to exactly those two
        /// types.
        /// </summary>
        public object data { get; set; }
    }

    /// <summary>북마크 부모</summary>
    public class SBookmarkParent
    {
        public int ID { get; set; }
        public int useridint { get; set; }
        public string groupName { get; set; }
        public int soonsu { get; set; }
    }

    /// <summary>북마크 자식</summary>
    public class SBookmarkChild
    {
        public int ID { get; set; }
        public int useridint { get; set; }
        public int bookmarkPid { get; set; }
        public string shcode { get; set; }
        public int soonsu { get; set; }
    }

    /// <summary>FM정보</summary>
    public class SFmInfo
    {
        public int ID { get; set; }
        /// <summary>
        /// DateTime members are filled by JavaScriptSerializer's own date handling, not by
        /// BinHelper.
        /// </summary>
        public DateTime DATE { get; set; }
        public string SHCODE { get; set; }
        public string TYPE { get; set; }
        public string BEEGO { get; set; }
    }

    /// <summary>종목 정보 (검색용)</summary>
    public class SJongmokInfo
    {
        public string sCode { get; set; }
        public string name { get; set; }
        public string market { get; set; }
    }

    /// <summary>라인정보</summary>
    public class SLineInfo
    {
        public int groupid { get; set; }
        public string shcode { get; set; }
        public int id { get; set; }
        public int value { get; set; }
        public string joogi { get; set; }
        public int linetype { get; set; }
        /// <summary>
        /// These are 64-bit values, so a server value wider than int still fits.
        /// </summary>
        public long date1 { get; set; }
        public double price1 { get; set; }
        public long date2 { get; set; }
        public double price2 { get; set; }
        public int color { get; set; }
        public int thickness { get; set; }
    }

    /// <summary>테마정보</summary>
    public class SThemaInfo
    {
        public int id { get; set; }
        public string themaName { get; set; }
    }

    /// <summary>테마별 종목정보</summary>
    public class SThemaJmInfo
    {
        public int ID { get; set; }
        public int themaid { get; set; }
        public string shcode { get; set; }
        public string rank { get; set; }
        public string memo { get; set; }
        public string jmname { get; set; }
        public string name { get; set; }
        public double rate { get; set; }
        public string rankHigh { get; set; }
    }

    /// <summary>사유보고서</summary>
    public class SReasonInfo
    {
        public string id { get; set; }
        public DateTime mydate { get; set; }
        public string shcode { get; set; }
        public double rate { get; set; }
        public string sayoo { get; set; }
    }

    /// <summary>재무정보</summary>
    public class SFinanceInfo
    {
        public string shcode { get; set; }
        public string rptType { get; set; }
        public string period { get; set; }
        public string term { get; set; }
        public bool isEst { get; set; }
        public double sales { get; set; }
        public double op { get; set; }
        public double opReported { get; set; }
        public double np { get; set; }
        public double npCtrl { get; set; }
        public double npNon { get; set; }
        public double asset { get; set; }
        public double liability { get; set; }
        public double equity { get; set; }
        public double equityCtrl { get; set; }
        public double equityNon { get; set; }
        public double capital { get; set; }
        public double debtRatio { get; set; }
        public double reserveRatio { get; set; }
        public double opMargin { get; set; }
        public double npMargin { get; set; }
        public double roa { get; set; }
        public double roe { get; set; }
        public double eps { get; set; }
        public double bps { get; set; }
        public double dps { get; set; }
        public double per { get; set; }
        public double pbr { get; set; }
        public double shares { get; set; }
        public double divYield { get; set; }
    }

    /// <summary>종목멘트</summary>
    public class SJminforInfo
    {
        public int id { get; set; }
        public string shcode { get; set; }
        public DateTime mydate { get; set; }
        public string text { get; set; }
    }

    /// <summary>종목 정보</summary>
    public class SJmInfo
    {
        public string sCode { get; set; }
        public string pCode { get; set; }
        public string name { get; set; }
        public string market { get; set; }
        /// <summary>
        /// The share counts are long so that values past int.MaxValue still deserialize.
        /// </summary>
        public long botongCnt { get; set; }
        public long usunCnt { get; set; }
        public long youtongCnt { get; set; }
        public long sangjangCnt { get; set; }
    }

    /// <summary>사유보고서 요약</summary>
    public class SReasonReportInfo
    {
        public DateTime myDate { get; set; }
        public string report { get; set; }
    }

    /// <summary>종목 메모 데이터</summary>
    public class SJmMemoPlaceholder
    {
        public string shcode { get; set; }
        public string memo { get; set; }
    }
}
