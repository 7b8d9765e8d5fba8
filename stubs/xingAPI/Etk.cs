// 대역(stand-in): LS증권 xingAPI.dll 의 ETK_* 함수 (와 LS 거래 서버) — 여기서는 구할 수 없다.
// native/xingapi.c 가 ETK_* 호출을 Etk.Call(번호, 인자…) 로 넘긴다. 소켓은 열지 않는다: 시장과 계좌는 StandIn.Market.
// 답은 실제처럼 창 메시지로 온다 (XplatUI.PostMessage): 0x405 로그인, 0x403 TR(1 블록, 2 메시지, 4 해제), 0x404 실시간, 0x408 HTS 연동(LinkFromHts).
// TR 답은 ETK_Request 가 돌아간 뒤(약 50ms 뒤) 전용 스레드가 순서대로 올린다.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using StandIn.Market;

namespace XingApiStandIn
{
    public static class Etk
    {
        public const string DemoHost = "demo.ebestsec.co.kr";
        private static IntPtr _mainWnd;
        private static string _host = "";
        private static int _port, _base = 1024, _lastError, _reqId;
        private static volatile bool _connected, _loggedIn;

        /// <summary>xingapi.c 의 유일한 입구. fn 번호는 xingapi.c 의 함수 순서와 같다</summary>
        public static long Call(int fn, long a1, long a2, long a3, long a4, long a5, long a6, long a7)
        {
            try
            {
                switch (fn)
                {
                    case 0: _mainWnd = P(a1); return 0;
                    case 1: return Connect(P(a1), S(a2), (int)a3, (int)a4);
                    case 2: return _connected ? 1 : 0;
                    case 3: Disconnect(); return 1;
                    case 4: return Login(P(a1), S(a2), S(a3), S(a4));
                    case 5: return Request(P(a1), S(a2), P(a3), (int)a4, a5 != 0);
                    case 6: FreeRequest((int)a1); return 0;
                    case 7: if (_msgMem.TryRemove(P(a1), out _)) Marshal.FreeHGlobal(P(a1)); return 0;
                    case 8: return Advise(P(a1), S(a2), P(a3), (int)a4, true);
                    case 9: return Advise(P(a1), S(a2), P(a3), (int)a4, false);
                    case 10: foreach (var k in _advises.Keys.Where(k => k.Wnd == P(a1)).ToList()) Remove(k); return 1;
                    case 11: return _loggedIn ? 1 : 0;
                    // This stub holds a single account, so only index 0 gives an account number
                    // and any other index gives 0, whereas the real library lists every account
                    // the login holds.
                    case 12: return _loggedIn && a1 == 0 ? Out(P(a2), (int)a3, Market.Account.No) : 0;
                    case 13: return _lastError;
                    case 14: return Out(P(a2), (int)a3, ErrorMessage((int)a1));
                    case 15:
                    case 16:
                    case 17: return S(a1).Trim() == Market.Account.No ? Out(P(a2), (int)a3, fn == 15 ? Market.Account.Name : fn == 16 ? "종합매매" : Market.Account.Name) : 0;
                    case 18: return Out(P(a1), 32, "XINGAPI");
                    case 19: _lastError = -3; return -3;          // ETK_RequestService: 대역이 다루는 서비스 없음
                    case 20: return 1;                             // ETK_RequestLinkToHTS: 연동할 HTS 없음, 받기만 한다
                    case 21: return Decompress(P(a1), P(a2), (int)a3);
                    case 22: _linkWnds[P(a1)] = true; return 0;   // ADLINK 등록: HTS 연동은 LinkFromHts 로 (HTS 는 없다)
                    case 23: _linkWnds.TryRemove(P(a1), out _); return 0;
                }
            }
            catch (Exception ex) { Console.Error.WriteLine("[xingAPI 대역] " + fn + ": " + ex); }
            return -1;
        }

        private static IntPtr P(long v) => (IntPtr)v;
        private static string S(long p) => p == 0 ? "" : Marshal.PtrToStringAnsi((IntPtr)p) ?? "";

        private static int Out(IntPtr buf, int size, string s)
        {
            if (buf == IntPtr.Zero || size <= 0) return 0;
            byte[] b = Layout.Utf8.GetBytes(s ?? "");
            int n = Math.Min(b.Length, size - 1);
            Marshal.Copy(b, 0, buf, n);
            Marshal.WriteByte(buf, n, 0);
            return 1;
        }

        private static string ErrorMessage(int code)
        {
            switch (code)
            {
                case 0: return "정상";
                case -1: return "서버에 연결되어 있지 않습니다.";
                case -2: return "로그인되어 있지 않습니다.";
                case -3: return "TR 정보(.res)를 찾을 수 없습니다.";
                case -4: return "입력 데이터가 올바르지 않습니다.";
                default: return "알 수 없는 오류입니다.";
            }
        }

