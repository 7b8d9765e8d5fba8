// 대역(stand-in): 유진투자증권 Champion OpenAPI 의 ActiveX 컨트롤(ChampionCommAgent.ocx, ProgID CHAMPIONCOMMAGENT.ChampionCommAgentCtrl.1)을
// 감싼 AxInterop 래퍼 AxChampionCommAgentLib.AxChampionCommAgent — 여기서는 실제 OCX 를 구할 수 없다.
// YujinBroker 가 부르는 메서드와 YujinHostForm 이 연결하는 이벤트 세 개만 있다. 이름과 인자는 유진 공개 예제
// (ChampionOpenAPI C# 샘플, pyEugene)에 나오는 그대로이고, 이벤트 인자의 필드 중 YujinHostForm 이 리플렉션으로 읽는
// nEventID / sMessage 와 실시간 인자의 strRealKey·pBlock·nBlockLength 는 확인할 수 없어 정한 이름이다.
// 응답과 실시간은 모두 이 컨트롤의 UI 스레드에서(BeginInvoke) 올라온다. 조회 응답은 RequestTran 이 돌아간 뒤에 온다.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxChampionCommAgentLib
{
    /// <summary>OnGetTranData 인자 (실제: nRequestId, pBlock, nBlockLength)</summary>
    public class _DChampionCommAgentEvents_OnGetTranDataEvent
    {
        public int nRequestId;
        public string pBlock;
        public int nBlockLength;
        public _DChampionCommAgentEvents_OnGetTranDataEvent(int nRequestId, string pBlock, int nBlockLength)
        {
            this.nRequestId = nRequestId; this.pBlock = pBlock; this.nBlockLength = nBlockLength;
        }
    }

    /// <summary>OnGetRealData 인자 — nPBID(실시간 번호: 1 S01 우선호가, 21 S00 체결, 191 RSC 주문체결통보)는 유진 예제 그대로</summary>
    public class _DChampionCommAgentEvents_OnGetRealDataEvent
    {
        public short nPBID;
        public string strRealKey;
        public string pBlock;
        public int nBlockLength;
        public _DChampionCommAgentEvents_OnGetRealDataEvent(short nPBID, string strRealKey, string pBlock, int nBlockLength)
        {
            this.nPBID = nPBID; this.strRealKey = strRealKey; this.pBlock = pBlock; this.nBlockLength = nBlockLength;
        }
    }

    /// <summary>OnAgentEventHandler 인자 — YujinHostForm 이 리플렉션으로 읽는 이름(nEventID, sMessage)</summary>
    public class _DChampionCommAgentEvents_OnAgentEventHandlerEvent
    {
        public int nEventID;
        public string sMessage;
        public _DChampionCommAgentEvents_OnAgentEventHandlerEvent(int nEventID, string sMessage)
        {
            this.nEventID = nEventID; this.sMessage = sMessage;
        }
    }

    public delegate void _DChampionCommAgentEvents_OnGetTranDataEventHandler(object sender, _DChampionCommAgentEvents_OnGetTranDataEvent e);
    public delegate void _DChampionCommAgentEvents_OnGetRealDataEventHandler(object sender, _DChampionCommAgentEvents_OnGetRealDataEvent e);
    public delegate void _DChampionCommAgentEvents_OnAgentEventHandlerEventHandler(object sender, _DChampionCommAgentEvents_OnAgentEventHandlerEvent e);

    /// <summary>
    /// Derives from Control and hosts no ActiveX control, while an aximp-generated AxInterop
    /// wrapper derives from AxHost and hosts the OCX. Calls are answered inside this process
    /// through ChampionServer and VersionCheckRelay.
    /// </summary>
    public class AxChampionCommAgent : Control, ISupportInitialize
    {
        public event _DChampionCommAgentEvents_OnGetTranDataEventHandler OnGetTranData;
        public event _DChampionCommAgentEvents_OnGetRealDataEventHandler OnGetRealData;
        public event _DChampionCommAgentEvents_OnAgentEventHandlerEventHandler OnAgentEventHandler;

        private string _lastErr = "";
        private bool _loggedIn;
        private string _userId = "";
        private int _nextRqId;
        private readonly Dictionary<int, Dictionary<string, string>> _inputs = new Dictionary<int, Dictionary<string, string>>();
        private TranReply _curTran;        // OnGetTranData 처리 중인 응답
        private RealPacket _curReal;       // OnGetRealData 처리 중인 실시간
        internal readonly Dictionary<int, HashSet<string>> Reals = new Dictionary<int, HashSet<string>>();

        public AxChampionCommAgent()
        {
            VersionCheckRelay.EnsureStarted();
            ChampionServer.Attach(this);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        internal bool LoggedIn => _loggedIn;
        internal string UserId => _userId;

        protected override void Dispose(bool disposing)
        {
            if (disposing) { AllUnRegisterReal(); ChampionServer.Detach(this); }
            base.Dispose(disposing);
        }

        // ───────────────── 로그인 / 시스템 ─────────────────

        /// <summary>OpenAPI 설치 경로 — 대역은 이 어셈블리가 있는 폴더(버전처리 프로그램 대역이 옆에 있다)</summary>
        public string GetApiAgentModulePath()
        {
            var asm = typeof(AxChampionCommAgent).Assembly;
            string path = asm.Location;
            try { path = new Uri(asm.CodeBase).LocalPath; } catch { }     // 섀도 복사된 경우에도 원래 폴더
            return Path.GetDirectoryName(path);
        }

        /// <summary>로그인. nVersionCheck = 버전처리 메시지(7422)의 wParam. 0 = 성공</summary>
        public int CommLogin(int nVersionCheck, string strUserID, string strPwd, string strCertPwd)
        {
            // Any non-blank ID with a non-empty password logs in. No credential or certificate
            // check is made, and strCertPwd is never read. The real agent authenticates the login
            // remotely.
            if (!VersionCheckRelay.IsIssued(nVersionCheck)) return Fail(-8, "버전처리가 되지 않았습니다.");
            if (string.IsNullOrWhiteSpace(strUserID)) return Fail(-7, "사용자 ID 를 입력하세요.");
            if (string.IsNullOrEmpty(strPwd)) return Fail(-7, "비밀번호를 입력하세요.");
            _loggedIn = true;
            _userId = strUserID.Trim();
            _lastErr = "";
            Post(() => OnAgentEventHandler?.Invoke(this, new _DChampionCommAgentEvents_OnAgentEventHandlerEvent(1, "로그인 완료 (" + _userId + ")")));
            return 0;
        }

        public int CommLogout(string strUserID)
        {
            AllUnRegisterReal();
            _loggedIn = false;
            return 1;
        }

        /// <summary>OpenAPI 사용 계좌번호들 (';' 구분)</summary>
        public string GetAccInfo()
        {
            return _loggedIn ? ChampionServer.AccountNo + ";" : "";
        }

        public string GetLastErrMsg() { return _lastErr; }

        /// <summary>표준코드(KR7…, 12자리) 또는 "A"+단축코드 → 단축코드 6자리</summary>
        public string GetShCode(string strExpCode)
        {
            return ChampionServer.ShortCode(strExpCode);
        }

        private int Fail(int code, string msg) { _lastErr = msg; return code; }

        // ───────────────── TR 조회 ─────────────────

        public int CreateRequestID()
        {
            int id = ++_nextRqId;
            _inputs[id] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            return id;
        }

        /// <summary>입력 항목 설정. 1 = 성공</summary>
        public int SetTranInputData(int nRqId, string strTrCode, string strRecName, string strItem, string strValue)
        {
            if (!_inputs.TryGetValue(nRqId, out var d)) return Fail(-21, "존재하지 않는 조회 ID 입니다.");
            d[strItem ?? ""] = strValue ?? "";
            return 1;
        }

        /// <summary>조회 요청. 1 이상 = 요청 보냄(응답은 OnGetTranData), 음수 = 실패(GetLastErrMsg)</summary>
        public int RequestTran(int nRqId, string strTrCode, string strNextKey, int nRequestCount)
        {
            if (!_loggedIn) return Fail(-2, "통신 미연결 상태입니다.");
            if (!_inputs.TryGetValue(nRqId, out var input)) return Fail(-21, "존재하지 않는 조회 ID 입니다.");
            if (!ChampionServer.KnowsTran(strTrCode)) return Fail(-21, "지원하지 않는 TR 입니다: " + strTrCode);
            string tr = strTrCode, next = strNextKey ?? "";
            var copy = new Dictionary<string, string>(input, StringComparer.OrdinalIgnoreCase);
            // 서버 처리와 응답은 이 호출이 돌아간 뒤에 — 주문이 만드는 실시간 통보는 응답 뒤로 줄을 선다
            Post(() =>
            {
                TranReply r;
                try { r = ChampionServer.Execute(this, tr, copy, next, nRequestCount); }
                catch (Exception ex) { r = TranReply.Error(tr, "서버 처리 오류: " + ex.Message); }
                _curTran = r;
                try { OnGetTranData?.Invoke(this, new _DChampionCommAgentEvents_OnGetTranDataEvent(nRqId, "", r.Length)); }
                finally { _curTran = null; }
            });
            return nRqId;
        }

        /// <summary>수신 옵션: 0 TR코드, 1 연속구분(6·7 다음있음), 2 연속키, 4 응답메시지, 5 부가메시지, 7 에러여부("1" 에러)</summary>
        public string GetCommRecvOptionValue(int nOptionType)
        {
            var r = _curTran;
            if (r == null) return "";
            switch (nOptionType)
            {
                case 0: return r.TrCode;
                case 1: return r.NextGb;
                case 2: return r.NextKey;
                case 4: return r.Msg;
                case 5: return r.SubMsg;
                case 7: return r.IsError ? "1" : "0";
                default: return "";
            }
        }

        public int GetTranOutputRowCnt(string strTrCode, string strRecName)
        {
            var r = _curTran;
            if (r == null) return 0;
            return string.Equals(strRecName, "OutRec2", StringComparison.OrdinalIgnoreCase) ? r.Multi.Count : (r.IsError ? 0 : 1);
        }

        public string GetTranOutputData(string strTrCode, string strRecName, string strItemName, int nRow)
        {
            var r = _curTran;
            if (r == null) return "";
            Dictionary<string, string> rec;
            if (string.Equals(strRecName, "OutRec2", StringComparison.OrdinalIgnoreCase))
            {
                if (nRow < 0 || nRow >= r.Multi.Count) return "";
                rec = r.Multi[nRow];
            }
            else rec = r.Single;
            return rec.TryGetValue((strItemName ?? "").Trim(), out var v) ? v : "";
        }

        public void ReleaseRqId(int nRqId) { _inputs.Remove(nRqId); }

        // ───────────────── 실시간 ─────────────────

        /// <summary>실시간 등록. nRealType: 1 S01 우선호가, 21 S00 체결(키 = 종목코드), 191 RSC 주문체결통보(키 = 사용자ID 대문자). 0 = 성공</summary>
        public int RegisterReal(int nRealType, string strRealKey)
        {
            if (!_loggedIn) return Fail(-99, "로그인 전입니다.");
            string key = nRealType == 191 ? (strRealKey ?? "").Trim() : ChampionServer.ShortCode(strRealKey);
            if (nRealType == 191 && !string.Equals(key, _userId.ToUpperInvariant(), StringComparison.Ordinal))
                return Fail(-1, "주문체결통보 설정시 본인 ID가 아닙니다.");
            if (nRealType != 191 && ChampionServer.FindStock(key) == null) return Fail(-1, "종목코드를 확인하세요: " + strRealKey);
            lock (Reals)
            {
                if (!Reals.TryGetValue(nRealType, out var set)) Reals[nRealType] = set = new HashSet<string>();
                if (!set.Add(key)) return 0;
            }
            if (nRealType != 191) ChampionServer.Watch(this, key);
            return 0;
        }

        public int UnRegisterReal(int nRealType, string strRealKey)
        {
            string key = nRealType == 191 ? (strRealKey ?? "").Trim() : ChampionServer.ShortCode(strRealKey);
            bool removed;
            lock (Reals) removed = Reals.TryGetValue(nRealType, out var set) && set.Remove(key);
            if (removed && nRealType != 191) ChampionServer.Unwatch(this, key);
            return 0;
        }

        public int AllUnRegisterReal()
        {
            var all = new List<KeyValuePair<int, string>>();
            lock (Reals)
            {
                foreach (var kv in Reals) foreach (var k in kv.Value) all.Add(new KeyValuePair<int, string>(kv.Key, k));
            }
            foreach (var kv in all) UnRegisterReal(kv.Key, kv.Value);
            return 0;
        }

        public string GetRealOutputData(short nPBID, string strItemName)
        {
            var p = _curReal;
            if (p == null || p.Pbid != nPBID) return "";
            return p.Items.TryGetValue((strItemName ?? "").Trim(), out var v) ? v : "";
        }

        internal bool Subscribed(int realType, string key)
        {
            lock (Reals) return Reals.TryGetValue(realType, out var set) && set.Contains(key);
        }

        /// <summary>서버 대역이 실시간 한 건을 이 컨트롤의 UI 스레드로 보낸다</summary>
        internal void PostReal(RealPacket p)
        {
            Post(() =>
            {
                if (!_loggedIn) return;
                _curReal = p;
                try { OnGetRealData?.Invoke(this, new _DChampionCommAgentEvents_OnGetRealDataEvent(p.Pbid, p.Key, "", p.Length)); }
                finally { _curReal = null; }
            });
        }

        private void Post(Action a)
        {
            if (IsDisposed || !IsHandleCreated) return;
            try { BeginInvoke(a); } catch (InvalidOperationException) { }     // ObjectDisposedException 포함
        }
    }
}
