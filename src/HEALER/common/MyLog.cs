using System;
using System.IO;
using System.Text;

namespace HEALER
{
    // 파일 로그: C:\Healer\Log\{종류}_yyyyMMdd.log (매매 / 서버통신 / 주문연동진단 / 유진주문)
    public static class MyLog
    {
        private static readonly string LogDir = LocalPath.Map(@"C:\Healer\Log");
        private static readonly object _lock = new object();

        public static void AddLogMM(string txt) { Write("mm", txt); }           // 매매 로그
        public static void WriteNetLog(string txt) { Write("net", txt); }       // HEALER 서버 통신
        public static void WriteLinkDiag(string txt) { Write("link", txt); }    // 주문 송신/응답 상관 진단
        public static void WriteYujinOrder(string txt) { Write("yujin", txt); } // 유진 주문

        internal static void Write(string kind, string txt)
        {
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(LogDir);
                    string file = Path.Combine(LogDir, kind + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                    File.AppendAllText(file, DateTime.Now.ToString("HH:mm:ss.fff") + " " + txt + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // 로그 실패가 매매를 멈추게 하지 않는다
            }
        }
    }
}