        // ---------------- 접속 / 로그인 ----------------
        private static long Connect(IntPtr wnd, string host, int port, int msgBase)
        {
            // Connect opens no socket in this stub and returns 1 for any host and port, unlike the
            // real ETK_Connect, which reaches the trade server and fails when it cannot.
            _host = (host ?? "").Trim(); _port = port; _base = msgBase > 0 ? msgBase : 1024;
            if (_mainWnd == IntPtr.Zero) _mainWnd = wnd;
            Feeds.Hook();
            _connected = true;
            return 1;
        }

        private static void Disconnect()
        {
            _connected = _loggedIn = false;
            foreach (var k in _advises.Keys.ToList()) Remove(k);
        }

        private static long Login(IntPtr wnd, string id, string pwd, string cert)
        {
            if (!_connected) { _lastError = -1; return 0; }
            string code = "0000", msg = "로그인 성공";
            // Login here only checks that the id and password are non-blank, plus a certificate
            // password for a non-demo host, so any such values succeed; in the real library the
            // server verifies the credentials.
            if (id.Trim().Length == 0 || pwd.Trim().Length == 0) { code = "8001"; msg = "아이디와 비밀번호를 입력하십시오."; }
            else if (!_host.Equals(DemoHost, StringComparison.OrdinalIgnoreCase) && cert.Trim().Length == 0) { code = "8002"; msg = "실서버 접속에는 공동인증서 비밀번호가 필요합니다."; }
            _loggedIn = code == "0000";
            Enqueue(new Item { Wnd = wnd, Msg = _base + 5, W = Pooled(Cstr(code)), L = Pooled(Cstr(msg)), Due = DateTime.UtcNow.AddMilliseconds(30) });
            return 1;
        }

        // ---------------- TR ----------------
        private static readonly ConcurrentDictionary<int, List<IntPtr>> _trMem = new ConcurrentDictionary<int, List<IntPtr>>();
        private static readonly ConcurrentDictionary<IntPtr, bool> _msgMem = new ConcurrentDictionary<IntPtr, bool>();

        private static long Request(IntPtr wnd, string tr, IntPtr data, int size, bool next)
        {
            if (!_connected) return _lastError = -1;
            if (!_loggedIn) return _lastError = -2;
            var layout = Layout.Load(tr.Trim());
            if (layout == null) return _lastError = -3;
            if (size < 0 || (size > 0 && data == IntPtr.Zero)) return _lastError = -4;
            var input = new byte[size];
            if (size > 0) Marshal.Copy(data, input, 0, size);
            int id = Interlocked.Increment(ref _reqId);

            var deferred = new List<Item>();
            Reply r;
            _defer = deferred;                       // 주문이 일으킨 SC0~SC4 는 TR 답 뒤로
            try { r = Trs.Handle(layout, layout.Decode(input), next); }
            finally { _defer = null; }

            var mem = new List<IntPtr>();
            _trMem[id] = mem;
            var due = DateTime.UtcNow.AddMilliseconds(50);   // RawQuery 는 Request 가 돌아온 뒤 reqId 를 등록한다
            if (r.Data != null)
            {
                if (layout.Head == 'A')
                {
                    var outs = layout.Outputs.ToList();
                    foreach (var b in outs)
                    {
                        var rows = r.Data.TryGetValue(b.Name, out var l) ? l : new List<Row>();
                        byte[] bytes = layout.Encode(b, rows.Cast<IDictionary<string, object>>());
                        mem.Add(RecvPacket(id, layout.Tr, b.Name, bytes, b == outs[outs.Count - 1] && r.Next, r.ContKey));
                    }
                }
                else
                {   // 블록 이름이 szBlockName[17] 에 들어가지 않는 TR: 한 패킷, 빈 블록 이름, occurs 앞에 5자리 건수
                    var all = new List<byte>();
                    foreach (var b in layout.Outputs)
                    {
                        var rows = r.Data.TryGetValue(b.Name, out var l) ? l : new List<Row>();
                        if (b.Occurs) all.AddRange(Layout.Utf8.GetBytes(rows.Count.ToString("D5")));
                        else if (rows.Count == 0) rows = new List<Row> { new Row() };
                        all.AddRange(layout.Encode(b, rows.Cast<IDictionary<string, object>>()));
                    }
                    mem.Add(RecvPacket(id, layout.Tr, "", all.ToArray(), r.Next, r.ContKey));
                }
                foreach (var p in mem) Enqueue(new Item { Wnd = wnd, Msg = _base + 3, W = (IntPtr)1, L = p, Due = due });
            }
            Enqueue(new Item { Wnd = wnd, Msg = _base + 3, W = (IntPtr)2, L = MsgPacket(id, r.Code, r.Message, r.SystemError), Due = due });
            Enqueue(new Item { Wnd = wnd, Msg = _base + 3, W = (IntPtr)4, L = (IntPtr)id, Due = due });
            foreach (var it in deferred) Enqueue(it);
            return id;
        }

