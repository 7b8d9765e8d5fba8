// 대역(stand-in): 유진 Champion OpenAPI 버전처리의 창 메시지 전달.
// 실제 ChampionOpenAPIVersionProcess.exe 는 "/창핸들" 로 실행되어 그 창에 직접 PostMessage(7422, 키, 1)를 한다.
// Mono 에서는 다른 프로세스가 이 프로세스의 창에 메시지를 넣을 수 없으므로, 버전처리 프로그램 대역이 여기 연
// 127.0.0.1 포트로 창핸들을 알려 주고, 메시지는 이 프로세스 안에서 보낸다:
// Mono 는 System.Windows.Forms.XplatUI.PostMessage(리플렉션), Windows 는 user32 PostMessage.
// 메시지는 그 창의 스레드에서 WndProc(m.Msg == 7422)로 들어간다.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AxChampionCommAgentLib
{
    internal static class VersionCheckRelay
    {
        internal const string PortVariable = "CHAMPION_STANDIN_VERSION_PORT";
        internal const int WM_VERSION_CHECK = 7422;        // WM_USER + 6398

        private static readonly object _lock = new object();
        private static TcpListener _listener;
        private static readonly HashSet<int> _issued = new HashSet<int>();
        private static readonly Random _rnd = new Random();

        internal static void EnsureStarted()
        {
            lock (_lock)
            {
                if (_listener != null) return;
                _listener = new TcpListener(IPAddress.Loopback, 0);
                _listener.Start();
                int port = ((IPEndPoint)_listener.LocalEndpoint).Port;
                Environment.SetEnvironmentVariable(PortVariable, port.ToString());   // 자식 프로세스(버전처리 대역)가 물려받는다
                new Thread(AcceptLoop) { IsBackground = true, Name = "ChampionVersionRelay" }.Start();
            }
        }

        internal static bool IsIssued(int key)
        {
            lock (_lock) return key != 0 && _issued.Contains(key);
        }

        private static void AcceptLoop()
        {
            while (true)
            {
                TcpClient c;
                try { c = _listener.AcceptTcpClient(); }
                catch { return; }
                try
                {
                    using (c)
                    using (var s = c.GetStream())
                    using (var r = new StreamReader(s, Encoding.UTF8))
                    using (var w = new StreamWriter(s, new UTF8Encoding(false)) { AutoFlush = true })
                    {
                        string line = r.ReadLine() ?? "";
                        string[] parts = line.Split(' ');
                        if (parts.Length == 2 && parts[0] == "VERSION" && long.TryParse(parts[1], out long hwnd) && hwnd != 0)
                        {
                            int key;
                            lock (_lock) { do key = _rnd.Next(1, int.MaxValue); while (!_issued.Add(key)); }
                            bool ok = PostMessage(new IntPtr(hwnd), WM_VERSION_CHECK, new IntPtr(key), new IntPtr(1));
                            w.Write((ok ? "OK " + key : "FAIL") + "\n");
                        }
                        else w.Write("FAIL\n");
                    }
                }
                catch { }
            }
        }

        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        private static extern bool Win32PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private static MethodInfo _xplatPost;
        private static Type _msgType;

        /// <summary>창 메시지를 그 창의 메시지 큐에 넣는다 (Mono: XplatUI.PostMessage, Windows: user32)</summary>
        internal static bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (Type.GetType("Mono.Runtime") == null)
                return Win32PostMessage(hwnd, msg, wParam, lParam);
            if (_xplatPost == null)
            {
                Assembly swf = typeof(Control).Assembly;
                Type xplat = swf.GetType("System.Windows.Forms.XplatUI", true);
                _msgType = swf.GetType("System.Windows.Forms.Msg", true);
                _xplatPost = xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { typeof(IntPtr), _msgType, typeof(IntPtr), typeof(IntPtr) }, null)
                    ?? throw new MissingMethodException("System.Windows.Forms.XplatUI", "PostMessage");
            }
            object r = _xplatPost.Invoke(null, new object[] { hwnd, Enum.ToObject(_msgType, msg), wParam, lParam });
            return !(r is bool b) || b;
        }
    }
}
