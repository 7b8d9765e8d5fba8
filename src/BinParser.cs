/*
 * Converts flat binary buffers of fixed-width records into typed lists, with one parser per record
 * kind. Each parser follows the same path: it pre-sizes a list from RecordCount and returns it
 * empty when the result or its Body is null. It then walks record i at byte offset i times the
 * record size and reads each field at a fixed offset inside it through BinHelper. Every record
 * size equals the sum of its field widths with no padding between fields, so an offset and its
 * size must change together. The methods share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;

namespace HEALER
{
    public static class BinParser
    {
        /// <summary>
        /// Each 52-byte record holds two ints, a 40-byte group name and soonsu.
        /// </summary>
        public static List<SBookmarkParent> ParseBookmarkParent(BinaryResult br)
        {
            // A null result gives capacity 0, and a result with a null Body still returns an empty
            // list sized to RecordCount, so callers never receive null.
            var list = new List<SBookmarkParent>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // Example: record 2 starts at 104, with ID at 104–107, useridint at 108–111,
                // groupName at 112–151 and soonsu at 152–155, and record 3 begins at 156. The loop
                // reads RecordCount times 52 bytes, so Body is expected to be at least that long.
                int o = i * 52; // BOOKMARK_P_SIZE
                list.Add(new SBookmarkParent
                {
                    ID = BinHelper.ReadInt(br.Body, o),
                    useridint = BinHelper.ReadInt(br.Body, o + 4),
                    groupName = BinHelper.ReadFixedString(br.Body, o + 8, 40),
                    soonsu = BinHelper.ReadInt(br.Body, o + 48),
                });
            }
            return list;
        }

        public static List<SBookmarkChild> ParseBookmarkChild(BinaryResult br)
        {
            var list = new List<SBookmarkChild>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // The 22 bytes are three 4-byte ints, a 6-byte shcode at 12 and soonsu at 18; for
                // example, record 1 spans bytes 22–43.
                int o = i * 22; // BOOKMARK_C_SIZE
                list.Add(new SBookmarkChild
                {
                    ID = BinHelper.ReadInt(br.Body, o),
                    useridint = BinHelper.ReadInt(br.Body, o + 4),
                    bookmarkPid = BinHelper.ReadInt(br.Body, o + 8),
                    shcode = BinHelper.ReadFixedString(br.Body, o + 12, 6),
                    soonsu = BinHelper.ReadInt(br.Body, o + 18),
                });
            }
            return list;
        }

        public static List<SFmInfo> ParseFm(BinaryResult br)
        {
            var list = new List<SFmInfo>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // The 130 bytes are 4+8+6+12+100, and DATE comes from an 8-byte long passed to the
                // DateTime(long) constructor, which treats it as ticks.
                int o = i * 130; // FM_SIZE
                list.Add(new SFmInfo
                {
                    ID = BinHelper.ReadInt(br.Body, o),
                    DATE = new DateTime(BinHelper.ReadLong(br.Body, o + 4)),
                    SHCODE = BinHelper.ReadFixedString(br.Body, o + 12, 6),
                    TYPE = BinHelper.ReadFixedString(br.Body, o + 18, 12),
                    BEEGO = BinHelper.ReadFixedString(br.Body, o + 30, 100),
                });
            }
            return list;
        }

        public static List<SJongmokInfo> ParseJongmok(BinaryResult br)
        {
            var list = new List<SJongmokInfo>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // The 113 bytes have no alignment: a 12-byte code, a 100-byte name and a single
                // market byte at 112, so every record after the first starts at an odd-sized step,
                // e.g. record 1 at 113.
                int o = i * 113; // JONGMOK_SIZE
                list.Add(new SJongmokInfo
                {
                    sCode = BinHelper.ReadFixedString(br.Body, o, 12),
                    name = BinHelper.ReadFixedString(br.Body, o + 12, 100),
                    market = BinHelper.ReadFixedString(br.Body, o + 112, 1),
                });
            }
            return list;
        }

        public static List<SLineInfo> ParseLine(BinaryResult br)
        {
            var list = new List<SLineInfo>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // The 66 bytes are six 4-byte ints, two 8-byte dates, two 8-byte prices and
                // strings of 6 and 4 bytes. Only this parser and ParseFinance right-trim strings,
                // and the ?. lets a null from ReadFixedString pass through without an exception.
                int o = i * 66; // LINE_SIZE
                list.Add(new SLineInfo
                {
                    groupid = BinHelper.ReadInt(br.Body, o),
                    shcode = BinHelper.ReadFixedString(br.Body, o + 4, 6)?.TrimEnd(),
                    id = BinHelper.ReadInt(br.Body, o + 10),
                    value = BinHelper.ReadInt(br.Body, o + 14),
                    joogi = BinHelper.ReadFixedString(br.Body, o + 18, 4)?.TrimEnd(),
                    linetype = BinHelper.ReadInt(br.Body, o + 22),
                    date1 = BinHelper.ReadLong(br.Body, o + 26),
                    price1 = BinHelper.ReadDouble(br.Body, o + 34),
                    date2 = BinHelper.ReadLong(br.Body, o + 42),
                    price2 = BinHelper.ReadDouble(br.Body, o + 50),
                    color = BinHelper.ReadInt(br.Body, o + 58),
                    thickness = BinHelper.ReadInt(br.Body, o + 62),
                });
            }
            return list;
        }

        public static List<SThemaInfo> ParseThema(BinaryResult br)
        {
            var list = new List<SThemaInfo>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // The 64 bytes are a 4-byte id followed by a 60-byte name.
                int o = i * 64; // THEMA_SIZE
                list.Add(new SThemaInfo
                {
                    id = BinHelper.ReadInt(br.Body, o),
                    themaName = BinHelper.ReadFixedString(br.Body, o + 4, 60),
                });
            }
            return list;
        }

        public static List<SThemaJmInfo> ParseThemaJm(BinaryResult br)
        {
            var list = new List<SThemaJmInfo>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // The total is 1017 = 4+4+6+3+1000, with the 1000-byte memo making up most of each
                // record; rank stays a 3-byte string rather than a number.
                int o = i * 1017; // THEMA_JM_SIZE
                list.Add(new SThemaJmInfo
                {
                    ID = BinHelper.ReadInt(br.Body, o),
                    themaid = BinHelper.ReadInt(br.Body, o + 4),
                    shcode = BinHelper.ReadFixedString(br.Body, o + 8, 6),
                    rank = BinHelper.ReadFixedString(br.Body, o + 14, 3),
                    memo = BinHelper.ReadFixedString(br.Body, o + 17, 1000),
                });
            }
            return list;
        }

        public static List<SFinanceInfo> ParseFinance(BinaryResult br)
        {
            var list = new List<SFinanceInfo>(br?.RecordCount ?? 0);
            if (br?.Body == null) return list;
            for (int i = 0; i < br.RecordCount; i++)
            {
                // The 216 bytes are a 16-byte header of four strings (6+1+1+7) ending with the
                // isEst byte at 15, which is true for any nonzero value, then 25 doubles spaced 8
                // bytes apart from offset 16 to 208.
                int o = i * 216; // FINANCE_SIZE
                list.Add(new SFinanceInfo
                {
                    shcode = BinHelper.ReadFixedString(br.Body, o, 6)?.TrimEnd(),
                    rptType = BinHelper.ReadFixedString(br.Body, o + 6, 1)?.TrimEnd(),
                    term = BinHelper.ReadFixedString(br.Body, o + 7, 1)?.TrimEnd(),
                    period = BinHelper.ReadFixedString(br.Body, o + 8, 7)?.TrimEnd(),
                    isEst = br.Body[o + 15] != 0,
                    sales = BinHelper.ReadDouble(br.Body, o + 16),
                    op = BinHelper.ReadDouble(br.Body, o + 24),
                    opReported = BinHelper.ReadDouble(br.Body, o + 32),
                    np = BinHelper.ReadDouble(br.Body, o + 40),
                    npCtrl = BinHelper.ReadDouble(br.Body, o + 48),
                    npNon = BinHelper.ReadDouble(br.Body, o + 56),
                    asset = BinHelper.ReadDouble(br.Body, o + 64),
                    liability = BinHelper.ReadDouble(br.Body, o + 72),
                    equity = BinHelper.ReadDouble(br.Body, o + 80),
                    equityCtrl = BinHelper.ReadDouble(br.Body, o + 88),
                    equityNon = BinHelper.ReadDouble(br.Body, o + 96),
                    capital = BinHelper.ReadDouble(br.Body, o + 104),
                    debtRatio = BinHelper.ReadDouble(br.Body, o + 112),
                    reserveRatio = BinHelper.ReadDouble(br.Body, o + 120),
                    opMargin = BinHelper.ReadDouble(br.Body, o + 128),
                    npMargin = BinHelper.ReadDouble(br.Body, o + 136),
                    roa = BinHelper.ReadDouble(br.Body, o + 144),
                    roe = BinHelper.ReadDouble(br.Body, o + 152),
                    eps = BinHelper.ReadDouble(br.Body, o + 160),
                    bps = BinHelper.ReadDouble(br.Body, o + 168),
                    dps = BinHelper.ReadDouble(br.Body, o + 176),
                    per = BinHelper.ReadDouble(br.Body, o + 184),
                    pbr = BinHelper.ReadDouble(br.Body, o + 192),
                    shares = BinHelper.ReadDouble(br.Body, o + 200),
                    divYield = BinHelper.ReadDouble(br.Body, o + 208),
                });
            }
            return list;
        }
    }
}
