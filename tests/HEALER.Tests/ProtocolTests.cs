/*
 * Unit tests for the binary record parser and the .res definition parser. The BinParser tests
 * build byte buffers with fields at fixed offsets, parse them and compare every field, and cover
 * null input and bytes past RecordCount. The ResParser test writes a temporary .res file and
 * checks that block record sizes and field offsets add up from the declared field lengths, that
 * lookups ignore case, and that a missing file gives no blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using HEALER;
using XingApiLib;
using Xunit;

namespace HEALER.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// Copies v into b starting at offset at; throws if it runs past the end.
        /// </summary>
        static void Put(byte[] b, int at, byte[] v) { Array.Copy(v, 0, b, at, v.Length); }

        [Fact]
        public void BinParser_GET_LINE_레코드()
        {
            // 142 bytes: two 66-byte records plus 10 trailing bytes that RecordCount 2 keeps the
            // parser from reading.
            var body = new byte[66 * 2 + 10];   // 2 레코드 + 잘린 꼬리(RecordCount 밖은 읽지 않음)
            // Only the second record, at offset 66, is filled; the zeroed first one must parse
            // with an empty shcode.
            int o = 66;
            Put(body, o + 0, BitConverter.GetBytes(7));
            Put(body, o + 4, Encoding.UTF8.GetBytes("005930"));
            Put(body, o + 10, BitConverter.GetBytes(42));
            Put(body, o + 14, BitConverter.GetBytes(3));
            // joogi takes 4 bytes, padded with spaces, and must come back trimmed to D.
            Put(body, o + 18, Encoding.UTF8.GetBytes("D   "));
            Put(body, o + 22, BitConverter.GetBytes(2));
            // Dates are stored as 8-byte DateTime ticks.
            Put(body, o + 26, BitConverter.GetBytes(new DateTime(2024, 5, 1).Ticks));
            Put(body, o + 34, BitConverter.GetBytes(71500.5));
            Put(body, o + 42, BitConverter.GetBytes(new DateTime(2024, 6, 3).Ticks));
            Put(body, o + 50, BitConverter.GetBytes(68000.0));
            // color at 58 and thickness at 62 end the record at 66 bytes.
            Put(body, o + 58, BitConverter.GetBytes(0xFF0000));
            Put(body, o + 62, BitConverter.GetBytes(2));

            var lines = BinParser.ParseLine(new BinaryResult { Body = body, RecordSize = 66, RecordCount = 2 });
            Assert.Equal(2, lines.Count);
            var l = lines[1];
            Assert.Equal(new object[] { 7, "005930", 42, 3, "D", 2, 71500.5, 68000.0, 0xFF0000, 2 },
                new object[] { l.groupid, l.shcode, l.id, l.value, l.joogi, l.linetype, l.price1, l.price2, l.color, l.thickness });
            Assert.Equal(new DateTime(2024, 5, 1), new DateTime(l.date1));
            Assert.Equal(new DateTime(2024, 6, 3), new DateTime(l.date2));
            Assert.Equal("", lines[0].shcode);

            // A null body with count 0 and a null result both give empty lists.
            Assert.Empty(BinParser.ParseLine(new BinaryResult { Body = null, RecordSize = 66, RecordCount = 0 }));
            Assert.Empty(BinParser.ParseLine(null));
        }

        [Fact]
        public void BinParser_GET_BOOKMARK_PARENT_레코드()
        {
            var body = new byte[52];
            Put(body, 0, BitConverter.GetBytes(11));
            Put(body, 4, BitConverter.GetBytes(1001));
            Put(body, 8, Encoding.UTF8.GetBytes("반도체 관심종목2"));   // 40바이트 중 23바이트, 나머지 0
            Put(body, 48, BitConverter.GetBytes(5));

            var p = BinParser.ParseBookmarkParent(new BinaryResult { Body = body, RecordSize = 52, RecordCount = 1 }).Single();
            // The name must come back without the trailing zero bytes.
            Assert.Equal(new object[] { 11, 1001, "반도체 관심종목2", 5 }, new object[] { p.ID, p.useridint, p.groupName, p.soonsu });
        }

        [Fact]
        public void ResParser_블록_필드_오프셋()
        {
            // A unique temp name keeps parallel runs apart.
            string path = Path.Combine(Path.GetTempPath(), "t8413_" + Guid.NewGuid().ToString("N") + ".res");
            File.WriteAllLines(path, new[]
            {
                "BEGIN_FUNCTION_MAP",
                "\t.Func,주식챠트(일주월)(t8413),t8413,attr,block,headtype=B;",
                "\tBEGIN_DATA_MAP",
                "\tt8413InBlock,기본입력,input;",
                "\tbegin",
                "\t\t단축코드,shcode,shcode,char,6;",
                "\t\t요청건수,qrycnt,qrycnt,long,4;",
                "\tend",
                "\tt8413OutBlock1,출력1,output,occurs;",
                "\tbegin",
                "\t\t날짜,date,date,char,8;",
                "\t\t종가,close,close,long,8;",
                "\t\t등락율,diff,diff,float,6.2;",
                "\tend",
                "\tEND_DATA_MAP",
                "END_FUNCTION_MAP",
            }, Encoding.Default);
            try
            {
                var res = ResParser.Load(path);
                Assert.Equal("t8413", res.TrCode);
                Assert.True(res.HasAttr);
                Assert.Equal('B', res.HeadType);

                var inb = res.InputBlocks.Single();
                // Input record size 10 is 6 + 4, so qrycnt starts at offset 6.
                Assert.Equal(new object[] { "t8413InBlock", false, 10 }, new object[] { inb.Name, inb.IsOccurs, inb.RecordSize });
                // FieldMap is read with QRYCNT here and diff below, and BlockMap with a lowercase
                // name, so lookups ignore case.
                Assert.Equal(6, inb.FieldMap["QRYCNT"].Offset);

                var outb = res.LastOutputBlock;
                Assert.Same(outb, res.BlockMap["t8413outblock1"]);
                Assert.True(outb.IsOccurs);
                // 22 is 8 + 8 + 6; float 6.2 means 6 bytes with 2 decimal digits.
                Assert.Equal(22, outb.RecordSize);
                Assert.Equal(new[] { 0, 8, 16 }, outb.Fields.Select(f => f.Offset));
                Assert.Equal(new object[] { "float", 6, 2 }, new object[] { outb.FieldMap["diff"].Type, outb.FieldMap["diff"].ByteSize, outb.FieldMap["diff"].DecDigits });
            }
            finally
            {
                File.Delete(path);
            }

            // A missing file gives empty Blocks rather than an exception.
            Assert.Empty(ResParser.Load(Path.Combine(Path.GetTempPath(), "no_such_" + Guid.NewGuid().ToString("N") + ".res")).Blocks);
        }
    }
}
