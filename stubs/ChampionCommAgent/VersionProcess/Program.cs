// 대역(stand-in): 유진 Champion OpenAPI 의 버전처리 프로그램 ChampionOpenAPIVersionProcess.exe.
// 실제 프로그램은 "/창핸들" 인자로 실행되어 모듈을 패치한 뒤 그 창에 WM 7422(wParam = 버전처리 키, lParam = 1 성공)를 보낸다.
// 다른 프로세스에서 Mono 창으로 메시지를 보낼 수 없으므로, 이 대역은 에이전트 대역(AxInterop.ChampionCommAgentLib)이
// 부모 프로세스 안에 열어 둔 127.0.0.1 포트(환경변수 CHAMPION_STANDIN_VERSION_PORT, 부모에게서 물려받음)에
// "VERSION <창핸들>" 을 보내고, 메시지는 에이전트 대역이 그 창에 보낸다.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ChampionOpenAPIVersionProcess
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0].Trim() : "";
            if (!arg.StartsWith("/") || !long.TryParse(arg.Substring(1), out long hwnd) || hwnd == 0)
            {
                Console.Error.WriteLine("사용법: ChampionOpenAPIVersionProcess.exe /<창핸들>");
                return 2;
            }
            if (!int.TryParse(Environment.GetEnvironmentVariable("CHAMPION_STANDIN_VERSION_PORT") ?? "", out int port))
            {
                Console.Error.WriteLine("[버전처리 대역] 에이전트 대역을 찾을 수 없음 (CHAMPION_STANDIN_VERSION_PORT 없음)");
                return 3;
            }
            try
            {
                using (var c = new TcpClient("127.0.0.1", port))
                using (var s = c.GetStream())
                using (var w = new StreamWriter(s, new UTF8Encoding(false)) { AutoFlush = true })
                using (var r = new StreamReader(s, Encoding.UTF8))
                {
                    w.Write("VERSION " + hwnd + "\n");
                    string reply = r.ReadLine() ?? "";
                    return reply.StartsWith("OK") ? 0 : 1;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[버전처리 대역] " + ex.Message);
                return 1;
            }
        }
    }
}
