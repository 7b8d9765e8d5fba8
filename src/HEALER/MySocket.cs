/*
 * Keeps a process-wide, static mirror of server-side data: bookmarks, FM entries, chart lines,
 * themes, finance and reason reports. It also holds the calls that read or change that data over
 * one shared HealerClient. ConnectHealerServer connects and logs in, fills every cache through
 * LoadFromServer, starts the receive thread and raises ServerDataLoaded. After that, NOTIFY
 * messages routed by the static constructor patch the caches in place and raise OnLineNotify or
 * OnFmChanged. A SERVER_REBOOT message starts a background loop that repeats the connect, login
 * and full load. Write methods send a request and then mirror the change locally, and each mutable
 * cache has its own lock object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using HEALER;
using System.Threading;

namespace HEALER
{
    /// <summary>
    /// Every member is static, so the caches, the login ids and the line-editing DataTable are
    /// shared by all callers in the process.
    /// </summary>
    public class MySocket
    {
        // 서버 주소는 설정(환경변수 HEALER_SERVER_HOST / HEALER_SERVER_PORT), 없으면 적힌 값
        private static readonly string HEALER_SERVER_IP = Environment.GetEnvironmentVariable("HEALER_SERVER_HOST") ?? "203.0.113.10";
        /// <summary>
        /// int.TryParse returns false for a null string as well as for non-numeric text, so an
        /// unset variable and an invalid value both fall back to the literal port.
        /// </summary>
        private static readonly int HEALER_SERVER_PORT = int.TryParse(Environment.GetEnvironmentVariable("HEALER_SERVER_PORT"), out int port) ? port : 39180;

        // ── BIN 레코드 사이즈 ──
        // 북마크부모 52 · 북마크자식 22 · FM 130 · JM 113 · 사선 66 · 예외주제 64 · 일봉 46
        private const int REC_BOOKMARK_PARENT = 52;
        private const int REC_BOOKMARK_CHILD = 22;
        private const int REC_FM = 130;
        private const int REC_JONGMOK = 113;
        private const int REC_LINE = 66;
        private const int REC_THEMA = 64;
        private const int REC_THEMAJM = 1017;
        private const int REC_DAY = 46;
        private const int REC_FINANCE = 216;  // 재무정보

        /// <summary>
        /// The one client that every request, login and notification in this class goes through.
        /// The setter is private and nothing here assigns it again, so the handlers attached in the
        /// static constructor stay attached across disconnects and reconnects.
        /// </summary>
        public static HealerClient Server { get; private set; } = new HealerClient();

        /// <summary>
        /// Set while the reboot reconnect loop owns the connection. The reboot handler reads it to
        /// ignore a second SERVER_REBOOT, the disconnect handler reads it to swallow disconnect
        /// notices, and the background loop uses it as its continue condition. It is volatile
        /// because the loop runs on a thread-pool thread while the handlers run on the thread that
        /// raises the client's events.
        /// </summary>
        private static volatile bool _rebootReconnecting = false;

        // ============================================================
        // 서버 데이터 캐시 (로그인 후 자동 로드)
        // ============================================================

        // 북마크
        public static List<SBookmarkParent> ServerBookmarkParents { get; private set; } = new List<SBookmarkParent>();
        /// <summary>
        /// Both bookmark lists are replaced whole by their loaders without a lock, and no
        /// notification handler in this class patches them.
        /// </summary>
        public static List<SBookmarkChild> ServerBookmarkChildren { get; private set; } = new List<SBookmarkChild>();

        // FM
        public static List<SFmInfo> ServerFm { get; private set; } = new List<SFmInfo>();
        /// <summary>
        /// Guards ServerFm for the incremental changes made by HandleNotifyFm and SaveFmToServer.
        /// LoadFmFromServer swaps the list reference without taking this lock.
        /// </summary>
        public static readonly object LockFm = new object();

        // Line (그룹별 × 종목별)
        public static List<SLineInfo> ServerLine { get; private set; } = new List<SLineInfo>();
        /// <summary>
        /// Guards ServerLine, which holds horizontal lines (linetype 0) and diagonals (linetype 1)
        /// together. Every add, remove and patch in this class takes it, and readers such as
        /// GetDiagonals and GetLineGroupShcode iterate inside it.
        /// </summary>
        public static readonly object LockLine = new object();

        // 서버 라인 변경 알림 이벤트 (groupid, shcode) — subscriber 가 자신의 shcode 와 매칭 시 재로드
        public static event Action<int, string> OnLineNotify;

        // Thema
        public static List<SThemaInfo> ServerThema { get; private set; } = new List<SThemaInfo>();

        // ThemaJm 캐시 (그룹별 바구니 종목)
        private static Dictionary<int, List<SThemaJmInfo>> _themaJmCache = new Dictionary<int, List<SThemaJmInfo>>();
        /// <summary>
        /// Reverse index of _themaJmCache: LoadThemaJmFromServer rebuilds both in the same pass,
        /// and HandleNotifyThema clears both together, so they stay in step.
        /// </summary>
        private static Dictionary<string, List<int>> _shcodeToThemaIds = new Dictionary<string, List<int>>(); // shcode → themaid 목록
        /// <summary>
        /// Guards both theme dictionaries. The loaders fetch from the server outside this lock, so
        /// readers are blocked only while the dictionaries are rebuilt.
        /// </summary>
        private static readonly object LockThema = new object();

        // ============================================================
        // 서버 연결 끊김 알림 이벤트
        // ============================================================
        public static event Action<string> OnServerDisconnected;
        // reason 연관과제부문 전체 캐시
        public static Dictionary<DateTime, string> ReasonReportDic { get; set; } = new Dictionary<DateTime, string>();
        private static string userid { get; set; } = "-1";
        /// <summary>
        /// Both ids hold -1 until a login succeeds, and then take the client's values in
        /// ConnectHealerServer and in the reboot loop. useridint keys the bookmark and scenario
        /// loads, and groupid keys the line load.
        /// </summary>
        private static int useridint { get; set; } = -1;
        private static int groupid { get; set; } = -1;

        // Finance 캐시
        private static readonly object LockFinance = new object();
        /// <summary>
        /// Maps a trimmed shcode to all of its finance records. LoadFinanceFromServer builds a new
        /// dictionary and swaps the reference under LockFinance instead of editing this one.
        /// </summary>
        private static Dictionary<string, List<SFinanceInfo>> _financeCache = new Dictionary<string, List<SFinanceInfo>>();

        // DataTable
        private static DataTable jminforfullTable = TableHelper.CreateJminforFullTable();
        private static DataTable jminforDateTable = TableHelper.CreateJminforDistictTable();

        // FM 변경 알림 이벤트
        public static event Action OnFmChanged;

        // 서버 데이터 로드 완료 이벤트
        public static event Action ServerDataLoaded;

        /// <summary>
        /// Runs once before the first use of any MySocket member, so the notification and
        /// disconnect handlers are attached before ConnectHealerServer can start the receive
        /// thread.
        /// </summary>
        static MySocket()
        {
            // NOTIFY 메시지 수신 핸들러 등록
            Server.OnNotify += (resp) =>
            {
                // Dispatches by command string. A command not listed here is ignored. NOTIFY_THEMA
                // and NOTIFY_THEMAJM share one handler because both only drop and reload the
                // theme-stock cache.
                if (resp.cmd == "NOTIFY_LINE") HandleNotifyLine(resp);
                else if (resp.cmd == "SERVER_REBOOT") HandleServerReboot();
                else if (resp.cmd == "NOTIFY_FM") HandleNotifyFm(resp);
                else if (resp.cmd == "NOTIFY_THEMA" || resp.cmd == "NOTIFY_THEMAJM") HandleNotifyThema(resp);
                else if (resp.cmd == "NOTIFY_REASON") HandleNotifyReason(resp);
                else if (resp.cmd == "NOTIFY_JMINFOR") HandleNotifyJminfor(resp);
            };

            // 서버 연결 끊김 핸들러
            Server.OnDisconnected += (msg) =>
            {
                // 서버 재부팅 재연결 루프 중에는 팝업/이중 Disconnect 억제
                if (_rebootReconnecting) return;
                // Outside a reboot, the message from the client is forwarded unchanged to
                // OnServerDisconnected subscribers.
                OnServerDisconnected?.Invoke(msg);
            };
        }

        // ── 서버 재부팅 알림 처리 ──
        private static void HandleServerReboot()
        {
            // A second SERVER_REBOOT that arrives while the loop runs returns here, so only one
            // reconnect loop exists at a time.
            if (_rebootReconnecting) return;
            _rebootReconnecting = true;
            Server.IsRebooting = true;
            // The flag is set before Disconnect, so any disconnect notice raised by this call is
            // swallowed by the handler in the static constructor.
            Server.Disconnect();
            // The waits and retries run on a thread-pool thread, so the notification thread
            // returns at once. The first attempt comes 180 s after the notice, then one attempt
            // every 30 s until a connect and a login both succeed. For example, a server that is
            // back after 4 minutes fails at 180 s and 210 s and is reached at about 240 s, on the
            // third attempt.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    // 서버 부팅 시간 3분(180초) 기다린 후 첫 재시도
                    Thread.Sleep(180000);
                    while (_rebootReconnecting)
                    {
                        // IsRebooting is lowered only for the attempt and raised again on either
                        // failure branch, so the client sits in its rebooting state between
                        // attempts.
                        Server.IsRebooting = false;
                        if (Server.Connect(HEALER_SERVER_IP, HEALER_SERVER_PORT, 5000))
                        {
                            if (Server.Login(GlobalValue.LoginId, GlobalValue.증권사번호))
                            {
                                // The order on success is receive thread, ids, flags cleared,
                                // FlushRebootQueue, full reload, then ServerDataLoaded. Clearing
                                // _rebootReconnecting before the reload re-enables disconnect
                                // notices and lets a later SERVER_REBOOT start a new loop.
                                Server.StartReceiveThread();
                                useridint = Server.Useridint;
                                groupid = Server.Groupid;
                                Server.IsRebooting = false;
                                _rebootReconnecting = false;
                                Server.FlushRebootQueue();
                                LoadFromServer();
                                ServerDataLoaded?.Invoke();
                                break;
                            }
                            else
                            {
                                // A connection whose login fails is dropped, so the next round
                                // starts from a fresh Connect.
                                Server.IsRebooting = true;
                                Server.Disconnect();
                            }
                        }
                        else
                        {
                            Server.IsRebooting = true;
                        }
                        // Sleeps between rounds after both failure paths. The success path leaves
                        // through break before reaching this line.
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception)
                {
                    // Any exception ends the loop for good with both flags cleared. This method
                    // makes no further reconnect attempt after that.
                    Server.IsRebooting = false;
                    _rebootReconnecting = false;
                }
            });
        }

        // ── 라인 변경 알림 처리 ──
        private static void HandleNotifyLine(HealerResponse resp)
        {
            try
            {
                if (resp.data == null) return;

                // Used only for a round trip: nested objects from the untyped message are
                // serialized back to JSON and then deserialized, so their keys land on SLineInfo's
                // typed fields.
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                var dict = resp.data as Dictionary<string, object>;
                if (dict == null) return;

                // groupid is required. A missing key throws, the catch at the end swallows it, and
                // OnLineNotify is not raised.
                int notiGroupid = Convert.ToInt32(dict["groupid"]);
                string notiShcode = dict["shcode"]?.ToString() ?? "";
                // A message without an action key is treated as SAVE. A null action value also
                // goes to the default branch, because a null string matches no case.
                string action = dict.ContainsKey("action") ? dict["action"]?.ToString()?.ToUpper() : "SAVE";

                // Every case ends with OnLineNotify below the switch, including cases that change
                // nothing, such as an UPDATE for an unknown id.
                switch (action)
                {
                    case "ADD":
                        {
                            // With no line key, null serializes to "null" and deserializes to
                            // null, so nothing is added.
                            var lineJson = ser.Serialize(dict.ContainsKey("line") ? dict["line"] : null);
                            SLineInfo addLine = ser.Deserialize<SLineInfo>(lineJson);
                            if (addLine != null)
                            {
                                lock (LockLine) { ServerLine.Add(addLine); }
                            }
                        }
                        break;

                    case "DELETE":
                        int delId = Convert.ToInt32(dict["id"]);
                        lock (LockLine)
                        {
                            // Removes by id alone, across all groups and both line types.
                            ServerLine.RemoveAll(l => l.id == delId);
                        }
                        break;

                    case "DELETE_ALL":
                        int delLinetype = Convert.ToInt32(dict["linetype"]);
                        lock (LockLine)
                        {
                            // Unlike DELETE, this removes only the lines of one linetype for the
                            // notified group and shcode. It is the local mirror of
                            // DeleteAllDiagonals and DeleteAllLines.
                            ServerLine.RemoveAll(l =>
                                l.groupid == notiGroupid && l.shcode == notiShcode && l.linetype == delLinetype);
                        }
                        break;

                    case "UPDATE":
                        {
                            var lineJson = ser.Serialize(dict.ContainsKey("line") ? dict["line"] : null);
                            SLineInfo updLine = ser.Deserialize<SLineInfo>(lineJson);
                            if (updLine != null)
                            {
                                lock (LockLine)
                                {
                                    // Patches the entry in place and keeps its id, groupid and
                                    // shcode. An id missing from the cache is not added.
                                    var existing = ServerLine.Find(l => l.id == updLine.id);
                                    if (existing != null)
                                    {
                                        existing.value = updLine.value;
                                        existing.joogi = updLine.joogi;
                                        existing.linetype = updLine.linetype;
                                        existing.date1 = updLine.date1;
                                        existing.price1 = updLine.price1;
                                        existing.date2 = updLine.date2;
                                        existing.price2 = updLine.price2;
                                        existing.color = updLine.color;
                                        existing.thickness = updLine.thickness;
                                    }
                                }
                            }
                        }
                        break;

                    default: // SAVE
                        {
                            var linesJson = ser.Serialize(dict.ContainsKey("lines") ? dict["lines"] : null);
                            // SAVE replaces every line of the notified group and shcode, of both
                            // types, with the list sent. For example, 3 cached lines for group 5
                            // and "S1" plus a message carrying 2 leaves exactly those 2. A missing
                            // lines key deserializes to null, becomes an empty list and removes
                            // all of them.
                            List<SLineInfo> newLines = ser.Deserialize<List<SLineInfo>>(linesJson) ?? new List<SLineInfo>();
                            lock (LockLine)
                            {
                                ServerLine.RemoveAll(l => l.groupid == notiGroupid && l.shcode == notiShcode);
                                ServerLine.AddRange(newLines);
                            }
                        }
                        break;
                }

                // UI 측에 라인 갱신 알림 (subscriber 가 자신의 shcode 와 매칭 판단)
                OnLineNotify?.Invoke(notiGroupid, notiShcode);
            }
            catch (Exception) { } // 변경 알림 실패해도 핵심 기능 무관
        }

        // ── FM 변경 알림 처리 ──
        /// <summary>FM 이 다른 클라이언트에서 변경됨 — ServerFm 캐시 증분 갱신 + OnFmChanged 발생.
        /// 데이터 형식: { action: ADD|UPDATE|DELETE, id: 123, info: { ID, DATE, SHCODE, TYPE, BEEGO } }</summary>
        private static void HandleNotifyFm(HealerResponse resp)
        {
            try
            {
                if (resp.data == null) return;
                var dict = resp.data as Dictionary<string, object>;
                if (dict == null) return;
                // FM messages without an action key are treated as ADD.
                string action = dict.ContainsKey("action") ? dict["action"]?.ToString()?.ToUpper() : "ADD";

                if (action == "DELETE")
                {
                    // A DELETE without a positive id returns without touching the cache or raising
                    // OnFmChanged.
                    int delId = dict.ContainsKey("id") ? Convert.ToInt32(dict["id"]) : 0;
                    if (delId <= 0) return;
                    lock (LockFm) { ServerFm.RemoveAll(f => f.ID == delId); }
                    OnFmChanged?.Invoke();
                    return;
                }

                // ADD / UPDATE — info 객체에서 SFmInfo 생성
                var info = dict.ContainsKey("info") ? dict["info"] as Dictionary<string, object> : null;
                // ADD and UPDATE need an info object. Without one, the method returns before
                // raising the event.
                if (info == null) return;
                var fm = new SFmInfo
                {
                    ID = Convert.ToInt32(info.ContainsKey("ID") ? info["ID"] : 0),
                    DATE = Convert.ToDateTime(info.ContainsKey("DATE") ? info["DATE"] : DateTime.MinValue),
                    SHCODE = info.ContainsKey("SHCODE") ? info["SHCODE"]?.ToString() ?? "" : "",
                    TYPE = info.ContainsKey("TYPE") ? info["TYPE"]?.ToString() ?? "" : "",
                    BEEGO = info.ContainsKey("BEEGO") ? info["BEEGO"]?.ToString() ?? "" : ""
                };
                // A missing ID converts to 0 and is dropped here. A missing DATE becomes
                // DateTime.MinValue, and missing strings become empty.
                if (fm.ID <= 0) return;

                // Entries are matched only by ID. An ADD for an ID already cached leaves that
                // entry as it is even if its fields differ, while UPDATE overwrites DATE, SHCODE,
                // TYPE and BEEGO, or appends the entry when the ID is absent.
                lock (LockFm)
                {
                    if (action == "UPDATE")
                    {
                        // 기존 항목 갱신, 없으면 추가
                        var exist = ServerFm.FirstOrDefault(f => f.ID == fm.ID);
                        if (exist != null) { exist.DATE = fm.DATE; exist.SHCODE = fm.SHCODE; exist.TYPE = fm.TYPE; exist.BEEGO = fm.BEEGO; }
                        else ServerFm.Add(fm);
                    }
                    else
                    {
                        // ADD — 동일 ID 없으면 추가
                        if (!ServerFm.Any(f => f.ID == fm.ID)) ServerFm.Add(fm);
                    }
                }
                // Raised after the lock is released, so a subscriber that takes LockFm does not
                // run nested inside it.
                OnFmChanged?.Invoke();
            }
            catch (Exception) { } // 변경 알림 실패해도 핵심 기능 무관
        }

        /// <summary>
        /// Does not patch anything: it empties both theme dictionaries at once and rebuilds them on
        /// a thread-pool thread. Until the rebuild finishes, GetThemaIdsByShcode returns empty
        /// lists and GetThemaJmFromServer falls back to per-theme server requests.
        /// </summary>
        private static void HandleNotifyThema(HealerResponse resp)
        {
            try
            {
                lock (LockThema) { _themaJmCache.Clear(); _shcodeToThemaIds.Clear(); }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // A failed reload is only logged and leaves the dictionaries empty, or partly
                    // refilled by GetThemaJmFromServer, until the next theme notice or full load.
                    try { LoadThemaJmFromServer(); }
                    catch (Exception ex) { MyLog.WriteNetLog("[HandleNotifyThema] 재로드 에러: " + ex.Message); }
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Invalidates cached reason lists by setting reasonList to null on GlobalValue.jmDic
        /// entries. The shcode is used as the key exactly as received, without the A/Q prefix
        /// stripping that ConnectAndLoadJM performs.
        /// </summary>
        private static void HandleNotifyReason(HealerResponse resp)
        {
            try
            {
                if (resp.data == null) return;
                var dict = resp.data as Dictionary<string, object>;
                if (dict == null) return;
                string shcode = ExtractNotifyShcode(dict);
                // A shcode that is not in jmDic changes nothing. A missing or empty shcode clears
                // every entry.
                if (!string.IsNullOrEmpty(shcode))
                {
                    if (GlobalValue.jmDic.TryGetValue(shcode, out var jm))
                        jm.reasonList = null;
                }
                else
                {
                    // 단일종목 shcode가 없는 변경 → 전체 캐시 무효화
                    foreach (var jm in GlobalValue.jmDic.Values) jm.reasonList = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same pattern as HandleNotifyReason, applied to jminforList: one entry is cleared when a
        /// shcode is given, and all entries are cleared when it is not.
        /// </summary>
        private static void HandleNotifyJminfor(HealerResponse resp)
        {
            try
            {
                if (resp.data == null) return;
                var dict = resp.data as Dictionary<string, object>;
                if (dict == null) return;
                string shcode = ExtractNotifyShcode(dict);
                if (!string.IsNullOrEmpty(shcode))
                {
                    if (GlobalValue.jmDic.TryGetValue(shcode, out var jm))
                        jm.jminforList = null;
                }
                else
                {
                    // 단일종목 shcode가 없는 변경 → 전체 캐시 무효화
                    foreach (var jm in GlobalValue.jmDic.Values) jm.jminforList = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The top-level shcode wins over one nested under data. A top-level key whose value is
        /// null returns null without looking at data, and the caller then clears every entry.
        /// </summary>
        private static string ExtractNotifyShcode(Dictionary<string, object> dict)
        {
            if (dict.ContainsKey("shcode"))
                return dict["shcode"]?.ToString();
            var data = dict.ContainsKey("data") ? dict["data"] as Dictionary<string, object> : null;
            if (data != null && data.ContainsKey("shcode"))
                return data["shcode"]?.ToString();
            return null;
        }

        // ── FM 서버 저장 ──
        /// <summary>FM 정보 저장. 성공 시 SFmInfo(새 ID 포함) 반환, 실패 시 null.</summary>
        public static SFmInfo SaveFmToServer(DateTime date, string shcode, string type, string beego, out string errMsg)
        {
            // errMsg stays null on success and is set on every path that returns null.
            errMsg = null;
            try
            {
                // The date is sent as yyyyMMdd text. Null strings are sent as empty strings.
                var resp = Server.SendRequest("SAVE_FM", new Dictionary<string, object>
                {
                    { "date", date.ToString("yyyyMMdd") },
                    { "shcode", shcode ?? "" },
                    { "type", type ?? "" },
                    { "beego", beego ?? "" }
                });
                // The checks run in order: no response, a non-OK result (using the server's
                // message when present), then a missing payload.
                if (resp == null) { errMsg = "서버 응답 없음"; return null; }
                if (resp.result != "OK") { errMsg = string.IsNullOrEmpty(resp.msg) ? "저장 실패" : resp.msg; return null; }
                if (resp.data == null) { errMsg = "응답 데이터 없음"; return null; }
                // data = { ID, DATE(yyyyMMdd string), SHCODE, TYPE, BEEGO }
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The payload's runtime type is not fixed. Serializing and deserializing it turns
                // it into a Dictionary, so the key lookups below work whatever shape it arrived
                // in.
                string json = ser.Serialize(resp.data);
                var dict = ser.Deserialize<Dictionary<string, object>>(json);
                if (dict == null) { errMsg = "역직렬화 실패"; return null; }
                var fm = new SFmInfo
                {
                    ID = Convert.ToInt32(dict.ContainsKey("ID") ? dict["ID"] : 0),
                    DATE = Convert.ToDateTime(dict.ContainsKey("DATE") ? dict["DATE"] : DateTime.MinValue),
                    SHCODE = dict.ContainsKey("SHCODE") ? dict["SHCODE"]?.ToString() ?? "" : "",
                    TYPE = dict.ContainsKey("TYPE") ? dict["TYPE"]?.ToString() ?? "" : "",
                    BEEGO = dict.ContainsKey("BEEGO") ? dict["BEEGO"]?.ToString() ?? "" : ""
                };
                // A reply without a positive ID counts as a failure even though the server
                // answered OK.
                if (fm.ID <= 0) { errMsg = "새 ID 없음"; return null; }
                lock (LockFm)
                {
                    // A NOTIFY_FM ADD for the same ID can reach the cache before or after this
                    // line. Both paths check the ID under LockFm, so one entry results either way.
                    if (!ServerFm.Any(f => f.ID == fm.ID)) ServerFm.Add(fm);
                }
                OnFmChanged?.Invoke();
                return fm;
            }
            catch (Exception ex)
            {
                // Exceptions become errMsg and are logged, so callers never see them thrown.
                errMsg = ex.Message;
                MyLog.WriteNetLog("[SaveFmToServer] 예외: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Only reports the server's answer. ServerFm is not touched here, so the cached DATE
        /// changes only when a NOTIFY_FM UPDATE arrives or the FM list is reloaded.
        /// </summary>
        public static bool UpdateFmDateToServer(int id, DateTime newDate, out string errMsg)
        {
            errMsg = null;
            try
            {
                var resp = Server.SendRequest("UPDATE_FM", new Dictionary<string, object>
                {
                    { "id", id },
                    { "date", newDate.ToString("yyyyMMdd") }
                });
                if (resp == null) { errMsg = "서버 응답 없음"; return false; }
                if (resp.result != "OK") { errMsg = string.IsNullOrEmpty(resp.msg) ? "수정 실패" : resp.msg; return false; }
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                MyLog.WriteNetLog("[UpdateFmDateToServer] 예외: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Like UpdateFmDateToServer: the result is the server's verdict, and the cached TYPE is
        /// left to a later notification or reload.
        /// </summary>
        public static bool UpdateFmTypeToServer(int id, string type, out string errMsg)
        {
            errMsg = null;
            try
            {
                var resp = Server.SendRequest("UPDATE_FM_TYPE", new Dictionary<string, object>
                {
                    { "id", id },
                    { "type", type ?? "" }
                });
                if (resp == null) { errMsg = "서버 응답 없음"; return false; }
                if (resp.result != "OK") { errMsg = string.IsNullOrEmpty(resp.msg) ? "수정 실패" : resp.msg; return false; }
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                MyLog.WriteNetLog("[UpdateFmTypeToServer] 예외: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The cached entry is not removed here. It disappears when a NOTIFY_FM DELETE for this id
        /// arrives or ServerFm is reloaded.
        /// </summary>
        public static bool DeleteFmFromServer(int id, out string errMsg)
        {
            errMsg = null;
            try
            {
                var resp = Server.SendRequest("DELETE_FM", new Dictionary<string, object>
                {
                    { "id", id }
                });
                if (resp == null) { errMsg = "서버 응답 없음"; return false; }
                if (resp.result != "OK") { errMsg = string.IsNullOrEmpty(resp.msg) ? "삭제 실패" : resp.msg; return false; }
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                MyLog.WriteNetLog("[DeleteFmFromServer] 예외: " + ex.Message);
                return false;
            }
        }

        // ── 일정반영 저장 ──

        public static int SaveMeetingToServer(DateTime mydate, string text, out string errMsg)
        {
            // Returns the new id, 0 when the server answered OK without a usable id, or -1 with
            // errMsg set on any failure, so callers have to tell 0 and -1 apart.
            errMsg = null;
            try
            {
                var resp = Server.SendRequest("SAVE_MEETING", new Dictionary<string, object>
                {
                    { "mydate", mydate.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "text", text ?? "" }
                });
                if (resp == null) { errMsg = "서버 응답 없음"; return -1; }
                if (resp.result != "OK") { errMsg = string.IsNullOrEmpty(resp.msg) ? "저장 실패" : resp.msg; return -1; }
                if (resp.data == null) { errMsg = "응답 데이터 없음"; return -1; }
                // A payload that is not a Dictionary, such as a bare number, also ends in a return
                // of 0.
                var d = resp.data as Dictionary<string, object>;
                if (d != null && d.ContainsKey("id"))
                    return Convert.ToInt32(d["id"]);
                return 0;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                MyLog.WriteNetLog("[SaveMeetingToServer] 예외: " + ex.Message);
                return -1;
            }
        }

        // ============================================================
        // 서버 연결 + 로그인 + 초기 데이터 로드 (로그인 폼에서 호출)
        // ============================================================

        public static bool ConnectHealerServer(string loginId, int brokerNo)
        {
            // An existing connection is reused, so calling this again after a failed login only
            // repeats the login.
            if (!Server.IsConnected)
            {
                if (!Server.Connect(HEALER_SERVER_IP, HEALER_SERVER_PORT, 5000))
                {
                    MyLog.WriteNetLog("[ConnectHealerServer] 서버 연결 실패");
                    return false;
                }
            }
            if (!Server.Login(loginId, brokerNo))
            {
                MyLog.WriteNetLog($"[ConnectHealerServer] Login 실패 loginId={loginId} brokerNo={brokerNo}");
                // A failed login drops the connection even when it was reused, so the next call
                // reconnects from scratch.
                Server.Disconnect();
                return false;
            }
            useridint = Server.Useridint;
            groupid = Server.Groupid;
            // Only this path copies the int id into GlobalValue.UserIdInt. The reboot loop updates
            // only the private fields.
            GlobalValue.UserIdInt = useridint;

            // Caches are filled before StartReceiveThread here. The reboot loop uses the opposite
            // order and starts the receive thread first.
            LoadFromServer();

            Server.StartReceiveThread();
            ServerDataLoaded?.Invoke();
            // Returns true even if some loads failed, because LoadFromServer logs each failure and
            // carries on.
            return true;
        }

        private static void LoadFromServer()
        {
            // 로드 단위 격리: 특정 로드에서 예외가 나도 나머지 데이터는 계속 로드 (모두 순차)
            void Load(string name, Action action)
            {
                // Each loader is wrapped separately, so an exception is logged with its stack
                // trace and the next loader still runs. Order matters only where one load reads
                // another's results: the scenario load updates only jmDic entries that already
                // exist.
                try { action(); }
                catch (Exception ex) { MyLog.WriteNetLog($"[서버로드] {name} 에러: {ex.Message}\n{ex.StackTrace}"); }
            }
            Load("북마크부모", LoadBookmarkParentFromServer);
            Load("북마크자식", LoadBookmarkChildFromServer);
            Load("FM", LoadFmFromServer);
            // ConnectAndLoadJM catches its own exceptions and may connect again on its own when
            // the client reports no connection.
            Load("JM", LoadJmFromServer);
            Load("jminfor", LoadJminforFromServer);
            Load("line", LoadLineFromServer);
            Load("reason", LoadReasonFromServer);
            Load("thema", LoadThemaFromServer);
            Load("themajongmok", LoadThemaJmFromServer);
            Load("scenario", LoadScenarioAllFromServer);
            Load("finance", LoadFinanceFromServer);   // 재무정보
            Load("reasonreport", LoadReasonReport);     // 지수차트의 시황 (ReasonReportDic)
        }

        // ── 북마크 ──
        private static void LoadBookmarkParentFromServer()
        {
            // Keyed by the logged-in useridint. The parsed list replaces the previous one in a
            // single assignment.
            ServerBookmarkParents = BinParser.ParseBookmarkParent(Server.RequestBinary("GET_BOOKMARK_PARENT",
                new Dictionary<string, object> { { "useridint", useridint } }, REC_BOOKMARK_PARENT));
        }

        private static void LoadBookmarkChildFromServer()
        {
            ServerBookmarkChildren = BinParser.ParseBookmarkChild(Server.RequestBinary("GET_BOOKMARK_CHILD",
                new Dictionary<string, object> { { "useridint", useridint } }, REC_BOOKMARK_CHILD));
        }

        // ── FM ──
        private static void LoadFmFromServer()
        {
            // GET_FM takes no parameters. The new list replaces ServerFm without LockFm, so later
            // incremental changes apply to the new list.
            ServerFm = BinParser.ParseFm(Server.RequestBinary("GET_FM",
                null, REC_FM));
        }

        // ── JM ──
        private static void LoadJmFromServer()
        {
            // JM 로드는 ConnectAndLoadJM() 경로로 일원화
            ConnectAndLoadJM();
        }

        // ── JMINFOR (정보모임외문) ──
        private static void LoadJminforFromServer()
        {
            // 종목별로 서버에서 직접 조회하므로 캐시 로드 불필요
        }

        // ── Line ──
        private static void LoadLineFromServer()
        {
            // The request runs outside LockLine. Only parsing and the swap happen under it, so
            // readers never see a half-filled list.
            BinaryResult lr = Server.RequestBinary("GET_LINE",
                new Dictionary<string, object> { { "groupid", groupid } }, REC_LINE);
            lock (LockLine)
            {
                ServerLine = BinParser.ParseLine(lr);
                // Diagnostic only: counts diagonals and logs the first one's fields to show that
                // coordinates and joogi survived parsing.
                int diagCount = ServerLine?.Count(l => l.linetype == 1) ?? 0;
                var firstDiag = ServerLine?.FirstOrDefault(l => l.linetype == 1);
                if (firstDiag != null)
                    MyLog.WriteNetLog($"[LoadLineFromServer] 파싱완료 전체:{ServerLine.Count}건 사선:{diagCount}건 첫사선 id:{firstDiag.id} shcode:{firstDiag.shcode} joogi:'{firstDiag.joogi}' d1:{firstDiag.date1} p1:{firstDiag.price1} d2:{firstDiag.date2} p2:{firstDiag.price2}");
                else
                    MyLog.WriteNetLog($"[LoadLineFromServer] 파싱완료 전체:{ServerLine?.Count ?? 0}건 사선:0건");
            }
        }

        // ── Reason ──
        private static void LoadReasonFromServer()
        {
            // 종목별로 서버에서 직접 조회하므로 캐시 로드 불필요
        }


        // ── Thema ──
        private static void LoadThemaFromServer()
        {
            // ServerThema is replaced without a lock and is not patched by notifications.
            ServerThema = BinParser.ParseThema(Server.RequestBinary("GET_THEMA",
                null, REC_THEMA));
        }

        // ── ThemaJm (전체 로드) ──
        private static void LoadThemaJmFromServer()
        {
            // The server fetch happens before the lock, and the rebuild below clears both
            // dictionaries again, so it is correct even after HandleNotifyThema already cleared
            // them.
            var all = BinParser.ParseThemaJm(Server.RequestBinary("GET_THEMAJM_ALL",
                null, REC_THEMAJM));
            lock (LockThema)
            {
                _themaJmCache.Clear();
                _shcodeToThemaIds.Clear();
                // Example: rows (7,"S1"), (7,"S2"), (9,"S1") give a cache of {7: 2 rows, 9: 1 row}
                // and an index of {"S1": [7, 9], "S2": [7]}. The Contains check keeps a theme id
                // from repeating for the same shcode.
                foreach (var r in all)
                {
                    if (!_themaJmCache.ContainsKey(r.themaid))
                        _themaJmCache[r.themaid] = new List<SThemaJmInfo>();
                    _themaJmCache[r.themaid].Add(r);

                    if (!_shcodeToThemaIds.ContainsKey(r.shcode))
                        _shcodeToThemaIds[r.shcode] = new List<int>();
                    if (!_shcodeToThemaIds[r.shcode].Contains(r.themaid))
                        _shcodeToThemaIds[r.shcode].Add(r.themaid);
                }
            }
        }

        // ── Scenario (전체 로드) ──
        // 사용자의 전체 시나리오를 받아 GlobalValue.jmDic 의 종목별 scenario 에 반영
        private static void LoadScenarioAllFromServer()
        {
            // Each row must carry shcode and scenario keys. A missing key throws, which the
            // wrapper in LoadFromServer logs.
            var rows = Server.RequestList<Dictionary<string, object>>("GET_SCENARIO_ALL",
                new Dictionary<string, object> { { "useridint", useridint } });
            int n = 0;
            if (rows != null)
            {
                foreach (var r in rows)
                {
                    string sh = r["shcode"]?.ToString()?.Trim();
                    if (string.IsNullOrEmpty(sh)) continue;
                    // Shcodes not present in jmDic are skipped, and a null scenario is stored as
                    // an empty string.
                    if (GlobalValue.jmDic.TryGetValue(sh, out var jm)) { jm.scenario = r["scenario"]?.ToString() ?? ""; n++; }
                }
            }
        }

        // ThemaJm 단건 조회 (캐시에서 바로 리턴)
        public static List<SThemaJmInfo> GetThemaJmFromServer(int themaid)
        {
            lock (LockThema)
            {
                // A cache hit returns the cached list instance itself, so changes a caller makes
                // to it change the cache.
                if (_themaJmCache.TryGetValue(themaid, out var list))
                    return list;
            }
            // 캐시에 없으면 서버 요청
            var fresh = BinParser.ParseThemaJm(Server.RequestBinary("GET_THEMAJM",
                new Dictionary<string, object> { { "themaid", themaid } }, REC_THEMAJM));
            lock (LockThema) { _themaJmCache[themaid] = fresh; }
            return fresh;
        }

        public static List<int> GetThemaIdsByShcode(string shcode)
        {
            lock (LockThema)
            {
                // Returns the indexed list itself, or a new empty list for an unknown shcode or
                // while the index is being rebuilt.
                if (_shcodeToThemaIds.TryGetValue(shcode, out var ids)) return ids;
            }
            return new List<int>();
        }

        // ============================================================
        // 서버 직접 조회 (캐시 없이 HEALER 서버에서 조회)
        // 사용법: MySocket.GetJminforFromServer("A001250")
        //         MySocket.GetReasonFromServer(DateTime.Today)
        //         MySocket.GetReasonViewFromServer("A001250")
        // ============================================================

        /// <summary>정보모임정보(jminfor) 종목별 조회</summary>
        public static List<SJminforInfo> GetJminforFromServer(string shcode)
        {
            // These direct queries bypass every cache and return whatever RequestList yields, with
            // no extra handling of null.
            return Server.RequestList<SJminforInfo>("GET_JMINFOR",
                new Dictionary<string, object> { { "shcode", shcode } });
        }

        /// <summary>이슈정보(reason) 일자별 조회</summary>
        public static List<SReasonInfo> GetReasonFromServer(DateTime date)
        {
            return Server.RequestList<SReasonInfo>("GET_REASON",
                new Dictionary<string, object> { { "date", date.ToString("yyyy-MM-dd") } });
        }

        /// <summary>reason_view 조회 (종목별)</summary>
        public static List<SReasonInfo> GetReasonViewFromServer(string shcode)
        {
            return Server.RequestList<SReasonInfo>("GET_REASON_VIEW",
                new Dictionary<string, object> { { "shcode", shcode } });
        }

        // reason 연관과제부문 전체 캐시
        public static List<SReasonReportInfo> ServerReasonReport { get; set; }

        public static void LoadReasonReport()
        {
            try
            {
                // A null reply becomes an empty list.
                ServerReasonReport = Server.RequestList<SReasonReportInfo>("GET_REASON_REPORT", new Dictionary<string, object>()) ?? new List<SReasonReportInfo>();
                var dict = new Dictionary<DateTime, string>();
                foreach (var r in ServerReasonReport)
                {
                    // Keys use only the date part, so two reports on the same day collapse into
                    // one: the one later in the list overwrites the earlier.
                    dict[r.myDate.Date] = r.report;
                }
                // The dictionary is built aside and then assigned, so readers see either the old
                // content or the complete new content.
                ReasonReportDic = dict;
            }
            catch
            {
                // On failure, ServerReasonReport is emptied but ReasonReportDic keeps its previous
                // content.
                ServerReasonReport = new List<SReasonReportInfo>();
            }
        }

        /// <summary>
        /// 서버에 연결(미연결 시)하여 JM 목록을 받아 GlobalValue.jmDic 의 상장주식수와 시가총액을 갱신.
        /// </summary>
        public static void ConnectAndLoadJM()
        {
            try
            {
                // Connects when the client reports no connection, and returns silently if that
                // fails, leaving jmDic unchanged.
                if (!Server.IsConnected)
                {
                    if (!Server.Connect(HEALER_SERVER_IP, HEALER_SERVER_PORT, 5000))
                    {
                        return;
                    }
                }

                var refreshedJms = Server.RequestList<SJmInfo>("GET_JM", null);
                int matched = 0, zeroCnt = 0;
                foreach (var itemJM in refreshedJms)
                {
                    string rawSCode = itemJM.sCode?.Trim();
                    if (string.IsNullOrEmpty(rawSCode)) continue;
                    // jmDic keys lack the market prefix, so "A001250" is looked up as "001250".
                    // Codes without an A or Q prefix are used as they are.
                    if (rawSCode.StartsWith("A") || rawSCode.StartsWith("Q"))
                        rawSCode = rawSCode.Substring(1);

                    if (GlobalValue.jmDic.TryGetValue(rawSCode, out JM jm))
                    {
                        jm.상장주식수 = itemJM.sangjangCnt;
                        // Market cap is recomputed from the fresh share count and the price
                        // currently held in jm. For example, 1,000,000 shares at 5,000 give
                        // 5,000,000,000. A stock whose count is 0 ends up with a cap of 0, which
                        // zeroCnt counts.
                        jm.시가총액 = jm.상장주식수 * jm.현재가;
                        matched++;
                        if (itemJM.sangjangCnt <= 0) zeroCnt++;
                    }
                }
                // An empty reply or a reply that matched no jmDic key is logged as a warning,
                // since every cap would stay unset.
                if (refreshedJms.Count == 0 || matched == 0)
                    MyLog.WriteNetLog($"[ConnectAndLoadJM] ★상장주식수 미적재: GET_JM {refreshedJms.Count}건 · jmDic 매칭 {matched}건 (jmDic {GlobalValue.jmDic.Count}종목) — 시총 0 → 추출 0건 위험");
                else
                    MyLog.WriteNetLog($"[ConnectAndLoadJM] GET_JM {refreshedJms.Count}건 · 매칭 {matched}건 · 상장주식수0 {zeroCnt}건 (jmDic {GlobalValue.jmDic.Count}종목)");
            }
            catch (Exception ex)
            {
                MyLog.WriteNetLog("[ConnectAndLoadJM] 예외: " + ex.Message);
            }
        }
        // ============================================================
        // 기존 API 서버 전환 — 드롭인 대체 함수들
        // static MySocket.cs 내부 캐시만 사용, XOR 없음
        // ============================================================

        /// <summary>로그인 그룹ID 반환</summary>
        public static int GetUserGroupid()
        {
            // Returns -1 until the first successful login.
            return groupid;
        }

        /// <summary>로그인 userid int 반환</summary>
        public static int GetUseridInt()
        {
            return useridint;
        }

        // ---- Line 그룹종목 ----

        private static DataTable _lineFilteredTable;
        /// <summary>
        /// Remembered by GetLineGroupShcode. SaveLineGroupShcode sends every change for this group
        /// and shcode, so a save after filtering another stock targets the newer pair.
        /// </summary>
        private static int _lineGroupid;
        private static string _lineShcode;

        /// <summary>
        /// 캐시에서 그룹+종목별 수평선을 필터하여 _lineFilteredTable 채움. 행 수 반환.
        /// </summary>
        public static int GetLineGroupShcode(int _groupid, string _shcode)
        {
            _lineGroupid = _groupid;
            _lineShcode = _shcode;

            // Created lazily with the same five columns as GetLineTable. Both places must keep the
            // same schema, because either may create the table first.
            if (_lineFilteredTable == null)
            {
                _lineFilteredTable = new DataTable();
                _lineFilteredTable.Columns.Add("groupid", typeof(int));
                _lineFilteredTable.Columns.Add("shcode", typeof(string));
                _lineFilteredTable.Columns.Add("id", typeof(int));
                _lineFilteredTable.Columns.Add("value", typeof(int));
                _lineFilteredTable.Columns.Add("joogi", typeof(string));
            }
            else
            {
                _lineFilteredTable.Clear();
            }

            lock (LockLine)
            {
                if (ServerLine != null)
                {
                    // 수평선만 (LineType=0)
                    var filtered = ServerLine.FindAll(x => x.groupid == _groupid && x.shcode == _shcode && x.linetype == 0);
                    foreach (var item in filtered)
                        _lineFilteredTable.Rows.Add(item.groupid, item.shcode, item.id, item.value, item.joogi);
                }
            }

            // AcceptChanges marks the loaded rows as Unchanged, so only edits made afterwards show
            // up as Added, Modified or Deleted in SaveLineGroupShcode.
            _lineFilteredTable.AcceptChanges();
            return _lineFilteredTable.Rows.Count;
        }

        /// <summary>
        /// 캐시에서 필터한 라인 정보 DataTable 반환
        /// </summary>
        public static DataTable GetLineTable()
        {
            // Returns the shared table, whose rows are whatever the last GetLineGroupShcode or
            // save left there, or an empty table if neither has run yet.
            if (_lineFilteredTable == null)
            {
                _lineFilteredTable = new DataTable();
                _lineFilteredTable.Columns.Add("groupid", typeof(int));
                _lineFilteredTable.Columns.Add("shcode", typeof(string));
                _lineFilteredTable.Columns.Add("id", typeof(int));
                _lineFilteredTable.Columns.Add("value", typeof(int));
                _lineFilteredTable.Columns.Add("joogi", typeof(string));
            }
            return _lineFilteredTable;
        }

        /// <summary>
        /// DataTable 변경분 서버에 저장
        /// </summary>
        public static int SaveLineGroupShcode()
        {
            // Changes are sent in three passes, deletes, then adds, then updates, and each pass
            // mirrors its change into ServerLine.
            if (_lineFilteredTable == null || ServerLine == null) return 0;

            var deletedRows = new List<DataRow>();
            // Deleted rows stay in Rows with state Deleted until AcceptChanges, which is how they
            // are found here.
            foreach (DataRow row in _lineFilteredTable.Rows)
                if (row.RowState == DataRowState.Deleted) deletedRows.Add(row);
            foreach (var row in deletedRows)
            {
                // A deleted row's current values cannot be read, so the id comes from its Original
                // version. A row without a positive id skips the server call.
                object oid = row["id", DataRowVersion.Original];
                int id = oid == null || oid == DBNull.Value ? 0 : Convert.ToInt32(oid);
                if (id > 0)
                {
                    Server?.SendRequest("SAVE_LINE", new Dictionary<string, object>
                    {
                        { "action", "DELETE" }, { "groupid", _lineGroupid }, { "shcode", _lineShcode }, { "id", id }
                    });
                    // The cache entry is removed whatever the server answered.
                    lock (LockLine) ServerLine.RemoveAll(l => l.id == id && l.linetype == 0);
                }
            }

            var addedRows = new List<DataRow>();
            foreach (DataRow row in _lineFilteredTable.Rows)
                if (row.RowState == DataRowState.Added) addedRows.Add(row);
            // A row that was added and then edited before saving stays in the Added state, so it
            // is sent once as ADD and not again as UPDATE.
            foreach (var row in addedRows)
            {
                // LineType=0 (수평선) — 사선 좌표/색상/두께는 0
                var lineInfo = new Dictionary<string, object>
                {
                    { "groupid", _lineGroupid }, { "shcode", _lineShcode },
                    { "value", Convert.ToInt32(row["value"]) },
                    { "joogi", row["joogi"]?.ToString() ?? "" },
                    { "linetype", 0 }, { "date1", 0L }, { "price1", 0.0 }, { "date2", 0L }, { "price2", 0.0 },
                    { "color", 0 }, { "thickness", 0 }
                };
                var addResp = Server?.SendRequest("SAVE_LINE", new Dictionary<string, object>
                {
                    { "action", "ADD" }, { "groupid", _lineGroupid }, { "shcode", _lineShcode }, { "line", lineInfo }
                });
                int newId = 0;
                // The new id is read from the payload's text form. A missing or non-numeric
                // payload leaves newId at 0.
                if (addResp != null && addResp.data != null) int.TryParse(addResp.data.ToString(), out newId);
                // Example: the server answers 42, so the row gets id 42 and the cache gains a
                // horizontal line with id 42. With no id, the row keeps 0 and is not cached.
                row["id"] = newId;
                // 응답 id 미수신(newId=0) 시 로컬 등록 보류. 차트 재로드로 정합.
                if (newId > 0)
                {
                    lock (LockLine)
                        ServerLine.Add(new SLineInfo
                        {
                            id = newId, groupid = _lineGroupid, shcode = _lineShcode,
                            value = Convert.ToInt32(row["value"]), joogi = row["joogi"]?.ToString() ?? "", linetype = 0
                        });
                }
                else
                    MyLog.AddLogMM($"[SAVE_LINE] ADD 응답 id 미수신(newId={newId}) — 로컬 등록 보류({_lineShcode} value={row["value"]}). 차트 재로드로 정합.");
            }

            // Modified rows send the full horizontal-line payload with zeroed diagonal fields,
            // keyed by the row's current id.
            var modifiedRows = new List<DataRow>();
            foreach (DataRow row in _lineFilteredTable.Rows)
                if (row.RowState == DataRowState.Modified) modifiedRows.Add(row);
            foreach (var row in modifiedRows)
            {
                int id = Convert.ToInt32(row["id"]);
                var lineInfo = new Dictionary<string, object>
                {
                    { "id", id }, { "groupid", _lineGroupid }, { "shcode", _lineShcode },
                    { "value", Convert.ToInt32(row["value"]) },
                    { "joogi", row["joogi"]?.ToString() ?? "" },
                    { "linetype", 0 }, { "date1", 0L }, { "price1", 0.0 }, { "date2", 0L }, { "price2", 0.0 },
                    { "color", 0 }, { "thickness", 0 }
                };
                Server?.SendRequest("SAVE_LINE", new Dictionary<string, object>
                {
                    { "action", "UPDATE" }, { "groupid", _lineGroupid }, { "shcode", _lineShcode }, { "line", lineInfo }
                });
                lock (LockLine)
                {
                    // Only value and joogi are patched in the cache, and only on a horizontal line
                    // with that id.
                    var existing = ServerLine.Find(l => l.id == id && l.linetype == 0);
                    if (existing != null)
                    {
                        existing.value = Convert.ToInt32(row["value"]);
                        existing.joogi = row["joogi"]?.ToString() ?? "";
                    }
                }
            }

            // Marks all rows Unchanged, so a second save without new edits sends nothing. The
            // method returns 0 on every path.
            _lineFilteredTable.AcceptChanges();
            return 0;
        }

        // ---- JMINFOR Full ----

        /// <summary>
        /// jminfor 전체 테이블 보관 DataTable 반환
        /// </summary>
        public static DataTable GetDbJminforfullTable()
        {
            // Returns the shared instance that GetJminforfull clears and refills.
            return jminforfullTable;
        }

        /// <summary>
        /// 일자별 jminfor 전체 로드
        /// </summary>
        public static int GetJminforfull(DateTime _dt)
        {
            // The table is cleared before the connection check, so without a connection callers
            // get an empty table and 0.
            jminforfullTable.Clear();
            if (Server == null || !Server.IsConnected) return 0;
            var rows = Server.RequestList<Dictionary<string, object>>("GET_JMINFOR_FULL",
                new Dictionary<string, object> { { "date", _dt.ToString("yyyy-MM-dd") } });
            if (rows == null) return 0;
            foreach (var row in rows)
            {
                var newRow = jminforfullTable.NewRow();
                // shcode, id, mydate and text are required. A missing key or a null text throws
                // out of this method, which has no catch.
                newRow["shcode"] = row["shcode"].ToString();
                newRow["id"] = Convert.ToInt32(row["id"]);
                newRow["mydate"] = Convert.ToDateTime(row["mydate"]);
                newRow["text"] = row["text"].ToString();
                // When the lookup succeeds, index 1 fills jmName and index 2 fills jmGb. The
                // combined column is jmGb, shcode and jmName joined by spaces. When the lookup
                // fails, those three columns stay empty.
                var jmInfo = GlobalCurrent.종목정보찾기(row["shcode"].ToString());
                if (jmInfo != null)
                {
                    newRow["jmName"] = jmInfo[1];
                    newRow["jmGb"] = jmInfo[2];
                    newRow["jmGbShcodeNameText"] = jmInfo[2] + " " + row["shcode"]?.ToString() + " " + jmInfo[1];
                }
                jminforfullTable.Rows.Add(newRow);
            }
            jminforfullTable.AcceptChanges();
            return jminforfullTable.Rows.Count;
        }

        /// <summary>
        /// jminfor 전체 테이블 DB 저장
        /// </summary>
        public static int SaveJminforfull()
        {
            // 서버에서 직접 관리하므로 C#에서 DB 저장 불필요
            return 0;
        }

        // ---- JMINFOR Date ----

        /// <summary>
        /// jminfor 일자 보관 DataTable 반환
        /// </summary>
        public static DataTable GetDbJminforDateTable()
        {
            return jminforDateTable;
        }

        /// <summary>
        /// jminfor 일자 목록 로드
        /// </summary>
        public static int GetJminforDate()
        {
            // Cleared first, so a missing connection or a null reply leaves the table empty and
            // returns 0.
            jminforDateTable.Clear();
            if (Server == null || !Server.IsConnected) return 0;
            var dates = Server.RequestList<DateTime>("GET_JMINFOR_DATES", null);
            if (dates == null) return 0;
            foreach (var d in dates)
            {
                var newRow = jminforDateTable.NewRow();
                newRow["mydate"] = d;
                jminforDateTable.Rows.Add(newRow);
            }
            jminforDateTable.AcceptChanges();
            return jminforDateTable.Rows.Count;
        }

        // ---- 정보모임정보 ----

        /// <summary>
        /// 정보모임정보보관DatTable (JMINFOR Full 서버 조회 결과)
        /// </summary>
        private static DataTable 정보모임테이블 = TableHelper.CreateJminforFullTable();

        /// <summary>
        /// 일자별 JMINFOR 정보 로드 (서버에서 직접 조회)
        /// </summary>
        public static int 정보모임정보받기(DateTime _dt)
        {
            // Runs the same GET_JMINFOR_FULL query as GetJminforfull but fills its own table, so
            // callers of GetDbJminforfullTable do not see these rows.
            정보모임테이블.Clear();
            if (Server == null || !Server.IsConnected) return 0;
            var rows = Server.RequestList<Dictionary<string, object>>("GET_JMINFOR_FULL",
                new Dictionary<string, object> { { "date", _dt.ToString("yyyy-MM-dd") } });
            if (rows == null) return 0;
            foreach (var row in rows)
            {
                var newRow = 정보모임테이블.NewRow();
                newRow["shcode"] = row["shcode"].ToString();
                newRow["id"] = Convert.ToInt32(row["id"]);
                newRow["mydate"] = Convert.ToDateTime(row["mydate"]);
                newRow["text"] = row["text"].ToString();
                var jmInfo = GlobalCurrent.종목정보찾기(row["shcode"].ToString());
                if (jmInfo != null)
                {
                    newRow["jmName"] = jmInfo[1];
                    newRow["jmGb"] = jmInfo[2];
                    newRow["jmGbShcodeNameText"] = jmInfo[2] + " " + row["shcode"]?.ToString() + " " + jmInfo[1];
                }
                정보모임테이블.Rows.Add(newRow);
            }
            정보모임테이블.AcceptChanges();
            return 정보모임테이블.Rows.Count;
        }

        // ---- DayBong ----

        /// <summary>
        /// 서버에서 일봉 데이터 조회하여 반환
        /// </summary>
        public static List<BongDay> GetDayBong(int _cnt, string _shcode)
        {
            // A missing connection and a failed request both return an empty list, the same result
            // as a stock with no bars.
            if (Server == null || !Server.IsConnected) return new List<BongDay>();

            try
            {
                return Server.RequestDayList(_shcode, _cnt);
            }
            catch (Exception) { return new List<BongDay>(); }
        }

        /// <summary>
        /// 전체 종목 일봉 데이터 일괄 조회
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<BongDay>> GetDayBongAll()
        {
            if (Server == null || !Server.IsConnected)
                return new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<BongDay>>();
            // As with GetDayBong, a disconnect or an exception yields an empty dictionary.
            try { return Server.RequestDayListAll(); }
            catch (Exception) { return new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<BongDay>>(); }
        }

        // ============================================================
        // Finance 서버 캐시
        // ============================================================

        // ── Finance 로드 및 캐시 ──
        private static void LoadFinanceFromServer()
        {
            // 216B 레코드 단일 binary 요청. 재호출 시 캐시 전체를 새 데이터로 교체.
            var records = BinParser.ParseFinance(Server.RequestBinary("GET_FINANCE_ALL", null, REC_FINANCE));
            // Groups by trimmed shcode, so "S1 " and "S1" share one list. Records with an empty
            // code are dropped, and records keep their reply order within each list.
            var newDict = new Dictionary<string, List<SFinanceInfo>>();
            foreach (var f in records)
            {
                string key = f.shcode?.Trim();
                if (string.IsNullOrEmpty(key)) continue;
                if (!newDict.TryGetValue(key, out var list))
                {
                    list = new List<SFinanceInfo>();
                    newDict[key] = list;
                }
                list.Add(f);
            }
            // atomic swap (다른 스레드 동시 읽기 시 부분 상태 노출 방지)
            lock (LockFinance) { _financeCache = newDict; }
        }

        /// <summary>
        /// 특정 종목의 재무정보 목록 반환 (Server 캐시 기반)
        /// </summary>
        public static List<SFinanceInfo> GetFinanceByShcode(string shcode)
        {
            if (string.IsNullOrEmpty(shcode)) return new List<SFinanceInfo>();
            lock (LockFinance)
            {
                // The lookup key is trimmed the same way the load trims keys. A hit returns the
                // cached list instance, and a miss returns a new empty list.
                if (_financeCache.TryGetValue(shcode.Trim(), out var list))
                    return list;
            }
            return new List<SFinanceInfo>();
        }

        // ============================================================
        // DIAGONAL (사선) 조회/저장/삭제
        // ============================================================

        /// <summary>
        /// 주기 문자열을 숫자로 변환 (월=5, 주=4, 일=3, 분N=2, 초N=1, 나머지=0)
        /// </summary>
        private static int JoogiLevel(string j)
        {
            // Only exact matches count for the longer periods, while minutes and seconds match by
            // prefix. For example, " 분5 " trims to "분5" and gives 2, and an empty or unknown
            // string gives 0.
            if (string.IsNullOrEmpty(j)) return 0;
            j = j.Trim();
            if (j == "월") return 5;
            if (j == "주") return 4;
            if (j == "일") return 3;
            if (j.StartsWith("분")) return 2;
            if (j.StartsWith("초")) return 1;
            return 0;
        }

        /// <summary>
        /// 캐시에서 그룹+종목별 사선 데이터 필터링 반환
        /// linetype == 1 인 라인 중 joogi level이 현재 주기(joogi)보다 높거나 같은 것만 반환
        /// (예: 월 차트에서는 월 사선만, 초 차트에서는 초/분/일/주/월 사선 모두 표시)
        /// </summary>
        public static List<DiagonalItem> GetDiagonals(int groupid, string shcode, string joogi)
        {
            // A line is kept when its level is at least the chart's level. On a "일" chart (level
            // 3), "월", "주" and "일" lines show but "분5" lines do not. An unknown chart joogi (level
            // 0) shows every diagonal of the group and shcode.
            int currentLevel = JoogiLevel(joogi);
            var result = new List<DiagonalItem>();
            lock (LockLine)
            {
                if (ServerLine == null) return result;
                foreach (var line in ServerLine)
                {
                    if (line.groupid == groupid && line.shcode == shcode && line.linetype == 1)
                    {
                        int lineLevel = JoogiLevel(line.joogi);
                        if (lineLevel >= currentLevel)
                        {
                            DateTime d1, d2;
                            try
                            {
                                // Dates are stored as DateTime ticks. Zero ticks become
                                // DateTime.MinValue, and a tick count outside DateTime's range
                                // throws, so that line is logged and skipped instead of failing
                                // the whole list.
                                d1 = line.date1 != 0 ? new DateTime(line.date1) : DateTime.MinValue;
                                d2 = line.date2 != 0 ? new DateTime(line.date2) : DateTime.MinValue;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                MyLog.WriteNetLog($"[GetDiagonals] 비정상 Ticks 스킵 id={line.id} d1={line.date1} d2={line.date2}");
                                continue;
                            }
                            result.Add(new DiagonalItem
                            {
                                Id = line.id,
                                GroupId = line.groupid,
                                Shcode = line.shcode,
                                Joogi = line.joogi,
                                Date1 = d1,
                                Price1 = line.price1,
                                Date2 = d2,
                                Price2 = line.price2,
                                Color = line.color,
                                Thickness = line.thickness
                            });
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 사선 저장 (INSERT). 새 id 반환 + 캐시 등록
        /// </summary>
        public static int InsertDiagonal(DiagonalItem item)
        {
            // The payload mirrors the horizontal-line format, with value 0, linetype 1 and both
            // dates as ticks, so GetDiagonals can rebuild them with new DateTime(ticks).
            var lineInfo = new Dictionary<string, object>
            {
                { "groupid", item.GroupId },
                { "shcode", item.Shcode },
                { "value", 0 },
                { "joogi", item.Joogi ?? "" },
                { "linetype", 1 },
                { "date1", item.Date1.Ticks },
                { "price1", item.Price1 },
                { "date2", item.Date2.Ticks },
                { "price2", item.Price2 },
                { "color", item.Color },
                { "thickness", item.Thickness }
            };
            // A null Server gives a null response and therefore newId 0.
            var resp = Server?.SendRequest("SAVE_LINE",
                new Dictionary<string, object> { { "action", "ADD" }, { "groupid", item.GroupId }, { "shcode", item.Shcode }, { "line", lineInfo } });
            int newId = 0;
            if (resp != null && resp.data != null) int.TryParse(resp.data.ToString(), out newId);
            // The diagonal is cached only with a server id, so the id handed to DeleteDiagonal and
            // UpdateDiagonal later matches the server's row.
            if (newId > 0)
            {
                lock (LockLine)
                    ServerLine.Add(new SLineInfo
                    {
                        id = newId, groupid = item.GroupId, shcode = item.Shcode,
                        joogi = item.Joogi, value = 0, linetype = 1,
                        date1 = item.Date1.Ticks, price1 = item.Price1,
                        date2 = item.Date2.Ticks, price2 = item.Price2,
                        color = item.Color, thickness = item.Thickness
                    });
            }
            else
                MyLog.AddLogMM($"[InsertDiagonal] 응답 id 미수신(newId={newId}) — 로컬 등록 보류({item.Shcode}). 차트 재로드로 정합.");
            // Returns 0 when no id came back.
            return newId;
        }

        /// <summary>
        /// 사선 삭제 (DELETE). 서버 캐시에서도 제거.
        /// </summary>
        public static void DeleteDiagonal(int id, int groupid, string shcode)
        {
            // 유효 id 없으면 서버 DELETE + 캐시 제거 생략. 차트 재로드로 정합.
            if (id <= 0)
            {
                MyLog.AddLogMM($"[DeleteDiagonal] 유효 id 없음(id={id}) — 삭제 생략({shcode}). 차트 재로드로 정합.");
                return;
            }
            // The cache entry is removed whatever the server answered, and only an entry with
            // linetype 1 is affected.
            Server?.SendRequest("SAVE_LINE",
                new Dictionary<string, object> { { "action", "DELETE" }, { "groupid", groupid }, { "shcode", shcode }, { "id", id } });
            lock (LockLine)
            {
                ServerLine.RemoveAll(l => l.id == id && l.linetype == 1);
            }
        }

        /// <summary>
        /// 모든 사선 일괄 삭제
        /// </summary>
        public static void DeleteAllDiagonals(int groupid, string shcode)
        {
            // Sends linetype 1 with DELETE_ALL, so horizontal lines of the same stock are left
            // alone, on the server and in the cache.
            Server?.SendRequest("SAVE_LINE",
                new Dictionary<string, object> { { "action", "DELETE_ALL" }, { "groupid", groupid }, { "shcode", shcode }, { "linetype", 1 } });
            lock (LockLine)
            {
                ServerLine.RemoveAll(l =>
                    l.groupid == groupid && l.shcode == shcode && l.linetype == 1);
            }
        }

        /// <summary>
        /// 해당 종목의 수평선(linetype 0) 일괄 삭제
        /// </summary>
        public static void DeleteAllLines(int groupid, string shcode)
        {
            // The horizontal-line counterpart of DeleteAllDiagonals. A chart's diagonals are not
            // touched.
            Server?.SendRequest("SAVE_LINE",
                new Dictionary<string, object> { { "action", "DELETE_ALL" }, { "groupid", groupid }, { "shcode", shcode }, { "linetype", 0 } });
            lock (LockLine)
            {
                ServerLine.RemoveAll(l =>
                    l.groupid == groupid && l.shcode == shcode && l.linetype == 0);
            }
        }

        /// <summary>
        /// 사선 UPDATE (date1, price1, date2, price2). 서버 캐시도 갱신.
        /// </summary>
        public static void UpdateDiagonal(DiagonalItem item)
        {
            // The full line is sent, including joogi, color and thickness, and is matched on the
            // server by the id in the payload.
            var lineInfo = new Dictionary<string, object>
            {
                { "id", item.Id },
                { "groupid", item.GroupId },
                { "shcode", item.Shcode },
                { "value", 0 },
                { "joogi", item.Joogi ?? "" },
                { "linetype", 1 },
                { "date1", item.Date1.Ticks },
                { "price1", item.Price1 },
                { "date2", item.Date2.Ticks },
                { "price2", item.Price2 },
                { "color", item.Color },
                { "thickness", item.Thickness }
            };
            Server?.SendRequest("SAVE_LINE",
                new Dictionary<string, object> { { "action", "UPDATE" }, { "groupid", item.GroupId }, { "shcode", item.Shcode }, { "line", lineInfo } });
            lock (LockLine)
            {
                // Matches only a diagonal with this id. An id not in the cache leaves the cache
                // unchanged even though the request was sent.
                var existing = ServerLine.Find(l => l.id == item.Id && l.linetype == 1);
                if (existing != null)
                {
                    existing.date1 = item.Date1.Ticks;
                    existing.price1 = item.Price1;
                    existing.date2 = item.Date2.Ticks;
                    existing.price2 = item.Price2;
                }
            }
        }
    }
}
