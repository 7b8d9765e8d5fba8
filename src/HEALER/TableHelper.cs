/*
 * Builds the empty DataTable schemas for chart bars, the stock lookup table, stock search results
 * and dated stock notes. Each call returns a new table, so callers never share rows through these
 * methods. The lookup, search and full-note tables get a primary key, so Rows.Find works on them
 * and duplicate keys are rejected on add.
 */
using System;
using System.Data;

namespace HEALER
{
    public static class TableHelper
    {
        /// <summary>
        /// Has no primary key, so rows with the same date can coexist and Rows.Find cannot be used
        /// on this table.
        /// </summary>
        public static DataTable CreateChartTable()
        {
            return new DataTable
            {
                Columns =
                {
                    { "date", typeof(DateTime) },
                    { "open", typeof(double) },
                    { "high", typeof(double) },
                    { "low", typeof(double) },
                    { "close", typeof(double) },
                    { "jdiff_vol", typeof(double) },
                    { "value", typeof(double) },
                    { "jongchk", typeof(long) },
                    { "rate", typeof(double) },
                    { "pricechk", typeof(int) },
                    { "ratevalue", typeof(double) },
                    { "sign", typeof(string) },
                    { "sjopen", typeof(double) },
                    { "sjhigh", typeof(double) }, //20191125:차트돌리기
                    { "sjlow", typeof(double) }, //20191125:차트돌리기
                    { "sjclose", typeof(double) }, //20191125:차트돌리기
                }
            };
        }




        public static DataTable CreateJongmokTable()
        {
            var tb = new DataTable();
            tb.Columns.Add("code", typeof(string));
            tb.Columns.Add("name", typeof(string));
            tb.Columns.Add("gb", typeof(string));
            tb.Columns.Add("stanPrice", typeof(double));
            tb.Columns.Add("maxPrice", typeof(double));
            tb.Columns.Add("minPrice", typeof(double));
            // Keying on code is what lets GlobalCurrent use Rows.Find and makes a second row with
            // the same code fail on add.
            tb.PrimaryKey = new[] { tb.Columns["code"] };
            return tb;
        }

        public static DataTable CreateSerchJongmokTable()
        {
            var tb = new DataTable();
            tb.Columns.Add("code", typeof(string));
            tb.Columns.Add("name", typeof(string));
            tb.Columns.Add("gb", typeof(string));
            tb.Columns.Add("price", typeof(double));
            tb.Columns.Add("rate", typeof(double));
            // Same key rule as the lookup table, so each code can appear at most once in search
            // results.
            tb.PrimaryKey = new[] { tb.Columns["code"] };
            return tb;
        }

        public static DataTable CreateJminforFullTable()
        {
            var tb = new DataTable();
            tb.Columns.Add("shcode", typeof(string));
            tb.Columns.Add("id", typeof(int));
            tb.Columns.Add("mydate", typeof(DateTime));
            tb.Columns.Add("text", typeof(string));
            tb.Columns.Add("jmName", typeof(string));
            tb.Columns.Add("jmGb", typeof(string));
            tb.Columns.Add("jmGbShcodeNameText", typeof(string));
            // Keyed on id rather than shcode, so one stock can have many rows, one per id.
            tb.PrimaryKey = new[] { tb.Columns["id"] };
            return tb;
        }


        public static DataTable CreateJminforDistictTable()
        {
            // A single date column with no key, so duplicate dates are not rejected here.
            return new DataTable
            {
                Columns =
                {
                    { "mydate", typeof(DateTime) },
                }
            };
        }
    }
}
