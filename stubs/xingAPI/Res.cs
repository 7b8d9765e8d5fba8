// 대역(stand-in): LS증권 xingAPI.dll 이 .res 레이아웃으로 TR 입력을 읽고 출력을 채우는 부분.
// 형식은 HEALER ResParser 가 읽는 것과 같다 (.Func 줄: TR코드, attr, headtype / 블록 줄 / 필드 줄: 설명,이름,별칭,형식,크기).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace XingApiStandIn
{
    internal sealed class Field { public string Name, Type; public int Size, Dec; }

    internal sealed class Block
    {
        public string Name;
        public bool Input, Occurs;
        public List<Field> Fields = new List<Field>();
        public int Size => Fields.Sum(f => f.Size);
    }

    internal sealed class Layout
    {
        public string Tr;
        public bool Attr;
        public char Head = 'A';
        public List<Block> Blocks = new List<Block>();
        public IEnumerable<Block> Outputs => Blocks.Where(b => !b.Input);
        public Block Output(string name) => Blocks.First(b => b.Name == name);

        private static readonly Dictionary<string, Layout> Cache = new Dictionary<string, Layout>();
        internal static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>Res 폴더: 이 어셈블리 옆의 Res/, 없으면 XINGAPI_DIR/Res/</summary>
        public static string ResDir
        {
            get
            {
                string here = Path.Combine(Path.GetDirectoryName(typeof(Layout).Assembly.Location) ?? ".", "Res");
                if (Directory.Exists(here)) return here;
                return Path.Combine(Environment.GetEnvironmentVariable("XINGAPI_DIR") ?? ".", "Res");
            }
        }

        public static Layout Load(string tr)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue(tr, out var l)) return l;
                string path = Path.Combine(ResDir, tr + ".res");
                l = File.Exists(path) ? Parse(File.ReadAllLines(path, Utf8)) : null;
                Cache[tr] = l;
                return l;
            }
        }

        private static Layout Parse(string[] lines)
        {
            var l = new Layout();
            Block cur = null;
            bool map = false;
            foreach (string raw in lines)
            {
                string s = raw.Trim();
                int semi = s.IndexOf(';');
                string[] p = (semi >= 0 ? s.Substring(0, semi) : s).Split(',').Select(x => x.Trim()).ToArray();
                if (s.StartsWith(".Func,"))
                {
                    l.Tr = p[2];
                    l.Attr = p.Contains("attr");
                    var h = p.FirstOrDefault(x => x.StartsWith("headtype="));
                    if (h != null && h.Length > 9) l.Head = char.ToUpper(h[9]);
                }
                else if (s.StartsWith("BEGIN_DATA_MAP")) map = true;
                else if (s.StartsWith("END_DATA_MAP")) map = false;
                else if (!map || s.Length == 0) continue;
                else if (s == "begin") { }
                else if (s == "end") { if (cur != null) l.Blocks.Add(cur); cur = null; }
                else if (cur == null && p.Length >= 3) cur = new Block { Name = p[0], Input = p[2].StartsWith("i"), Occurs = p.Contains("occurs") };
                else if (cur != null && p.Length >= 5)
                {
                    string[] sz = p[4].Split('.');
                    cur.Fields.Add(new Field { Name = p[1], Type = p[3].ToLowerInvariant(), Size = int.Parse(sz[0]), Dec = sz.Length > 1 && p[3] != "char" && p[3] != "long" ? int.Parse(sz[1]) : 0 });
                }
            }
            return l;
        }

        /// <summary>입력 블록(첫 InBlock) 바이트 → 필드값(앞뒤 공백 제거)</summary>
        public Dictionary<string, string> Decode(byte[] data)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var b = Blocks.FirstOrDefault(x => x.Input);
            if (b == null) return d;
            int pos = 0;
            foreach (var f in b.Fields)
            {
                int n = Math.Max(0, Math.Min(f.Size, data.Length - pos));
                d[f.Name] = n > 0 ? Utf8.GetString(data, pos, n).Trim('\0', ' ') : "";
                pos += f.Size + (Attr ? 1 : 0);
            }
            return d;
        }

        /// <summary>레코드 하나: 문자는 왼쪽 정렬 공백 채움(UTF-8 바이트 폭), 숫자는 오른쪽 정렬, 없는 숫자는 0.
        /// real(실시간 패킷): 소수 자리가 있는 숫자도 점 없이 자릿수만 (6.2 의 -1.43 → -143; HEALER 가 자리수만큼 나눈다)</summary>
        public byte[] Encode(Block b, IDictionary<string, object> v, bool real = false)
        {
            var ms = new MemoryStream();
            foreach (var f in b.Fields)
            {
                v.TryGetValue(f.Name, out object o);
                byte[] cell = new byte[f.Size];
                for (int i = 0; i < cell.Length; i++) cell[i] = (byte)' ';
                if (f.Type == "char")
                {
                    byte[] s = Utf8.GetBytes(Convert.ToString(o, CultureInfo.InvariantCulture) ?? "");
                    int n = Math.Min(s.Length, f.Size);
                    while (n > 0 && n < s.Length && (s[n] & 0xC0) == 0x80) n--;   // 글자 중간에서 자르지 않는다
                    Array.Copy(s, cell, n);
                }
                else
                {
                    double x = 0;
                    if (o is string str) double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    else if (o != null) x = Convert.ToDouble(o, CultureInfo.InvariantCulture);
                    if (real) x *= Math.Pow(10, f.Dec);
                    string s = f.Dec > 0 && !real ? x.ToString("F" + f.Dec, CultureInfo.InvariantCulture) : Math.Round(x).ToString("F0", CultureInfo.InvariantCulture);
                    if (s.Length > f.Size) s = s.Substring(s.Length - f.Size);
                    Encoding.ASCII.GetBytes(s, 0, s.Length, cell, f.Size - s.Length);
                }
                ms.Write(cell, 0, cell.Length);
                if (Attr) ms.WriteByte((byte)' ');
            }
            return ms.ToArray();
        }

        public byte[] Encode(Block b, IEnumerable<IDictionary<string, object>> rows) => rows.SelectMany(r => Encode(b, r)).ToArray();
    }

    /// <summary>필드값 사전 (대소문자 무시)</summary>
    internal sealed class Row : Dictionary<string, object>
    {
        public Row() : base(StringComparer.OrdinalIgnoreCase) { }
    }
}
