// 대역(stand-in): HEALER 서버 (회사 자체 TCP 서버 — 여기서는 구할 수 없다). 이 파일은 TCP·프레임·푸시를 맡는다.
// 프로토콜 (src/HEALER/HealerClient.cs):
//   요청      int32 LE 길이 + UTF-8 JSON {"cmd":"X","p":{...}}
//   JSON 응답 int32 LE 길이 + {"cmd":"X","result":"OK"|"ERROR","msg":"","data":...}  (요청 하나에 응답 하나, 순서대로)
//   바이너리  1바이트 + int32 LE 본문 길이 + 고정 크기 레코드들 (바이너리 명령은 늘 바이너리로, 없으면 길이 0)
//   푸시      JSON, result "NOTIFY" — 바뀐 것을 보낸 클라이언트를 뺀 다른 연결에, 응답과 응답 사이에만.
// 명령별 처리와 데이터는 HealerStore.cs. 실행: mono HealerServerStandIn.exe [port=39180] [store.json 경로]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HealerServerStandIn
{
    public sealed class HealerServer
    {
        public const int DefaultPort = 39180;
        /// <summary>클라이언트가 이만큼 조용해야(요청 처리 중이 아니고 마지막 응답 뒤 이 시간이 지나야) 푸시를 보낸다</summary>
        public const int PushQuietMs = 200;

        private sealed class Conn
        {
            public TcpClient Tcp;
            public NetworkStream S;
            public readonly object W = new object();          // 이 연결에 쓰기 — 프레임은 통째로만
            public bool Busy;                                  // 요청을 읽었고 응답을 아직 안 씀
            public DateTime LastReply = DateTime.UtcNow;
            public readonly Queue<byte[]> Pending = new Queue<byte[]>();
            public readonly Session Sess = new Session();
        }

        private readonly List<Conn> _conns = new List<Conn>();
        private TcpListener _listener;
        private HealerStore _store;
        private volatile bool _running;

        public int Port { get; private set; }
        public string StorePath { get; private set; }
        public bool Verbose { get; set; }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            string store = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store.json");
            var srv = new HealerServer { Verbose = true };
            srv.Start(port, store);
            Console.WriteLine("HEALER server stand-in: 127.0.0.1:" + srv.Port + "  store=" + store + "  (끝내려면 프로세스를 끈다)");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>127.0.0.1:port 에서 받기 시작 (port 0 = 빈 포트, Port 로 확인). seedPath 기본값: exe 옆 data/seed.json</summary>
        public void Start(int port, string storePath, string seedPath = null)
        {
            seedPath = seedPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "seed.json");
            StorePath = storePath;
            _store = new HealerStore(seedPath, storePath);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "HealerStandIn.Accept" }.Start();
            new Thread(PushLoop) { IsBackground = true, Name = "HealerStandIn.Push" }.Start();
        }

        public void Stop()
        {
            _running = false;
            try { _listener?.Stop(); } catch { }
            Conn[] cs;
            lock (_conns) { cs = _conns.ToArray(); _conns.Clear(); }
            foreach (var c in cs) { try { c.Tcp.Close(); } catch { } }
        }

        /// <summary>테스트용: 로그인한 모든 연결에 푸시 (NOTIFY_THEMA·SERVER_REBOOT 처럼 클라이언트 명령으로는 생기지 않는 것)</summary>
        public void Broadcast(string cmd, object data) => Enqueue(null, new Push { Cmd = cmd, Data = data });

        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient tcp;
                try { tcp = _listener.AcceptTcpClient(); } catch { break; }
                var c = new Conn { Tcp = tcp, S = tcp.GetStream() };
                tcp.NoDelay = true;
                lock (_conns) _conns.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true, Name = "HealerStandIn.Conn" }.Start();
            }
        }

        private void Serve(Conn c)
        {
            try
            {
                while (_running)
                {
                    byte[] hdr = ReadExact(c.S, 4);
                    if (hdr == null) break;
                    int len = BitConverter.ToInt32(hdr, 0);
                    if (len <= 0 || len > 5000000) break;            // 틀린 프레임 — 끊는다
                    byte[] body = ReadExact(c.S, len);
                    if (body == null) break;
                    lock (c.W) c.Busy = true;
                    byte[] reply = Process(c, Encoding.UTF8.GetString(body));
                    lock (c.W)
                    {
                        c.S.Write(reply, 0, reply.Length);
                        c.S.Flush();
                        c.Busy = false;
                        c.LastReply = DateTime.UtcNow;
                    }
                }
            }
            catch { }
            finally
            {
                lock (_conns) _conns.Remove(c);
                try { c.Tcp.Close(); } catch { }
            }
        }

        private byte[] Process(Conn c, string text)
        {
            string cmd = "";
            JObject p = null;
            try
            {
                JObject j;
                using (var rd = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    j = JObject.Load(rd);
                cmd = (string)j["cmd"] ?? "";
                p = j["p"] as JObject;
            }
            catch (Exception ex) { return JsonFrame("", "ERROR", "JSON 이 아닙니다: " + ex.Message, null); }

            bool bin = HealerStore.BinaryCmds.Contains(cmd);
            var pushes = new List<Push>();
            byte[] reply;
            try
            {
                object r = _store.Handle(c.Sess, cmd, p ?? new JObject(), pushes);
                reply = bin ? BinFrame(r as byte[]) : JsonFrame(cmd, "OK", "", r);
            }
            catch (RefuseException ex) { reply = bin ? BinFrame(null) : JsonFrame(cmd, "ERROR", ex.Message, null); }
            catch (Exception ex) { reply = bin ? BinFrame(null) : JsonFrame(cmd, "ERROR", "서버 오류: " + ex.Message, null); }
            if (Verbose) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [" + c.Sess.Useridint + "] " + cmd + " " + (p?.ToString(Formatting.None) ?? "") + " -> " + reply.Length + "B");
            foreach (var push in pushes) Enqueue(c, push);
            return reply;
        }

        /// <summary>보낸 연결(from)을 뺀, 로그인한 (그룹이 정해진 푸시면 같은 그룹의) 연결마다 줄을 세운다. 보내는 건 PushLoop.</summary>
        private void Enqueue(Conn from, Push push)
        {
            byte[] frame = JsonFrame(push.Cmd, "NOTIFY", "", push.Data);
            Conn[] cs;
            lock (_conns) cs = _conns.ToArray();
            foreach (var c in cs)
            {
                if (c == from || !c.Sess.LoggedIn) continue;
                if (push.Group.HasValue && c.Sess.Groupid != push.Group.Value) continue;
                lock (c.W) c.Pending.Enqueue(frame);
            }
        }

        // 푸시는 응답과 응답 사이에만: 요청 처리 중이 아니고, 읽지 않은 요청이 소켓에 없고, 마지막 응답 뒤 PushQuietMs 가 지났을 때.
        // (HealerClient 는 바이너리 응답을 기다리는 동안 온 것을 바이너리로 읽으므로 응답 바로 뒤에 붙여 보내지 않는다.)
        private void PushLoop()
        {
            while (_running)
            {
                Thread.Sleep(30);
                Conn[] cs;
                lock (_conns) cs = _conns.ToArray();
                foreach (var c in cs)
                {
                    lock (c.W)
                    {
                        if (c.Pending.Count == 0 || c.Busy) continue;
                        if ((DateTime.UtcNow - c.LastReply).TotalMilliseconds < PushQuietMs) continue;
                        try
                        {
                            if (c.Tcp.Available > 0) continue;
                            while (c.Pending.Count > 0)
                            {
                                byte[] f = c.Pending.Dequeue();
                                c.S.Write(f, 0, f.Length);
                            }
                            c.S.Flush();
                        }
                        catch { c.Pending.Clear(); }
                    }
                }
            }
        }

        private static byte[] JsonFrame(string cmd, string result, string msg, object data)
        {
            var o = new JObject
            {
                ["cmd"] = cmd,
                ["result"] = result,
                ["msg"] = msg ?? "",
                ["data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data),
            };
            byte[] body = Encoding.UTF8.GetBytes(o.ToString(Formatting.None));
            var frame = new byte[4 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);
            return frame;
        }

        private static byte[] BinFrame(byte[] body)
        {
            body = body ?? new byte[0];
            var frame = new byte[5 + body.Length];
            frame[0] = 1;                                   // 클라이언트는 읽고 버린다
            BitConverter.GetBytes(body.Length).CopyTo(frame, 1);
            body.CopyTo(frame, 5);
            return frame;
        }

        private static byte[] ReadExact(Stream s, int n)
        {
            var buf = new byte[n];
            int got = 0;
            while (got < n)
            {
                int r = s.Read(buf, got, n - got);
                if (r <= 0) return null;
                got += r;
            }
            return buf;
        }
    }
}
