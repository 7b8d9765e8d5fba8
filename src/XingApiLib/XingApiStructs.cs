/*
 * Declares the native message structures and window message numbers for the Xing API, so packets
 * passed as pointers can be marshaled into managed structs. Each struct uses sequential layout
 * with Pack = 1, so fields sit back to back with no padding and each ByValTStr string takes its
 * SizeConst characters inline. XM supplies the message IDs, offset from BASE, and the data-mode
 * codes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace XingApiLib
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LINKDATA_RECV_MSG
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sLinkName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string sLinkData;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string sFiller;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MSG_PACKET
    {
        public int nRequestID;
        public int nIsSystemError;
        /// <summary>
        /// With Pack = 1, szMsgCode spans offsets 8 to 13, so nMsgDataLength starts at 14 rather
        /// than at a padded 16.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string szMsgCode;
        public int nMsgDataLength;
        /// <summary>
        /// Only the pointer value is marshaled, so the bytes it refers to must be read separately.
        /// </summary>
        public IntPtr lpMsgData;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RECV_PACKET
    {
        public int nRequestID;
        public int nDataLength;
        public int nTotalBufSize;
        public int nElapsedTime;
        public int nDataMode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string szTrCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1)]
        public string szContinue;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
        public string szContinueKey;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string szUserData;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string szBlockName;
        public IntPtr lpData;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RECV_REAL_PACKET
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string szTrCode;
        public int nKeyLength;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string szKey;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string szRegKey;
        public int nDataLength;
        public IntPtr pszData;
    }

    internal static class XM
    {
        public const int WM_USER = 0x400;
        /// <summary>
        /// BASE equals WM_USER, so XM_DISCONNECT is 1025 and XM_RECEIVE_REAL_DATA_SEARCH is 1035.
        /// </summary>
        public const int BASE = 1024;

        public const int XM_DISCONNECT = (BASE + 1);
        public const int XM_RECEIVE_DATA = (BASE + 3);
        public const int XM_RECEIVE_REAL_DATA = (BASE + 4);
        public const int XM_LOGIN = (BASE + 5);
        public const int XM_TIMEOUT = (BASE + 7);
        public const int XM_RECEIVE_REAL_DATA_SEARCH = (BASE + 11);
        /// <summary>
        /// XM_RECEIVE_LINK_DATA is BASE + 8, out of numeric order with its neighbours.
        /// </summary>
        public const int XM_RECEIVE_LINK_DATA = (BASE + 8);

        public const int REQUEST_DATA = 1;
        public const int MESSAGE_DATA = 2;
        public const int SYSTEM_ERROR = 3;
        public const int RELEASE_DATA = 4;
        public const int LINK_DATA = 10;
    }
}