        private static void FreeRequest(int id)
        {
            // 바로 풀지 않고 제한된 풀에 넘긴다: 창 메시지가 아직 큐에 있으면(타임아웃 해제 뒤 도착) 앱이 그 메모리를 읽는다
            if (_trMem.TryRemove(id, out var mem)) foreach (var p in mem) Pooled(p);
        }

        // RECV_PACKET (Mono x64, Pack=1, 107 바이트) + 데이터를 한 덩어리로
        private static IntPtr RecvPacket(int id, string tr, string block, byte[] data, bool cont, string contKey)
        {
            IntPtr p = Marshal.AllocHGlobal(107 + data.Length);
            for (int i = 0; i < 107; i++) Marshal.WriteByte(p, i, 0);
            Marshal.WriteInt32(p, 0, id);
            Marshal.WriteInt32(p, 4, data.Length);
            Marshal.WriteInt32(p, 8, data.Length);
            Fixed(p, 20, 11, tr);
            Fixed(p, 31, 1, cont ? "1" : "");
            Fixed(p, 32, 19, cont ? contKey : "");
            Fixed(p, 82, 17, block);
            Marshal.WriteIntPtr(p, 99, p + 107);
            Marshal.Copy(data, 0, p + 107, data.Length);
            return p;
        }

        // MSG_PACKET (26 바이트) + 메시지
        private static IntPtr MsgPacket(int id, string code, string msg, bool sysErr)
        {
            byte[] m = Layout.Utf8.GetBytes(msg ?? "");
            IntPtr p = Marshal.AllocHGlobal(26 + m.Length + 1);
            for (int i = 0; i < 26; i++) Marshal.WriteByte(p, i, 0);
            Marshal.WriteInt32(p, 0, id);
            Marshal.WriteInt32(p, 4, sysErr ? 1 : 0);
            Fixed(p, 8, 6, code);
            Marshal.WriteInt32(p, 14, m.Length);
            Marshal.WriteIntPtr(p, 18, p + 26);
            Marshal.Copy(m, 0, p + 26, m.Length);
            Marshal.WriteByte(p, 26 + m.Length, 0);
            _msgMem[p] = true;
            return p;
        }

        private static void Fixed(IntPtr p, int off, int size, string s)
        {
            byte[] b = Layout.Utf8.GetBytes(s ?? "");
            int n = Math.Min(b.Length, size - 1);
            Marshal.Copy(b, 0, p + off, n);
            Marshal.WriteByte(p, off + n, 0);
        }

        private static long Decompress(IntPtr src, IntPtr dst, int len)
        {
            // 대역은 레코드를 압축하지 않고 보낸다: 그대로 복사
            if (src == IntPtr.Zero || dst == IntPtr.Zero || len <= 0) return 0;
            var b = new byte[len];
            Marshal.Copy(src, b, 0, len);
            Marshal.Copy(b, 0, dst, len);
            return len;
        }

        // ---------------- HTS 연동 (ADLINK) ----------------
        private static readonly ConcurrentDictionary<IntPtr, bool> _linkWnds = new ConcurrentDictionary<IntPtr, bool>();

        /// <summary>HTS 가 연동을 보낸 것처럼: 등록한 창마다 0x408, lParam = LINKDATA_RECV_MSG (sLinkName[32], sLinkData[32], sFiller[64]). 받은 창 수</summary>
        public static int LinkFromHts(string linkName, string data)
        {
            foreach (var wnd in _linkWnds.Keys)
            {
                IntPtr p = Pooled(Marshal.AllocHGlobal(128));
                for (int i = 0; i < 128; i++) Marshal.WriteByte(p, i, 0);
                Fixed(p, 0, 32, linkName);
                Fixed(p, 32, 32, data);
                Enqueue(new Item { Wnd = wnd, Msg = _base + 8, W = IntPtr.Zero, L = p, Due = DateTime.UtcNow });
            }
            return _linkWnds.Count;
        }

        // ---------------- 실시간 등록 ----------------
        internal struct Reg { public string Tr, Key; public IntPtr Wnd; }
        private static readonly ConcurrentDictionary<Reg, bool> _advises = new ConcurrentDictionary<Reg, bool>();

        private static int KeyWidth(string tr) => tr == "IJ_" ? 3 : tr == "NS3" || tr == "US3" || tr == "NH1" || tr == "UH1" ? 10 : 6;

