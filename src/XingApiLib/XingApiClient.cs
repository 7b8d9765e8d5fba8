/*
 * Wraps the native xingAPI.dll library so managed code can connect, log in, send TR requests and
 * receive responses and real-time data as .NET events. NativeMethods declares the stdcall entry
 * points, and XingApiClient owns a hidden NativeWindow whose handle is given to the DLL. The DLL
 * reports login results, TR data, messages, timeouts, real-time packets and disconnects as window
 * messages, and MsgWindow.WndProc turns each one into an event, copying packet bytes into the
 * EventArgs. Most DLL calls go through MsgWindow.SafeInvoke, which runs them on the window's
 * thread. BlockParser maps the received byte buffers onto sequential structs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace XingApiLib
{
    // =========================================================================
    //  1. NativeMethods
    //     - xingAPI.dll PInvoke 시그니처, 모두 STDCALL
    // =========================================================================
    internal static class NativeMethods
    {
        private const string DLL = "xingAPI.dll";

        // x32 프로세스에서 C:\LS_SEC\xingAPI 경로를 잡아주는 Win32 API 
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// The static constructor runs once, before the first member of NativeMethods is used, so
        /// the search directory is set before xingAPI.dll is loaded by the first P/Invoke. If the
        /// folder does not exist, the default DLL search order is left unchanged.
        /// </summary>
        static NativeMethods()
        {
            if (Directory.Exists(HEALER.LocalPath.Map(@"C:\LS_SEC\xingAPI")))
                SetDllDirectory(HEALER.LocalPath.Map(@"C:\LS_SEC\xingAPI"));
        }

        // ETK_Connect - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_Connect(IntPtr hWnd, string szIP, int nPort, int nStartMsgID, int nTimeOut, int nSendMaxPacket);

        // ETK_IsConnected
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool ETK_IsConnected();

        // ETK_Disconnect
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool ETK_Disconnect();

        // ETK_Login - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_Login(IntPtr hWnd, string szID, string szPwd, string szCertPwd, int nType, bool bShowErrDlg);

        // ETK_Request - CharSet.Ansi (TR코드/연속키 ANSI)
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ETK_Request(IntPtr hWnd, string szTrCode, IntPtr pData,
                                             int nDataSize, bool bNext,
                                             string szContinueKey, int nTimeOut);

        // ETK_ReleaseRequestData
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ETK_ReleaseRequestData(int nRequestID);

        // ETK_ReleaseMessageData
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ETK_ReleaseMessageData(IntPtr lpData);

        // ETK_AdviseRealData - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_AdviseRealData(IntPtr hWnd, string szTrCode, string szData, int nDataLen);

        // ETK_UnadviseRealData - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_UnadviseRealData(IntPtr hWnd, string szTrCode, string szData, int nDataLen);

        // ETK_UnadviseWindow
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool ETK_UnadviseWindow(IntPtr hWnd);

        // ETK_GetAccountListCount
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ETK_GetAccountListCount();

        // ETK_GetAccountList - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_GetAccountList(int nIndex, StringBuilder szAcc, int nSize);

        // ETK_GetLastError
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ETK_GetLastError();

        // ETK_GetErrorMessage - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ETK_GetErrorMessage(int nErrCode, StringBuilder szMsg, int nSize);

        // ETK_GetAccountName - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_GetAccountName(string szAccNo, StringBuilder szName, int nSize);

        // ETK_GetAcctDetailName - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_GetAcctDetailName(string szAccNo, StringBuilder szDetailName, int nSize);

        // ETK_GetAcctNickname - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern bool ETK_GetAcctNickname(string szAccNo, StringBuilder szNickname, int nSize);

        // ETK_GetETKMedia - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void ETK_GetETKMedia(StringBuilder szMedia);

        // ETK_SetMainWnd
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "_ETK_SetMainWnd@4")]
        public static extern void ETK_SetMainWnd(IntPtr hWnd);

        // ETK_RequestService - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ETK_RequestService(IntPtr hWnd, string szCode, string szData);

        // ETK_RequestService (Raw / 포인터 타입) - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "ETK_RequestService")]
        public static extern int ETK_RequestServiceRaw(IntPtr hWnd, string szCode, IntPtr pData);

        // ETK_RequestLinkToHTS - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ETK_RequestLinkToHTS(IntPtr hWnd, string szLinkKey, string szData, string szFiller);

        // ETK_Decompress - CharSet.Ansi
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ETK_Decompress(byte[] pszSrc, byte[] pszDest, int nSrcLen);

        // ADLINK 수신 Advise / Unadvise
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ETK_AdviseLinkFromHTS(IntPtr hWnd);

        /// <summary>
        /// Counterpart of ETK_AdviseLinkFromHTS; it stops link messages for the given window
        /// handle.
        /// </summary>
        [DllImport("xingAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ETK_UnAdviseLinkFromHTS(IntPtr hWnd);
    }


    // =========================================================================
    //  2. 이벤트 EventArgs
    // =========================================================================
    public class LoginEventArgs : EventArgs
    {
        /// <summary>
        /// The code and message are the ANSI strings that WndProc reads from WParam and LParam of
        /// the login message. Each is "" when its pointer was null.
        /// </summary>
        public string Code { get; }
        public string Message { get; }

        public LoginEventArgs(string code, string msg) { Code = code; Message = msg; }
        /// <summary>
        /// The comparison is an exact string match, so an empty or padded code counts as failure.
        /// </summary>
        public bool IsSuccess => Code == "0000";
    }

    public class ReceiveDataEventArgs : EventArgs
    {
        public RECV_PACKET Packet { get; }
        public byte[] RawData { get; }

        /// <summary>
        /// The bytes are copied out at once because lpData points into DLL memory, which is
        /// released later through ETK_ReleaseRequestData. Handlers that keep RawData therefore do
        /// not depend on that pointer. A null pointer or a zero or negative length gives an empty
        /// array, never null.
        /// </summary>
        public ReceiveDataEventArgs(RECV_PACKET pkt)
        {
            Packet = pkt;
            if (pkt.lpData != IntPtr.Zero && pkt.nDataLength > 0)
            {
                RawData = new byte[pkt.nDataLength];
                Marshal.Copy(pkt.lpData, RawData, 0, pkt.nDataLength);
            }
            else
            {
                RawData = Array.Empty<byte>();
            }
        }
    }

    public class ReceiveRealDataEventArgs : EventArgs
    {
        public RECV_REAL_PACKET Packet { get; }
        public byte[] RawData { get; }

        /// <summary>
        /// Real-time packets are copied the same way. A null pszData or a non-positive length
        /// yields an empty, non-null array.
        /// </summary>
        public ReceiveRealDataEventArgs(RECV_REAL_PACKET pkt)
        {
            Packet = pkt;
            if (pkt.pszData != IntPtr.Zero && pkt.nDataLength > 0)
            {
                RawData = new byte[pkt.nDataLength];
                Marshal.Copy(pkt.pszData, RawData, 0, pkt.nDataLength);
            }
            else
            {
                RawData = Array.Empty<byte>();
            }
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public int RequestID { get; }
        public string MsgCode { get; }
        public string Message { get; }
        public bool IsError { get; }

        /// <summary>
        /// Both strings are copied while the packet memory is still valid, because
        /// HandleReceiveData builds these args before it calls ETK_ReleaseMessageData. A null code
        /// or a null message pointer becomes "", and the text is read as nMsgDataLength ANSI
        /// characters and then trimmed.
        /// </summary>
        public MessageEventArgs(MSG_PACKET pkt, bool isError)
        {
            RequestID = pkt.nRequestID;
            MsgCode = pkt.szMsgCode?.Trim() ?? "";
            Message = pkt.lpMsgData != IntPtr.Zero
                ? Marshal.PtrToStringAnsi(pkt.lpMsgData, pkt.nMsgDataLength)?.Trim() ?? ""
                : "";
            IsError = isError;
        }
    }

    // =========================================================================
    //  3. BlockParser
    // =========================================================================
    public static class BlockParser
    {
        /// <summary>
        /// Copies exactly Marshal.SizeOf&lt;T&gt;() bytes starting at offset into a temporary
        /// unmanaged buffer and marshals them into T. raw must hold at least offset + size bytes,
        /// or Marshal.Copy throws. The buffer is freed in finally even when marshalling fails.
        /// </summary>
        public static T Parse<T>(byte[] raw, int offset = 0) where T : struct
        {
            int size = Marshal.SizeOf<T>();
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(raw, offset, ptr, size);
                return Marshal.PtrToStructure<T>(ptr);
            }
            finally { Marshal.FreeHGlobal(ptr); }
        }

        public static T[] ParseArray<T>(byte[] raw, int offset = 0) where T : struct
        {
            int size = Marshal.SizeOf<T>();
            // Integer division drops any trailing partial record. For example, a 250-byte buffer
            // with offset 0 and a 24-byte struct gives 10 records, and the last 10 bytes are
            // ignored.
            int count = (raw.Length - offset) / size;
            var arr = new T[count];

            // A single scratch buffer of one record's size is reused for every element, so only
            // one allocation is made per call.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                for (int i = 0; i < count; i++)
                {
                    Marshal.Copy(raw, offset + i * size, ptr, size);
                    arr[i] = Marshal.PtrToStructure<T>(ptr);
                }
            }
            finally { Marshal.FreeHGlobal(ptr); }

            return arr;
        }
    }

    // =========================================================================
    //  4. XingApiClient - Hidden Window 있는 버전
    //     API 호출을 STA UI 스레드로 Marshal (PostMessage 사용), 로그인/수신은 창 메시지로 처리
    // =========================================================================
    public class XingApiClient : IDisposable
    {
        // 숨김 창
        private MsgWindow _window;
        // 창이 돌아가는 전용 STA 스레드 
        private Thread _uiThread;
        /// <summary>
        /// Set only when the constructor starts its own thread. Dispose uses it to decide whether
        /// to call Application.ExitThread and join the thread.
        /// </summary>
        private bool _ownLoop;          // 창 전용 스레드의 메시지 루프 (Windows)
        /// <summary>
        /// Makes Dispose idempotent, so an explicit call followed by the finalizer tears down only
        /// once.
        /// </summary>
        private bool _disposed;

        // SafeInvoke 타임아웃 시 반환되는 취소값
        public const int REQ_CANCELLED = -999;

        // 모든 NativeMethods 호출은 아래 패턴으로 STA 스레드에서 실행:
        //   return _window.SafeInvoke(() => NativeMethods.ETK_xxx(...));
        //
        //   - 내부 스레드라면 바로 실행(Invoke 안함)
        //   - 그 외 호출 : 작업을 큐에 넣고 창에 메시지를 보낸 뒤 결과를 돌려받음

        // ---- 이벤트 ----
        public event EventHandler<LoginEventArgs> OnLogin;
        /// <summary>
        /// Every event is raised from MsgWindow's message handling on the window thread.
        /// Long-running handlers therefore delay both queued SafeInvoke work and further DLL
        /// messages.
        /// </summary>
        public event EventHandler<ReceiveDataEventArgs> OnReceiveData;
        public event EventHandler<ReceiveRealDataEventArgs> OnReceiveRealData;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler OnDisconnected;
        /// <summary>
        /// The int argument is the request ID that the DLL reported as timed out.
        /// </summary>
        public event EventHandler<int> OnTimeout;
        /// <summary>
        /// The int argument is the request ID whose data was just released, or whose release was
        /// skipped because a timeout had already released it.
        /// </summary>
        public event EventHandler<int> OnReleaseData;
        public event EventHandler<LINKDATA_RECV_MSG> OnReceiveLinkData;



        // ======================================================================
        //  생성자 / Dispose
        // ======================================================================
        public XingApiClient()
        {
            // Mono: 모든 스레드가 X 연결 하나를 함께 쓰므로 메시지 루프를 하나 더 돌리면 UI 스레드가 기다리는 X 이벤트를 가져간다.
            // 숨김 창은 클라이언트를 만드는 스레드(프로그램의 UI 스레드)에 만들고, 그 스레드의 호출은 SafeInvoke 가 바로 실행한다
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Under Mono no extra thread is started. The window belongs to the constructing
                // thread, calls from that thread run inline, and calls from other threads complete
                // only while that thread keeps pumping messages.
                _uiThread = Thread.CurrentThread;
                _window = new MsgWindow(this);
                return;
            }

            // UI 스레드 띄우고 창 생성될 때까지 대기
            var ready = new ManualResetEventSlim(false);

            // The window is created inside the new thread, so its handle belongs to that thread
            // and Application.Run pumps its messages.
            _uiThread = new Thread(() =>
            {
                _window = new MsgWindow(this);
                // The signal is set only after the handle exists, so the constructor cannot return
                // while _window is still null.
                ready.Set();
                // Application.Run with no form keeps pumping until Dispose calls
                // Application.ExitThread on this thread.
                Application.Run(); // Application.ExitThread()로 종료
            });

            _ownLoop = true;
            // The thread is STA, and it is a background thread so it does not keep the process
            // alive if Dispose is never called.
            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.IsBackground = true;
            _uiThread.Start();

            // Blocks with no timeout until the window exists, so every API method can use
            // _window.Handle right away.
            ready.Wait();
        }

        // ======================================================================
        //  API 메서드 — SafeInvoke 로 STA 스레드를 보장
        // ======================================================================

        public bool Connect(string ip = "demo.ebestsec.co.kr", int port = 20001, int timeoutMs = 10000)
        {
            // ETK_SetMainWnd is called before ETK_Connect on the window thread, and XM.BASE is
            // passed as the start message ID for the messages the DLL posts here. With no
            // cancelled value, a SafeInvoke timeout returns false.
            return _window.SafeInvoke(() =>
            {
                // 숨김 창 핸들을 DLL 의 메인 창으로 지정한 뒤 접속
                NativeMethods.ETK_SetMainWnd(_window.Handle);
                return NativeMethods.ETK_Connect(_window.Handle, ip, port, XM.BASE, timeoutMs, -1);
            });
        }

        /// <summary>
        /// Runs on the caller's thread without SafeInvoke.
        /// </summary>
        public bool IsConnected()
            => NativeMethods.ETK_IsConnected();  // 상태 조회는 호출용 스레드에서 직접 호출

        public void Disconnect()
        {
            // On a SafeInvoke timeout the disconnect is abandoned silently and is never run.
            _window.SafeInvoke(() => NativeMethods.ETK_Disconnect());
        }

        /// <summary>
        /// The bool only reports whether the login call succeeded. The login result itself arrives
        /// later through the login message and the OnLogin event. A timeout returns false.
        /// </summary>
        public bool Login(string id, string pwd, string certPwd = "", int type = 0, bool showCertErrDlg = false)
        {
            return _window.SafeInvoke(() =>
                NativeMethods.ETK_Login(_window.Handle, id, pwd, certPwd, type, showCertErrDlg));
        }

        // Request - 구조체 TR
        public int Request<TIn>(string trCode, TIn inBlock, bool next = false,
                                 string continueKey = "", int timeoutSec = 30) where TIn : struct
        {
            // The struct is marshalled into an unmanaged buffer of SizeOf<TIn> bytes. The buffer
            // is freed only after SafeInvoke returns, and SafeInvokeCore either waits for a
            // started call to finish or returns without ever running it, so the DLL never sees a
            // freed pointer. The result is the DLL's request ID, or REQ_CANCELLED (-999) if the
            // window thread did not start the call within 10 seconds.
            int size = Marshal.SizeOf<TIn>();
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(inBlock, ptr, false);
                return _window.SafeInvoke(
                    () => NativeMethods.ETK_Request(_window.Handle, trCode, ptr, size,
                                                     next, continueKey, timeoutSec),
                    REQ_CANCELLED);
            }
            finally { Marshal.FreeHGlobal(ptr); }
        }

        // Request - byte[] TR
        public int Request(string trCode, byte[] inData, bool next = false,
                            string continueKey = "", int timeoutSec = 30)
        {
            // A null or empty input is replaced by one zero byte, so a valid, non-zero-sized
            // buffer is always allocated and its length (1) is passed.
            if (inData == null || inData.Length == 0)
                inData = new byte[1];

            IntPtr ptr = Marshal.AllocHGlobal(inData.Length);
            try
            {
                Marshal.Copy(inData, 0, ptr, inData.Length);
                // A null continuation key is sent as "". Timeouts return REQ_CANCELLED, as in the
                // struct overload.
                return _window.SafeInvoke(
                    () => NativeMethods.ETK_Request(_window.Handle, trCode, ptr, inData.Length,
                                                     next, continueKey ?? "", timeoutSec),
                    REQ_CANCELLED);
            }
            finally { Marshal.FreeHGlobal(ptr); }
        }

        // ETK_RequestService
        public int RequestService(string trCode, string data)
        {
            // Null code and data are sent as empty strings. A timeout returns REQ_CANCELLED.
            return _window.SafeInvoke(
                () => NativeMethods.ETK_RequestService(_window.Handle, trCode ?? "", data ?? ""),
                REQ_CANCELLED);
        }

        // ETK_RequestService (Raw / byte[] 타입 — 비XML 방식 서비스 호출)
        public int RequestServiceRaw(string trCode, byte[] data)
        {
            // Empty or null data falls back to the string overload with "" as the data.
            if (data == null || data.Length == 0)
                return RequestService(trCode, "");

            IntPtr ptr = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.Copy(data, 0, ptr, data.Length);
                // Only the pointer is passed, with no length. The DLL reads the buffer during the
                // call, and the buffer is freed after SafeInvoke returns.
                return _window.SafeInvoke(
                    () => NativeMethods.ETK_RequestServiceRaw(_window.Handle, trCode ?? "", ptr),
                    REQ_CANCELLED);
            }
            finally { Marshal.FreeHGlobal(ptr); }
        }

        // ETK_RequestLinkToHTS
        public int RequestLinkToHTS(string linkKey, string data, string filler = null)
        {
            // No cancelled value is given, so a timeout returns 0, the default for int.
            return _window.SafeInvoke(
                () => NativeMethods.ETK_RequestLinkToHTS(_window.Handle, linkKey ?? "", data ?? "", filler ?? ""));
        }

        // ETK_Decompress
        public byte[] Decompress(byte[] src, int srcLen)
        {
            // Returns null for null input or a non-positive length.
            if (src == null || srcLen <= 0) return null;

            // 항상 srcLen 만큼만 사용
            if (srcLen > src.Length) srcLen = src.Length;

            // dest 크기: srcLen*200 + 8KB 여유 (최소 2MB, 최대 32MB)
            long estimatedSize = (long)srcLen * 200 + 8192;
            // For example, srcLen 5,000 gives 1,008,192, which is raised to the 2 MiB minimum
            // (2,097,152). srcLen 100,000 gives 20,008,192 and is used as is. srcLen 200,000 gives
            // 40,008,192, which is capped at 32 MiB (33,554,432).
            byte[] dest = new byte[(int)Math.Min(33554432L, Math.Max(2097152L, estimatedSize))];

            // ETK_Decompress() 동시 호출을 전역 lock으로 직렬화
            int ret;
            // The lock is static, so decompression is serialized across every client instance. It
            // runs on the caller's thread, not through SafeInvoke.
            lock (_decompressLock)
            {
                ret = NativeMethods.ETK_Decompress(src, dest, srcLen);
            }

            // A zero or negative return means nothing was produced, and null is returned.
            if (ret <= 0) return null;

            // nDestLen을 dest 배열 크기로 클램핑
            if (ret > dest.Length) ret = dest.Length;

            // The result is a fresh array trimmed to exactly ret bytes, so callers never see the
            // unused tail of the large buffer.
            byte[] result = new byte[ret];
            Array.Copy(dest, result, ret);
            return result;
        }


        // 실시간 Advise / Unadvise
        public bool AdviseReal(string trCode, string key)
        {
            // The length is the key's byte count in Encoding.Default, not its character count. The
            // call runs directly on the caller's thread. Real-time packets then arrive as messages
            // to the hidden window and surface as OnReceiveRealData.
            int keyLen = Encoding.Default.GetByteCount(key);
            return NativeMethods.ETK_AdviseRealData(_window.Handle, trCode, key, keyLen);
        }

        public bool UnadviseReal(string trCode, string key)
        {
            // The length is computed the same way as in AdviseReal, so an unadvise must use the
            // same key string as the matching advise.
            int keyLen = Encoding.Default.GetByteCount(key);
            return NativeMethods.ETK_UnadviseRealData(_window.Handle, trCode, key, keyLen);
        }

        // 계좌 목록 가져오기
        public List<string> GetAccountList()
        {
            // A count of 0 gives an empty list. The loop runs on the caller's thread and asks the
            // DLL for each index in turn.
            int count = NativeMethods.ETK_GetAccountListCount();
            var list = new List<string>(count);
            // One 20-character buffer is reused for every account, cleared each pass, and its
            // capacity is passed as the size limit.
            var sb = new StringBuilder(20); // 계좌번호 버퍼 20바이트
            for (int i = 0; i < count; i++)
            {
                sb.Clear();
                NativeMethods.ETK_GetAccountList(i, sb, sb.Capacity);
                list.Add(sb.ToString());
            }
            return list;
        }

        public string GetAccountName(string accNo)
        {
            // The native bool result is not checked. Whatever text the buffer holds is returned
            // trimmed, which is "" if nothing was written.
            var sb = new StringBuilder(100);
            NativeMethods.ETK_GetAccountName(accNo, sb, sb.Capacity);
            return sb.ToString().Trim();
        }

        public string GetAcctDetailName(string accNo)
        {
            var sb = new StringBuilder(100);
            NativeMethods.ETK_GetAcctDetailName(accNo, sb, sb.Capacity);
            return sb.ToString().Trim();
        }

        public string GetAcctNickname(string accNo)
        {
            var sb = new StringBuilder(100);
            NativeMethods.ETK_GetAcctNickname(accNo, sb, sb.Capacity);
            return sb.ToString().Trim();
        }

        public string GetETKMedia()
        {
            // No size is passed to the DLL here. The 32-character buffer is the only bound on what
            // it writes.
            var sb = new StringBuilder(32);
            NativeMethods.ETK_GetETKMedia(sb);
            return sb.ToString().Trim();
        }

        // 에러 메시지 조회
        public string GetLastErrorMessage()
        {
            // Reads the most recent error code and formats it with its text, as "[code] message".
            int code = NativeMethods.ETK_GetLastError();
            var sb = new StringBuilder(256);
            NativeMethods.ETK_GetErrorMessage(code, sb, sb.Capacity);
            return $"[{code}] {sb}";
        }

        /// <summary>
        /// Same "[code] message" format as GetLastErrorMessage, but for a code the caller supplies.
        /// </summary>
        public string GetErrorMessage(int code)
        {
            var sb = new StringBuilder(256);
            NativeMethods.ETK_GetErrorMessage(code, sb, sb.Capacity);
            return $"[{code}] {sb}";
        }

        // ETK_AdviseLinkFromHTS / ETK_UnAdviseLinkFromHTS
        public void AdviseLinkFromHTS()
        {
            // After this call, link messages reach the hidden window and are raised as
            // OnReceiveLinkData.
            _window.SafeInvoke(() => NativeMethods.ETK_AdviseLinkFromHTS(_window.Handle));
        }

        public void UnAdviseLinkFromHTS()
        {
            _window.SafeInvoke(() => NativeMethods.ETK_UnAdviseLinkFromHTS(_window.Handle));
        }

        // ======================================================================
        //  내부 메시지 디스패치 - 메시지 루프/UI 스레드에서 호출됨
        // ======================================================================

        // Event 호출
        internal void RaiseLogin(string code, string msg)
            => OnLogin?.Invoke(this, new LoginEventArgs(code, msg));

        /// <summary>
        /// The Raise methods are called from MsgWindow's message handling on the window thread. The
        /// EventArgs constructors copy packet memory before any handler runs.
        /// </summary>
        internal void RaiseReceiveData(RECV_PACKET pkt)
            => OnReceiveData?.Invoke(this, new ReceiveDataEventArgs(pkt));

        internal void RaiseReceiveRealData(RECV_REAL_PACKET pkt)
            => OnReceiveRealData?.Invoke(this, new ReceiveRealDataEventArgs(pkt));

        internal void RaiseMessage(MSG_PACKET pkt, bool isError)
            => OnMessage?.Invoke(this, new MessageEventArgs(pkt, isError));

        internal void RaiseDisconnected()
            => OnDisconnected?.Invoke(this, EventArgs.Empty);

        internal void RaiseTimeout(int reqId)
            => OnTimeout?.Invoke(this, reqId);

        /// <summary>
        /// Raised after the release decision in HandleReceiveData, whether or not the DLL release
        /// was actually called.
        /// </summary>
        internal void RaiseReleaseData(int reqId)
            => OnReleaseData?.Invoke(this, reqId);

        // ADLINK 수신 이벤트
        internal void RaiseReceiveLinkData(LINKDATA_RECV_MSG linkMsg)
            => OnReceiveLinkData?.Invoke(this, linkMsg);

        // ======================================================================
        //  IDisposable
        // ======================================================================
        public void Dispose()
        {
            if (_disposed) return;
            // The flag is set before any teardown, so a re-entrant call or the finalizer returns
            // at once.
            _disposed = true;

            try
            {
                // Teardown runs on the window thread in this order: stop DLL messages to the
                // handle, disconnect, destroy the handle, and then end the private loop. Any
                // exception, including one from a destroyed handle, is swallowed.
                _window?.SafeInvoke(() =>
                {
                    NativeMethods.ETK_UnadviseWindow(_window.Handle);
                    NativeMethods.ETK_Disconnect();
                    _window.DestroyHandle();
                    // ExitThread makes Application.Run return on the private thread. In Mono mode
                    // _ownLoop is false, so the caller's own message loop is left running.
                    if (_ownLoop) Application.ExitThread();
                });
            }
            catch { /* 이미 핸들이 없거나 종료 중이면 무시 */ }

            // Waits at most 3 seconds for the private thread to finish before continuing.
            if (_ownLoop && _uiThread.IsAlive)
                _uiThread.Join(3000);

            // Dispose 후 DebugLog 참조 해제
            RawQuery.DebugLog = null;
            // Prevents the finalizer from calling Dispose again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer goes through the same path, and _disposed stops a second teardown.
        /// </summary>
        ~XingApiClient() => Dispose();

        // ETK_Decompress 직렬화용 전역 lock
        private static readonly object _decompressLock = new object();


        // ######################################################################
        //  내부 메시지 수신 창
        //
        //  - DLL 이 보내는 창 메시지(로그인/수신/실시간/타임아웃 등)를 받아 이벤트로 전달
        //  - SafeInvoke : 작업을 큐에 넣고 창에 메시지를 보내 창 스레드에서 실행 후 결과를 돌려받음
        //
        // ######################################################################
        private sealed class MsgWindow : NativeWindow
        {
            /// <summary>
            /// Events are raised on this owner, and its _uiThread decides whether SafeInvoke can
            /// run work inline.
            /// </summary>
            private readonly XingApiClient _owner;

            // SafeInvoke 신호용 사용자 메시지 — WM_APP + 1
            private const int WM_INVOKE = 0x8001;  // 32769

            /// <summary>
            /// PostMessage returns without waiting. SafeInvokeCore enqueues the work first and then
            /// posts, so the handler always finds the item.
            /// </summary>
            [DllImport("user32.dll")]
            private static extern bool PostMessage(IntPtr h, int msg, IntPtr w, IntPtr l);

            // _timeoutReleased 누수 방지
            //   - 진입 시 TTL(10000ms) 초과 항목을 일괄 제거
            private void PurgeTimeoutReleased()
            {
                // 대부분의 경우 비어 있으므로 즉시 종료
                if (_timeoutReleased.Count == 0) return;
                // Ages are measured as TickCount differences, which still work after the counter
                // wraps. For example, an entry stored at tick 5,000 is removed at tick 16,000,
                // because 11,000 > 10,000.
                int now = Environment.TickCount;
                // The keys are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating it throws. The list is only allocated when
                // something has expired.
                List<int> expired = null;
                foreach (var kv in _timeoutReleased)
                {
                    if (now - kv.Value > 10000)   // TTL=10s
                        (expired ?? (expired = new List<int>())).Add(kv.Key);
                }
                if (expired != null)
                    foreach (var id in expired) _timeoutReleased.Remove(id);
            }

            // SafeInvoke 작업 큐 — 창 스레드(메시지 펌프)에서만 꺼내 실행
            private readonly ConcurrentQueue<InvokeItem> _invokeQueue = new ConcurrentQueue<InvokeItem>();
            // 타임아웃으로 이미 해제한 요청번호 → 기록 시각(TickCount)
            // 이후 도착하는 WM_RELEASEDATA 에서 중복 해제하지 않도록 사용
            private readonly Dictionary<int, int> _timeoutReleased = new Dictionary<int, int>();

            /// <summary>
            /// The window is created on the calling thread with default style, so it is invisible.
            /// That thread must pump messages for SafeInvoke and the DLL messages to be handled.
            /// </summary>
            public MsgWindow(XingApiClient owner)
            {
                _owner = owner;
                CreateHandle(new CreateParams { Caption = "XingApiMsgWnd" });
            }

            // 작업 큐에 넣는 항목
            private sealed class InvokeItem
            {
                /// <summary>
                /// Work holds the queued call, and Error holds any exception it threw, which is
                /// rethrown on the waiting caller.
                /// </summary>
                public Action Work;
                public Exception Error;
                // Interlocked.CompareExchange 로 pump(실행)와 타임아웃(포기) 중 한쪽만 소유
                public int State;                 // 0=NEW(대기), 1=DONE(실행됨), 2=ABANDONED(포기함)
                /// <summary>
                /// Set by the pump when the work has finished or failed, never for an abandoned
                /// item.
                /// </summary>
                public readonly ManualResetEventSlim Done = new ManualResetEventSlim(false);
            }

            // void 버전 (부수효과만 있는 호출용)
            public void SafeInvoke(Action a) => SafeInvokeCore(a);

            // 작업 완료 or 타임아웃(pump 응답 없는 경우 10초)
            // 타임아웃으로 포기하면 false 반환
            private bool SafeInvokeCore(Action a)
            {
                // Calls from the window thread run inline, because waiting on its own message pump
                // would deadlock.
                if (Thread.CurrentThread == _owner._uiThread)
                {
                    a();
                    return true;
                }

                // One WM_INVOKE drains the whole queue, so extra posts simply find it empty.
                var item = new InvokeItem { Work = a };
                _invokeQueue.Enqueue(item);
                PostMessage(Handle, WM_INVOKE, IntPtr.Zero, IntPtr.Zero);
                // If the pump does not run the item within 10 seconds, the CompareExchange decides
                // the outcome. If the item is still NEW, the caller marks it abandoned and returns
                // false, and the item will never run. If the pump already owns it, the caller
                // waits with no limit.
                if (!item.Done.Wait(10000))
                {
                    // 아직 실행 전(0)이면 포기(2)로 표시 → pump 가 나중에 꺼내도 실행하지 않음
                    if (Interlocked.CompareExchange(ref item.State, 2, 0) == 0)
                        return false;
                    // pump 가 이미 실행을 시작했으면 완료될 때까지 기다림
                    item.Done.Wait();
                    // Exceptions from the work are rethrown on the calling thread.
                    if (item.Error != null) throw item.Error;
                    return true;
                }

                if (item.Error != null) throw item.Error;
                return true;
            }

            // 반환값 버전(응답 있는 호출용)
            public T SafeInvoke<T>(Func<T> f)
            {
                // The result is captured by the closure. After an abandoned timeout it stays
                // default(T), so bool calls return false and int calls return 0.
                T result = default;
                SafeInvokeCore(() => result = f());
                return result;
            }

            // 반환값 버전 — 타임아웃 시 cancelledValue 반환
            public T SafeInvoke<T>(Func<T> f, T cancelledValue)
            {
                // Lets callers tell a timeout apart from a real default result. For example,
                // Request returns REQ_CANCELLED instead of 0.
                T result = default;
                if (!SafeInvokeCore(() => result = f()))
                    return cancelledValue;   // 타임아웃 → 취소 sentinel
                return result;
            }

            protected override void WndProc(ref Message m)
            {
                // SafeInvoke 큐 처리
                if (m.Msg == WM_INVOKE)
                {
                    // Drains every queued item on the window thread, so one posted message serves
                    // any number of pending calls.
                    while (_invokeQueue.TryDequeue(out var item))
                    {
                        // 대기중(0)인 항목만 실행(1)으로 바꿔 실행, 포기(2)된 항목은 건너뜀
                        if (Interlocked.CompareExchange(ref item.State, 1, 0) == 0)
                        {
                            // Exceptions are stored rather than thrown, which keeps the message
                            // loop alive. Done is always set so the caller wakes up.
                            try { item.Work(); }
                            catch (Exception ex) { item.Error = ex; }
                            finally { item.Done.Set(); }
                        }
                    }
                    return;
                }
                

                switch (m.Msg)
                {
                    case XM.XM_LOGIN: // 1029 : 로그인 응답
                        // The login code and message are read as ANSI strings from WParam and
                        // LParam, and null pointers become "".
                        string loginCode = Marshal.PtrToStringAnsi(m.WParam) ?? "";
                        string loginMsg = Marshal.PtrToStringAnsi(m.LParam) ?? "";
                        _owner.RaiseLogin(loginCode, loginMsg);
                        break;

                    case XM.XM_RECEIVE_DATA: // 1027 : TR 수신 & 메시지 & 에러
                        HandleReceiveData(m);
                        break;

                    case XM.XM_RECEIVE_REAL_DATA: // 1028 : 실시간시세 수신
                        // The packet struct is read from LParam, and the event args copy the data
                        // bytes before handlers run.
                        var rp = Marshal.PtrToStructure<RECV_REAL_PACKET>(m.LParam);
                        _owner.RaiseReceiveRealData(rp);
                        break;

                    // The second real-time message raises the same event, so subscribers can only
                    // tell the two apart from the packet contents.
                    case XM.XM_RECEIVE_REAL_DATA_SEARCH:  // 1035 : 실시간 시세 수신
                        var rpd = Marshal.PtrToStructure<RECV_REAL_PACKET>(m.LParam);
                        _owner.RaiseReceiveRealData(rpd);
                        break;

                    case XM.XM_DISCONNECT: // 1025 : API 연결해제 메시지
                        _owner.RaiseDisconnected();
                        break;

                    case XM.XM_RECEIVE_LINK_DATA: // 1032 : ADLink 정보 수신
                        var linkMsg = Marshal.PtrToStructure<LINKDATA_RECV_MSG>(m.LParam);
                        _owner.RaiseReceiveLinkData(linkMsg);
                        break;

                    // Timeout 시 DLL에 release 명령
                    case XM.XM_TIMEOUT: // 1031 : TR 타임아웃
                        // The timed-out request ID arrives in LParam.
                        int reqId = (int)m.LParam;
                        // 만료 항목 정리 후 타임아웃 해제 기록
                        PurgeTimeoutReleased();
                        // The timeout time is stored after purging, overwriting any earlier entry
                        // for the same ID, so a later RELEASE_DATA for this request within 10
                        // seconds skips a second release.
                        _timeoutReleased[reqId] = Environment.TickCount;

                        // 수신 데이터 해제
                        NativeMethods.ETK_ReleaseRequestData(reqId);

                        // 대기중인 쿼리에 타임아웃 전달
                        RawQuery.DispatchTimeout(reqId);

                        // Subscribers are told only after the DLL data has been released and
                        // RawQuery.DispatchTimeout has been called.
                        _owner.RaiseTimeout(reqId);
                        break;

                    default:
                        // Messages not handled here go to NativeWindow's default processing.
                        base.WndProc(ref m);
                        break;
                }
            }

            // wParam : 수신 종류, lParam : 패킷 포인터 또는 요청번호
            private void HandleReceiveData(Message m)
            {
                // WParam selects the kind of receive, and LParam carries either the packet pointer
                // or the request ID.
                int recvType = (int)m.WParam;
                switch (recvType)
                {
                    case XM.REQUEST_DATA: // 데이터 수신
                        // The data packet is not released here. Its memory stays valid until the
                        // later RELEASE_DATA message for the same request.
                        var recvPkt = Marshal.PtrToStructure<RECV_PACKET>(m.LParam);
                        _owner.RaiseReceiveData(recvPkt);
                        break;

                    case XM.MESSAGE_DATA: // 메시지 수신 (시스템 에러 여부는 패킷 플래그)
                        // The event is raised before ETK_ReleaseMessageData, because
                        // MessageEventArgs reads the message text through the packet pointer. The
                        // system-error flag comes from the packet.
                        var errPkt = Marshal.PtrToStructure<MSG_PACKET>(m.LParam);
                        _owner.RaiseMessage(errPkt, errPkt.nIsSystemError != 0);
                        NativeMethods.ETK_ReleaseMessageData(m.LParam);
                        break;

                    case XM.SYSTEM_ERROR: // 에러 메시지 수신
                        var msgPkt = Marshal.PtrToStructure<MSG_PACKET>(m.LParam);
                        // Packets of this kind are always reported with IsError set to true.
                        _owner.RaiseMessage(msgPkt, true);
                        NativeMethods.ETK_ReleaseMessageData(m.LParam);
                        break;

                    case XM.RELEASE_DATA: // WM_RELEASEDATA
                        int reqId = (int)m.LParam;
                        // Expired entries are purged first. For example, if request 7 timed out at
                        // tick 1,000 and its RELEASE_DATA arrives at tick 3,000, Remove returns
                        // true and the release is skipped. A RELEASE_DATA arriving more than 10
                        // seconds after the timeout finds no entry and calls release.
                        PurgeTimeoutReleased();     // TTL 만료 항목 일괄 제거
                        // 타임아웃에서 이미 해제한 요청은 다시 해제하지 않음
                        if (!_timeoutReleased.Remove(reqId))
                            NativeMethods.ETK_ReleaseRequestData(reqId);
                        _owner.RaiseReleaseData(reqId);
                        break;
                }
            }
        }
    }
}