        private static long Advise(IntPtr wnd, string tr, IntPtr keyPtr, int keyLen, bool on)
        {
            if (!_connected) { _lastError = -1; return 0; }
            tr = tr.Trim();
            string all = "";
            if (keyLen > 0 && keyPtr != IntPtr.Zero)
            {
                var b = new byte[keyLen];
                Marshal.Copy(keyPtr, b, 0, keyLen);
                all = Layout.Utf8.GetString(b);
            }
            int w = KeyWidth(tr);
            var keys = new List<string>();
            if (all.Trim().Length == 0) keys.Add("");
            else for (int i = 0; i < all.Length; i += w) keys.Add(all.Substring(i, Math.Min(w, all.Length - i)).Trim());
            foreach (var key in keys)
            {
                var reg = new Reg { Tr = tr, Key = key, Wnd = wnd };
                if (on) { if (_advises.TryAdd(reg, true)) Market.Watch(CodeOf(key)); }
                else Remove(reg);
            }
            return 1;
        }

        private static void Remove(Reg reg) { if (_advises.TryRemove(reg, out _)) Market.Unwatch(CodeOf(reg.Key)); }

        private static string CodeOf(string key) => key.Length > 6 && (key[0] == 'N' || key[0] == 'U') ? key.Substring(1) : key;

        /// <summary>실시간 한 건을 (tr, key) 로 등록한 창마다 올린다. 등록 키 "" 는 전부 받는다</summary>
        internal static void PostReal(string tr, string key, Func<Layout, byte[]> build)
        {
            var wnds = _advises.Keys.Where(r => r.Tr == tr && (r.Key == "" || r.Key == key || (tr == "VI_" && r.Key == "000000"))).Select(r => r.Wnd).Distinct().ToList();
            if (wnds.Count == 0) return;
            var layout = Layout.Load(tr);
            if (layout == null) return;
            byte[] data = build(layout);
            foreach (var wnd in wnds)
            {
                // RECV_REAL_PACKET (86 바이트) + 데이터 — 앱이 해제하지 않으므로 제한된 풀에 둔다
                IntPtr p = Pooled(Marshal.AllocHGlobal(86 + data.Length));
                for (int i = 0; i < 86; i++) Marshal.WriteByte(p, i, 0);
                Fixed(p, 0, 4, tr);
                Marshal.WriteInt32(p, 4, Layout.Utf8.GetByteCount(key));
                Fixed(p, 8, 33, key);
                Fixed(p, 41, 33, key);
                Marshal.WriteInt32(p, 74, data.Length);
                Marshal.WriteIntPtr(p, 78, p + 86);
                Marshal.Copy(data, 0, p + 86, data.Length);
                Enqueue(new Item { Wnd = wnd, Msg = _base + 4, W = IntPtr.Zero, L = p, Due = DateTime.UtcNow });
            }
        }

        private static readonly Queue<IntPtr> _pool = new Queue<IntPtr>();
        private static IntPtr Pooled(IntPtr p)
        {
            lock (_pool)
            {
                _pool.Enqueue(p);
                while (_pool.Count > 8192) Marshal.FreeHGlobal(_pool.Dequeue());
            }
            return p;
        }

        private static IntPtr Cstr(string s)
        {
            byte[] b = Layout.Utf8.GetBytes(s);
            IntPtr p = Marshal.AllocHGlobal(b.Length + 1);
            Marshal.Copy(b, 0, p, b.Length);
            Marshal.WriteByte(p, b.Length, 0);
            return p;
        }

        // ---------------- 창 메시지 올리기 ----------------
        internal sealed class Item { public IntPtr Wnd, W, L; public int Msg; public DateTime Due; }
        [ThreadStatic] private static List<Item> _defer;
        private static readonly BlockingCollection<Item> _queue = new BlockingCollection<Item>();
        private static Thread _poster;
        private static MethodInfo _post;
        private static Type _msgType;

        internal static void Enqueue(Item it)
        {
            if (_defer != null) { _defer.Add(it); return; }
            lock (_queue)
            {
                if (_poster == null)
                {
                    _poster = new Thread(PostLoop) { IsBackground = true, Name = "xingAPI 대역 메시지" };
                    _poster.Start();
                }
            }
            _queue.Add(it);
        }

        private static void PostLoop()
        {
            var xplat = typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            _msgType = typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.Msg");
            _post = xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null,
                new[] { typeof(IntPtr), _msgType, typeof(IntPtr), typeof(IntPtr) }, null);
            foreach (var it in _queue.GetConsumingEnumerable())
            {
                var wait = it.Due - DateTime.UtcNow;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                try { _post.Invoke(null, new object[] { it.Wnd, Enum.ToObject(_msgType, it.Msg), it.W, it.L }); }
                catch (Exception ex) { Console.Error.WriteLine("[xingAPI 대역] PostMessage: " + ex.Message); }
            }
        }
    }
}
