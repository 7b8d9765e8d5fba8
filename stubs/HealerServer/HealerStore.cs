// 대역(stand-in): HEALER 서버 (회사 자체 TCP 서버 — 여기서는 구할 수 없다). 이 파일은 명령별 처리와 데이터를 맡는다.
// 클라이언트(src/HEALER/MySocket.cs, src/HEALER/HealerClient.cs, ucBookmark/ucJmInfor)가 실제로 보내는 명령만 있다.
// 바이너리 레코드 배치는 src/BinParser.cs 와 HealerClient.ParseDayRecord 그대로: little-endian, UTF-8 고정폭 NUL 채움, 날짜 = DateTime.Ticks.
// 데이터: data/seed.json (처음 상태 + 늘 읽는 참조 데이터), 바뀌는 것은 store.json 에 바뀔 때마다 통째로 쓴다.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HealerServerStandIn
{
    /// <summary>요청 거절: JSON 이면 result "ERROR" + msg, 바이너리면 길이 0 응답</summary>
    public sealed class RefuseException : Exception { public RefuseException(string m) : base(m) { } }

    /// <summary>한 연결의 로그인 상태</summary>
    public sealed class Session { public bool LoggedIn; public int Useridint = -1, Groupid = -1; }

    /// <summary>다른 클라이언트에 보낼 NOTIFY. Group 이 있으면 그 그룹에 로그인한 연결에만.</summary>
    public sealed class Push { public string Cmd; public object Data; public int? Group; }

    // ── 저장 레코드 (seed.json / store.json 과 같은 이름) ──
    public sealed class UserRec { public string loginId; public int useridint, groupid, brokerNo; }
    public sealed class BmParent { public int ID, useridint; public string groupName; public int soonsu; }
    public sealed class BmChild { public int ID, useridint, bookmarkPid; public string shcode; public int soonsu; }
    public sealed class FmRec { public int ID; public int? daysAgo; public DateTime? date; public string shcode, type, beego; }
    public sealed class LineRec
    {
        public int id, groupid; public string shcode; public int value; public string joogi; public int linetype;
        public long date1; public double price1; public long date2; public double price2; public int color, thickness;
        public int? daysAgo1, daysAgo2;                 // seed 의 사선: 날짜는 평일 n일 전, 값이 0인 가격은 그날 일봉 고가
    }
    public sealed class ThemaRec { public int id; public string themaName; }
    public sealed class ThemaJmRec { public int ID, themaid; public string shcode, rank, memo; }
    public sealed class ScenarioRec { public int useridint; public string shcode, datetime, scenario; }
    public sealed class JminforRec { public int id; public string shcode; public int? daysAgo; public string time; public DateTime? mydate; public string text; }
    public sealed class ReasonRec { public int id; public int? daysAgo; public DateTime? mydate; public string shcode; public double rate; public string sayoo; }
    public sealed class ReportRec { public int? daysAgo; public DateTime? myDate; public string report; }
    public sealed class MeetingRec { public int id; public DateTime mydate; public string text; }
    public sealed class JmRec { public string sCode, pCode, name, market; public long botongCnt, usunCnt, youtongCnt, sangjangCnt; public double basePrice; }
    public sealed class BookmarkTemplate { public string groupName; public List<string> shcodes = new List<string>(); }
    public sealed class ScenarioTemplate { public string shcode, scenario; }

    public sealed class Db
    {
        public int defaultGroupId = 1, nextId = 1000;
        // 참조 데이터 (늘 seed.json 에서)
        public List<JmRec> jm = new List<JmRec>();
        public List<ThemaRec> themas = new List<ThemaRec>();
        public List<ThemaJmRec> themaJm = new List<ThemaJmRec>();
        public List<ReportRec> reasonReports = new List<ReportRec>();
        public List<JObject> finance = new List<JObject>();
        public List<BookmarkTemplate> newUserBookmarks = new List<BookmarkTemplate>();
        public List<ScenarioTemplate> newUserScenarios = new List<ScenarioTemplate>();
        // 바뀌는 데이터 (store.json)
        public List<UserRec> users = new List<UserRec>();
        public List<BmParent> bookmarkParents = new List<BmParent>();
        public List<BmChild> bookmarkChildren = new List<BmChild>();
        public List<ScenarioRec> scenarios = new List<ScenarioRec>();
        public List<MeetingRec> meetings = new List<MeetingRec>();
        public List<FmRec> fm = new List<FmRec>();
        public List<LineRec> lines = new List<LineRec>();
        public List<JminforRec> jminfor = new List<JminforRec>();
        public List<ReasonRec> reasons = new List<ReasonRec>();
    }

    public sealed class HealerStore
    {
        public static readonly HashSet<string> BinaryCmds = new HashSet<string> {
            "GET_BOOKMARK_PARENT", "GET_BOOKMARK_CHILD", "GET_FM", "GET_LINE", "GET_THEMA", "GET_THEMAJM_ALL", "GET_THEMAJM",
            "GET_FINANCE_ALL", "GET_DAY", "GET_DAY_ALL" };
        private static readonly string[] MutableKeys = {
            "nextId", "users", "bookmarkParents", "bookmarkChildren", "scenarios", "meetings", "fm", "lines", "jminfor", "reasons" };
        private static readonly string[] FinanceFields = {
            "sales", "op", "opReported", "np", "npCtrl", "npNon", "asset", "liability", "equity", "equityCtrl", "equityNon", "capital",
            "debtRatio", "reserveRatio", "opMargin", "npMargin", "roa", "roe", "eps", "bps", "dps", "per", "pbr", "shares", "divYield" };
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        private readonly object _lock = new object();
        private readonly string _storePath;
        private readonly Db _db;
        private readonly Dictionary<string, double> _basePrice;
        private DateTime _daysFor;                       // _days 를 만든 날
        private Dictionary<string, List<Bar>> _days;

        private sealed class Bar { public DateTime D; public int O, H, L, C, V; public long Amount; }

        public HealerStore(string seedPath, string storePath)
        {
            _storePath = storePath;
            var seed = JObject.Parse(File.ReadAllText(seedPath, Encoding.UTF8));     // seed.json 맨 위 // 주석은 무시된다
            if (!string.IsNullOrEmpty(storePath) && File.Exists(storePath))
            {
                var store = JObject.Parse(File.ReadAllText(storePath, Encoding.UTF8));
                foreach (var k in MutableKeys)
                    if (store[k] != null) seed[k] = store[k];
            }
            _db = seed.ToObject<Db>();
            _basePrice = _db.jm.ToDictionary(x => Code(x.sCode), x => x.basePrice);
            // seed 항목에 id 붙이기 (store 에서 온 것은 이미 있다)
            int max = new[] { _db.nextId - 1 }
                .Concat(_db.bookmarkParents.Select(x => x.ID)).Concat(_db.bookmarkChildren.Select(x => x.ID))
                .Concat(_db.fm.Select(x => x.ID)).Concat(_db.lines.Select(x => x.id)).Concat(_db.jminfor.Select(x => x.id))
                .Concat(_db.reasons.Select(x => x.id)).Concat(_db.meetings.Select(x => x.id)).Max();
            _db.nextId = max + 1;
            foreach (var x in _db.fm) if (x.ID <= 0) x.ID = NextId();
            foreach (var x in _db.lines) if (x.id <= 0) x.id = NextId();
            foreach (var x in _db.jminfor) if (x.id <= 0) x.id = NextId();
            foreach (var x in _db.reasons) if (x.id <= 0) x.id = NextId();
        }

        private int NextId() => _db.nextId++;

        private void Save()
        {
            if (string.IsNullOrEmpty(_storePath)) return;
            var all = JObject.FromObject(_db, JsonSerializer.Create(JsonSettings));
            var o = new JObject();
            foreach (var k in MutableKeys) o[k] = all[k];
            string dir = Path.GetDirectoryName(Path.GetFullPath(_storePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string tmp = _storePath + ".tmp";
            File.WriteAllText(tmp, o.ToString(Formatting.Indented), new UTF8Encoding(false));
            if (File.Exists(_storePath)) File.Delete(_storePath);
            File.Move(tmp, _storePath);
        }

        // ============ 명령 ============

        /// <summary>byte[] = 바이너리 본문, 그 밖 = JSON data. 거절은 RefuseException.</summary>
        public object Handle(Session s, string cmd, JObject p, List<Push> pushes)
        {
            lock (_lock)
            {
                switch (cmd)
                {
                    case "LOGIN": return Login(s, p);

                    // ── 북마크 (사용자별, 푸시 없음) ──
                    case "GET_BOOKMARK_PARENT":
                    {
                        int u = Int(p, "useridint") ?? s.Useridint;
                        return Records(_db.bookmarkParents.Where(x => x.useridint == u).OrderBy(x => x.soonsu).ThenBy(x => x.ID).ToList(), 52, (b, o, x) =>
                        { I32(b, o, x.ID); I32(b, o + 4, x.useridint); Str(b, o + 8, 40, x.groupName); I32(b, o + 48, x.soonsu); });
                    }
                    case "GET_BOOKMARK_CHILD":
                    {
                        int u = Int(p, "useridint") ?? s.Useridint;
                        return Records(_db.bookmarkChildren.Where(x => x.useridint == u).OrderBy(x => x.bookmarkPid).ThenBy(x => x.soonsu).ThenBy(x => x.ID).ToList(), 22, (b, o, x) =>
                        { I32(b, o, x.ID); I32(b, o + 4, x.useridint); I32(b, o + 8, x.bookmarkPid); Str(b, o + 12, 6, x.shcode); I32(b, o + 18, x.soonsu); });
                    }
                    case "SAVE_BOOKMARK_PARENT":
                    {
                        int u = Int(p, "useridint") ?? s.Useridint;
                        if (u <= 0) throw Refuse("useridint 가 없습니다");
                        string name = Need(p, "groupName").Trim();
                        if (name.Length == 0) throw Refuse("groupName 이 비었습니다");
                        int soonsu = Int(p, "soonsu") ?? -1;
                        if (soonsu < 0) soonsu = _db.bookmarkParents.Where(x => x.useridint == u).Select(x => x.soonsu + 1).DefaultIfEmpty(0).Max();
                        var rec = new BmParent { ID = NextId(), useridint = u, groupName = name, soonsu = soonsu };
                        _db.bookmarkParents.Add(rec);
                        Save();
                        return rec;
                    }
                    case "UPDATE_BOOKMARK_PARENT":
                    {
                        var rec = Find(_db.bookmarkParents, x => x.ID, NeedId(p));
                        string name = Need(p, "groupName").Trim();
                        if (name.Length == 0) throw Refuse("groupName 이 비었습니다");
                        rec.groupName = name;
                        int? soonsu = Int(p, "soonsu");
                        if (soonsu >= 0) rec.soonsu = soonsu.Value;
                        Save();
                        return rec;
                    }
                    case "DELETE_BOOKMARK_PARENT":
                    {
                        var rec = Find(_db.bookmarkParents, x => x.ID, NeedId(p));
                        _db.bookmarkParents.Remove(rec);
                        _db.bookmarkChildren.RemoveAll(x => x.bookmarkPid == rec.ID);
                        Save();
                        return null;
                    }
                    case "SAVE_BOOKMARK_CHILD":
                    {
                        int pid = Int(p, "bookmarkPid") ?? throw Refuse("bookmarkPid 가 없습니다");
                        var parent = _db.bookmarkParents.FirstOrDefault(x => x.ID == pid) ?? throw Refuse("없는 북마크 그룹: " + pid);
                        string sh = Code(Need(p, "shcode"));
                        if (sh.Length == 0) throw Refuse("shcode 가 비었습니다");
                        var same = _db.bookmarkChildren.FirstOrDefault(x => x.bookmarkPid == pid && x.shcode == sh);
                        if (same != null) return same;
                        int soonsu = Int(p, "soonsu") ?? -1;
                        if (soonsu < 0) soonsu = _db.bookmarkChildren.Where(x => x.bookmarkPid == pid).Select(x => x.soonsu + 1).DefaultIfEmpty(0).Max();
                        var rec = new BmChild { ID = NextId(), useridint = Int(p, "useridint") ?? parent.useridint, bookmarkPid = pid, shcode = sh, soonsu = soonsu };
                        _db.bookmarkChildren.Add(rec);
                        Save();
                        return rec;
                    }
                    case "DELETE_BOOKMARK_CHILD":
                    {
                        var rec = Find(_db.bookmarkChildren, x => x.ID, NeedId(p));
                        _db.bookmarkChildren.Remove(rec);
                        Save();
                        return null;
                    }
                    case "SAVE_BOOKMARK":   // ucBookmark.SaveBookmarkToServer: parents/children 는 JSON 문자열. 있는 ID 의 이름·순서만 고친다.
                    {
                        foreach (var x in JsonList(p["parents"]))
                        {
                            var rec = _db.bookmarkParents.FirstOrDefault(r => r.ID == (Int(x, "ID") ?? 0));
                            if (rec == null) continue;
                            string name = Str(x, "groupName")?.Trim();
                            if (!string.IsNullOrEmpty(name)) rec.groupName = name;
                            rec.soonsu = Int(x, "soonsu") ?? rec.soonsu;
                        }
                        foreach (var x in JsonList(p["children"]))
                        {
                            var rec = _db.bookmarkChildren.FirstOrDefault(r => r.ID == (Int(x, "ID") ?? 0));
                            if (rec == null) continue;
                            rec.soonsu = Int(x, "soonsu") ?? rec.soonsu;
                            rec.bookmarkPid = Int(x, "bookmarkPid") ?? rec.bookmarkPid;
                        }
                        Save();
                        return null;
                    }

                    // ── FM (공유, NOTIFY_FM) ──
                    case "GET_FM":
                        return Records(_db.fm.OrderBy(FmDate).ThenBy(x => x.ID).ToList(), 130, (b, o, x) =>
                        { I32(b, o, x.ID); I64(b, o + 4, FmDate(x).Ticks); Str(b, o + 12, 6, x.shcode); Str(b, o + 18, 12, x.type); Str(b, o + 30, 100, x.beego); });
                    case "SAVE_FM":
                    {
                        var rec = new FmRec { date = NeedDate(p, "date"), shcode = Code(Need(p, "shcode")), type = Str(p, "type") ?? "", beego = Str(p, "beego") ?? "" };
                        if (rec.shcode.Length == 0) throw Refuse("shcode 가 비었습니다");
                        rec.ID = NextId();
                        _db.fm.Add(rec);
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_FM", Data = new { action = "ADD", id = rec.ID, info = FmInfo(rec) } });
                        return FmInfo(rec);
                    }
                    case "UPDATE_FM":
                    case "UPDATE_FM_TYPE":
                    {
                        var rec = Find(_db.fm, x => x.ID, NeedId(p));
                        if (cmd == "UPDATE_FM") { rec.date = NeedDate(p, "date"); rec.daysAgo = null; }
                        else rec.type = Need(p, "type");
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_FM", Data = new { action = "UPDATE", id = rec.ID, info = FmInfo(rec) } });
                        return FmInfo(rec);
                    }
                    case "DELETE_FM":
                    {
                        var rec = Find(_db.fm, x => x.ID, NeedId(p));
                        _db.fm.Remove(rec);
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_FM", Data = new { action = "DELETE", id = rec.ID } });
                        return null;
                    }
                    case "SAVE_MEETING":
                    {
                        var rec = new MeetingRec { mydate = NeedDate(p, "mydate"), text = Need(p, "text") };
                        if (rec.text.Trim().Length == 0) throw Refuse("text 가 비었습니다");
                        rec.id = NextId();
                        _db.meetings.Add(rec);
                        Save();
                        return new { id = rec.id };
                    }

                    // ── 종목 ──
                    case "GET_JM":
                        return _db.jm.Select(x => new { x.sCode, x.pCode, x.name, x.market, x.botongCnt, x.usunCnt, x.youtongCnt, x.sangjangCnt }).ToList();
                    case "GET_DAY":
                    {
                        string sh = Code(Str(p, "shcode") ?? "");
                        int cnt = Int(p, "cnt") ?? 0;
                        var bars = Days().TryGetValue(sh, out var list) ? list : new List<Bar>();
                        if (cnt > 0 && cnt < bars.Count) bars = bars.GetRange(bars.Count - cnt, cnt);
                        return DayRecords(sh, bars);
                    }
                    case "GET_DAY_ALL":
                    {
                        var parts = Days().Select(kv => DayRecords(kv.Key, kv.Value)).ToList();
                        return parts.SelectMany(x => x).ToArray();
                    }
                    case "GET_FINANCE_ALL":
                        return Records(_db.finance, 216, WriteFinance);

                    // ── 라인 (그룹 공유, NOTIFY_LINE) ──
                    case "GET_LINE":
                    {
                        int g = Int(p, "groupid") ?? s.Groupid;
                        return Records(_db.lines.Where(x => x.groupid == g).OrderBy(x => x.id).ToList(), 66, (b, o, x) =>
                        {
                            I32(b, o, x.groupid); Str(b, o + 4, 6, x.shcode); I32(b, o + 10, x.id); I32(b, o + 14, x.value);
                            Str(b, o + 18, 4, x.joogi); I32(b, o + 22, x.linetype);
                            var (d1, p1, d2, p2) = LinePoints(x);
                            I64(b, o + 26, d1); F64(b, o + 34, p1); I64(b, o + 42, d2); F64(b, o + 50, p2);
                            I32(b, o + 58, x.color); I32(b, o + 62, x.thickness);
                        });
                    }
                    case "SAVE_LINE": return SaveLine(s, p, pushes);

                    // ── 테마 (클라이언트는 읽기만 한다) ──
                    case "GET_THEMA":
                        return Records(_db.themas.OrderBy(x => x.id).ToList(), 64, (b, o, x) => { I32(b, o, x.id); Str(b, o + 4, 60, x.themaName); });
                    case "GET_THEMAJM_ALL":
                    case "GET_THEMAJM":
                    {
                        int? tid = cmd == "GET_THEMAJM" ? (Int(p, "themaid") ?? throw Refuse("themaid 가 없습니다")) : (int?)null;
                        var rows = _db.themaJm.Where(x => tid == null || x.themaid == tid).OrderBy(x => x.themaid)
                            .ThenBy(x => int.TryParse(x.rank, out int r) ? r : int.MaxValue).ThenBy(x => x.ID).ToList();
                        return Records(rows, 1017, (b, o, x) =>
                        { I32(b, o, x.ID); I32(b, o + 4, x.themaid); Str(b, o + 8, 6, x.shcode); Str(b, o + 14, 3, x.rank); Str(b, o + 17, 1000, x.memo); });
                    }

                    // ── 시나리오 (사용자별) ──
                    case "GET_SCENARIO_ALL":
                    {
                        int u = Int(p, "useridint") ?? s.Useridint;
                        return _db.scenarios.Where(x => x.useridint == u).Select(x => new { x.shcode, x.scenario, x.datetime }).ToList();
                    }
                    case "SAVE_SCENARIO":
                    {
                        int u = Int(p, "useridint") ?? s.Useridint;
                        if (u <= 0) throw Refuse("useridint 가 없습니다");
                        string sh = Code(Need(p, "shcode"));
                        if (sh.Length == 0) throw Refuse("shcode 가 비었습니다");
                        string text = Need(p, "scenario");
                        var rec = _db.scenarios.FirstOrDefault(x => x.useridint == u && x.shcode == sh);
                        if (rec == null) _db.scenarios.Add(rec = new ScenarioRec { useridint = u, shcode = sh });
                        rec.scenario = text;
                        rec.datetime = Str(p, "datetime") ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                        Save();
                        return null;
                    }

                    // ── 정보모임 jminfor (공유, NOTIFY_JMINFOR) ──
                    case "GET_JMINFOR":
                    {
                        string sh = Code(Need(p, "shcode"));
                        return _db.jminfor.Where(x => x.shcode == sh).OrderByDescending(JmDate).ThenByDescending(x => x.id).Select(JmJson).ToList();
                    }
                    case "GET_JMINFOR_FULL":
                    {
                        DateTime d = NeedDate(p, "date").Date;
                        return _db.jminfor.Where(x => JmDate(x).Date == d).OrderBy(JmDate).ThenBy(x => x.id).Select(JmJson).ToList();
                    }
                    case "GET_JMINFOR_DATES":
                        return _db.jminfor.Select(x => JmDate(x).Date).Distinct().OrderByDescending(d => d).Select(D).ToList();
                    case "SAVE_JMINFOR":
                    {
                        var rec = new JminforRec { shcode = Code(Need(p, "shcode")), mydate = NeedDate(p, "mydate"), text = Need(p, "text") };
                        if (rec.shcode.Length == 0 || rec.text.Trim().Length == 0) throw Refuse("shcode 와 text 가 있어야 합니다");
                        rec.id = NextId();
                        _db.jminfor.Add(rec);
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_JMINFOR", Data = new { action = "ADD", id = rec.id, rec.shcode } });
                        return new { id = rec.id };
                    }
                    case "UPDATE_JMINFOR":
                    {
                        var rec = Find(_db.jminfor, x => x.id, NeedId(p));
                        rec.text = Need(p, "text");
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_JMINFOR", Data = new { action = "UPDATE", id = rec.id, rec.shcode } });
                        return new { id = rec.id };
                    }
                    case "DELETE_JMINFOR":
                    {
                        var rec = Find(_db.jminfor, x => x.id, NeedId(p));
                        _db.jminfor.Remove(rec);
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_JMINFOR", Data = new { action = "DELETE", id = rec.id, rec.shcode } });
                        return null;
                    }

                    // ── 등락사유 reason (공유, NOTIFY_REASON) ──
                    case "GET_REASON":
                    {
                        DateTime d = NeedDate(p, "date").Date;
                        return _db.reasons.Where(x => RsDate(x) == d).OrderByDescending(x => x.rate).ThenBy(x => x.id).Select(RsJson).ToList();
                    }
                    case "GET_REASON_VIEW":
                    {
                        string sh = Code(Need(p, "shcode"));
                        return _db.reasons.Where(x => x.shcode == sh).OrderByDescending(RsDate).ThenByDescending(x => x.id).Select(RsJson).ToList();
                    }
                    case "GET_REASON_REPORT":
                        return _db.reasonReports.Select(x => new { d = x.daysAgo.HasValue ? Weekday(x.daysAgo.Value) : (x.myDate ?? DateTime.MinValue).Date, x.report })
                            .OrderByDescending(x => x.d).Select(x => new { myDate = D(x.d), x.report }).ToList();
                    case "SAVE_REASON":
                    {
                        var rec = new ReasonRec { mydate = NeedDate(p, "mydate").Date, shcode = Code(Need(p, "shcode")), rate = Dbl(p, "rate") ?? 0, sayoo = Need(p, "sayoo") };
                        if (rec.shcode.Length == 0 || rec.sayoo.Trim().Length == 0) throw Refuse("shcode 와 sayoo 가 있어야 합니다");
                        rec.id = NextId();
                        _db.reasons.Add(rec);
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_REASON", Data = new { action = "ADD", id = rec.id.ToString(Inv), rec.shcode } });
                        return new { id = rec.id.ToString(Inv) };
                    }
                    case "UPDATE_REASON":
                    {
                        var rec = Find(_db.reasons, x => x.id, NeedId(p));
                        rec.rate = Dbl(p, "rate") ?? rec.rate;
                        rec.sayoo = Str(p, "sayoo") ?? rec.sayoo;
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_REASON", Data = new { action = "UPDATE", id = rec.id.ToString(Inv), rec.shcode } });
                        return new { id = rec.id.ToString(Inv) };
                    }
                    case "DELETE_REASON":
                    {
                        var rec = Find(_db.reasons, x => x.id, NeedId(p));
                        _db.reasons.Remove(rec);
                        Save();
                        pushes.Add(new Push { Cmd = "NOTIFY_REASON", Data = new { action = "DELETE", id = rec.id.ToString(Inv), rec.shcode } });
                        return null;
                    }

                    default:
                        throw Refuse("알 수 없는 명령: " + cmd);
                }
            }
        }

        private object Login(Session s, JObject p)
        {
            string id = Str(p, "loginId")?.Trim();
            if (string.IsNullOrEmpty(id)) throw Refuse("loginId 가 없습니다");
            var u = _db.users.FirstOrDefault(x => x.loginId == id);
            if (u == null)
            {
                // 처음 보는 로그인 id: 새 사용자 번호 + 기본 북마크 그룹·시나리오
                u = new UserRec { loginId = id, useridint = _db.users.Select(x => x.useridint + 1).DefaultIfEmpty(1001).Max(), groupid = _db.defaultGroupId, brokerNo = Int(p, "brokerNo") ?? 0 };
                _db.users.Add(u);
                int soonsu = 0;
                foreach (var t in _db.newUserBookmarks)
                {
                    var parent = new BmParent { ID = NextId(), useridint = u.useridint, groupName = t.groupName, soonsu = soonsu++ };
                    _db.bookmarkParents.Add(parent);
                    int cs = 0;
                    foreach (var sh in t.shcodes)
                        _db.bookmarkChildren.Add(new BmChild { ID = NextId(), useridint = u.useridint, bookmarkPid = parent.ID, shcode = sh, soonsu = cs++ });
                }
                foreach (var t in _db.newUserScenarios)
                    _db.scenarios.Add(new ScenarioRec { useridint = u.useridint, shcode = t.shcode, scenario = t.scenario, datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Inv) });
                Save();
            }
            s.LoggedIn = true;
            s.Useridint = u.useridint;
            s.Groupid = u.groupid;
            return new { useridint = u.useridint, groupid = u.groupid };
        }

        private object SaveLine(Session s, JObject p, List<Push> pushes)
        {
            string action = (Str(p, "action") ?? "").ToUpperInvariant();
            var line = p["line"] as JObject;
            string sh = Code(Str(p, "shcode") ?? Str(line, "shcode") ?? "");
            int g = Int(p, "groupid") ?? Int(line, "groupid") ?? s.Groupid;
            switch (action)
            {
                case "ADD":
                {
                    if (line == null) throw Refuse("line 이 없습니다");
                    if (sh.Length == 0) throw Refuse("shcode 가 없습니다");
                    var rec = new LineRec { id = NextId(), groupid = g, shcode = sh };
                    ApplyLine(rec, line);
                    _db.lines.Add(rec);
                    Save();
                    pushes.Add(new Push { Cmd = "NOTIFY_LINE", Group = g, Data = new { action = "ADD", groupid = g, shcode = sh, id = rec.id, line = LineJson(rec) } });
                    return rec.id;                                   // data = 새 id (숫자 그대로)
                }
                case "UPDATE":
                {
                    if (line == null) throw Refuse("line 이 없습니다");
                    var rec = Find(_db.lines, x => x.id, Int(line, "id") ?? Int(p, "id") ?? throw Refuse("line.id 가 없습니다"));
                    var (d1, p1, d2, p2) = LinePoints(rec);              // seed 의 상대 날짜를 절대값으로 굳힌 뒤 덮어쓴다
                    rec.date1 = d1; rec.price1 = p1; rec.date2 = d2; rec.price2 = p2; rec.daysAgo1 = rec.daysAgo2 = null;
                    ApplyLine(rec, line);
                    Save();
                    pushes.Add(new Push { Cmd = "NOTIFY_LINE", Group = rec.groupid, Data = new { action = "UPDATE", rec.groupid, rec.shcode, rec.id, line = LineJson(rec) } });
                    return null;
                }
                case "DELETE":
                {
                    var rec = Find(_db.lines, x => x.id, NeedId(p));
                    _db.lines.Remove(rec);
                    Save();
                    pushes.Add(new Push { Cmd = "NOTIFY_LINE", Group = rec.groupid, Data = new { action = "DELETE", rec.groupid, rec.shcode, rec.id } });
                    return null;
                }
                case "DELETE_ALL":
                {
                    if (sh.Length == 0) throw Refuse("shcode 가 없습니다");
                    int lt = Int(p, "linetype") ?? throw Refuse("linetype 이 없습니다");
                    _db.lines.RemoveAll(x => x.groupid == g && x.shcode == sh && x.linetype == lt);
                    Save();
                    pushes.Add(new Push { Cmd = "NOTIFY_LINE", Group = g, Data = new { action = "DELETE_ALL", groupid = g, shcode = sh, linetype = lt } });
                    return null;
                }
                default:
                    throw Refuse("알 수 없는 action: " + action);
            }
        }

        private static void ApplyLine(LineRec r, JObject l)
        {
            r.value = Int(l, "value") ?? r.value;
            r.joogi = Str(l, "joogi") ?? r.joogi ?? "";
            r.linetype = Int(l, "linetype") ?? r.linetype;
            r.date1 = Long(l, "date1") ?? r.date1;
            r.price1 = Dbl(l, "price1") ?? r.price1;
            r.date2 = Long(l, "date2") ?? r.date2;
            r.price2 = Dbl(l, "price2") ?? r.price2;
            r.color = Int(l, "color") ?? r.color;
            r.thickness = Int(l, "thickness") ?? r.thickness;
        }

        private object LineJson(LineRec r)
        {
            var (d1, p1, d2, p2) = LinePoints(r);
            return new { r.groupid, r.shcode, r.id, r.value, r.joogi, r.linetype, date1 = d1, price1 = p1, date2 = d2, price2 = p2, r.color, r.thickness };
        }

        /// <summary>사선 두 점. seed 의 daysAgo1/2 는 평일 n일 전 날짜, 가격이 0이면 그날 일봉 고가.</summary>
        private (long, double, long, double) LinePoints(LineRec r)
        {
            (long, double) Pt(int? ago, long ticks, double price)
            {
                if (!ago.HasValue) return (ticks, price);
                DateTime d = Weekday(ago.Value);
                if (price == 0 && Days().TryGetValue(r.shcode, out var bars))
                    price = bars.FirstOrDefault(b => b.D == d)?.H ?? 0;
                return (d.Ticks, price);
            }
            var a = Pt(r.daysAgo1, r.date1, r.price1);
            var b2 = Pt(r.daysAgo2, r.date2, r.price2);
            return (a.Item1, a.Item2, b2.Item1, b2.Item2);
        }

        private static DateTime FmDate(FmRec x) => x.daysAgo.HasValue ? Weekday(x.daysAgo.Value) : (x.date ?? DateTime.MinValue).Date;
        private static object FmInfo(FmRec x) => new { ID = x.ID, DATE = D(FmDate(x)), SHCODE = x.shcode, TYPE = x.type ?? "", BEEGO = x.beego ?? "" };
        private static DateTime JmDate(JminforRec x) => x.daysAgo.HasValue
            ? Weekday(x.daysAgo.Value) + (TimeSpan.TryParse(x.time ?? "", Inv, out var t) ? t : TimeSpan.Zero)
            : x.mydate ?? DateTime.MinValue;
        private static object JmJson(JminforRec x) => new { x.id, x.shcode, mydate = JmDate(x).ToString("yyyy-MM-dd HH:mm:ss", Inv), x.text };
        private static DateTime RsDate(ReasonRec x) => x.daysAgo.HasValue ? Weekday(x.daysAgo.Value) : (x.mydate ?? DateTime.MinValue).Date;
        private static object RsJson(ReasonRec x) => new { id = x.id.ToString(Inv), mydate = D(RsDate(x)), x.shcode, x.rate, x.sayoo };
        private static string D(DateTime d) => d.ToString("yyyy-MM-dd", Inv);

        /// <summary>평일로 n일 전 (0 = 오늘, 주말이면 그 앞 금요일)</summary>
        public static DateTime Weekday(int n)
        {
            DateTime d = DateTime.Today;
            while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) d = d.AddDays(-1);
            for (int i = 0; i < n; i++)
            {
                d = d.AddDays(-1);
                while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) d = d.AddDays(-1);
            }
            return d;
        }

        // ============ 재무 ============

        private void WriteFinance(byte[] b, int o, JObject r)
        {
            Str(b, o, 6, Str(r, "shcode")); Str(b, o + 6, 1, Str(r, "rptType")); Str(b, o + 7, 1, Str(r, "term")); Str(b, o + 8, 7, Str(r, "period"));
            b[o + 15] = (byte)((bool?)r["isEst"] == true ? 1 : 0);
            double V(string k) => Dbl(r, k) ?? 0;
            double Div(double x, double y) => y == 0 ? 0 : Math.Round(x / y, 2);
            double price = _basePrice.TryGetValue(Str(r, "shcode") ?? "", out var bp) ? bp : 0;   // PER·PBR·배당수익률 = 종목의 basePrice 기준
            var v = new Dictionary<string, double>
            {
                ["opReported"] = V("op"), ["npCtrl"] = V("np"), ["npNon"] = 0, ["equityCtrl"] = V("equity"), ["equityNon"] = 0,
                ["debtRatio"] = Div(V("liability") * 100, V("equity")), ["reserveRatio"] = Div((V("equity") - V("capital")) * 100, V("capital")),
                ["opMargin"] = Div(V("op") * 100, V("sales")), ["npMargin"] = Div(V("np") * 100, V("sales")),
                ["roa"] = Div(V("np") * 100, V("asset")), ["roe"] = Div(V("np") * 100, V("equity")),
                ["eps"] = Div(V("np") * 1e8, V("shares")), ["bps"] = Div(V("equity") * 1e8, V("shares")),
            };
            v["per"] = v["eps"] > 0 ? Div(price, v["eps"]) : 0;
            v["pbr"] = Div(price, v["bps"]);
            v["divYield"] = Div(V("dps") * 100, price);
            for (int i = 0; i < FinanceFields.Length; i++)
            {
                string k = FinanceFields[i];
                F64(b, o + 16 + i * 8, r[k] != null ? V(k) : v.TryGetValue(k, out var d) ? d : 0);
            }
        }

        // ============ 일봉 (GET_DAY, 38B) ============

        /// <summary>종목마다 750 평일. 마지막 봉 = 어제(주말이면 금요일)이고 그 종가 = basePrice. 씨앗 = 종목코드.</summary>
        private Dictionary<string, List<Bar>> Days()
        {
            if (_days != null && _daysFor == DateTime.Today) return _days;
            const int N = 750;
            var all = new Dictionary<string, List<Bar>>();
            DateTime last = Weekday(DateTime.Today.DayOfWeek == DayOfWeek.Saturday || DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? 0 : 1);
            foreach (var jm in _db.jm)
            {
                string sh = Code(jm.sCode);
                ulong x = 1469598103934665603UL;
                foreach (char ch in sh) { x ^= ch; x *= 1099511628211UL; }
                double U() { x ^= x >> 12; x ^= x << 25; x ^= x >> 27; return ((x * 2685821657736338717UL) >> 11) * (1.0 / (1UL << 53)); }
                double[] rets = new double[N], closes = new double[N];
                closes[N - 1] = jm.basePrice;
                for (int i = N - 1; i > 0; i--)
                {
                    rets[i] = (U() + U() + U() + U() - 2) * 0.035;            // 하루 변동 ≈ ±2%
                    closes[i - 1] = closes[i] / (1 + rets[i]);
                }
                var bars = new List<Bar>(N);
                DateTime d = last;
                var dates = new DateTime[N];
                for (int i = N - 1; i >= 0; i--) { dates[i] = d; do d = d.AddDays(-1); while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday); }
                int prevC = Tick(closes[0], 0);
                for (int i = 0; i < N; i++)
                {
                    int c = Tick(closes[i], 0);
                    int o = i == 0 ? c : Tick(prevC * (1 + (U() - 0.5) * 0.012), 0);
                    int h = Tick(Math.Max(o, c) * (1 + U() * 0.012), 1);
                    int l = Tick(Math.Min(o, c) * (1 - U() * 0.012), -1);
                    long v = (long)(jm.sangjangCnt * 0.0015 * (0.5 + U()) * (1 + 20 * Math.Abs(rets[i])));
                    v = Math.Min(Math.Max(v, 1000), int.MaxValue);
                    bars.Add(new Bar { D = dates[i], O = o, H = h, L = l, C = c, V = (int)v, Amount = (long)(v * (h + l + c) / 3.0) });
                    prevC = c;
                }
                all[sh] = bars;
            }
            _days = all;
            _daysFor = DateTime.Today;
            return all;
        }

        /// <summary>호가 단위로 맞춤 (dir 0 반올림, 1 올림, -1 내림)</summary>
        private static int Tick(double price, int dir)
        {
            int t = price < 2000 ? 1 : price < 5000 ? 5 : price < 20000 ? 10 : price < 50000 ? 50 : price < 200000 ? 100 : price < 500000 ? 500 : 1000;
            double q = price / t;
            double r = dir > 0 ? Math.Ceiling(q) : dir < 0 ? Math.Floor(q) : Math.Round(q);
            return Math.Max(t, (int)r * t);
        }

        /// <summary>38B: ticks i64@0, shcode 6B@8, C@14, H@18, L@22, V@26 (int32), 거래대금 i64@30 — 시가 칸은 없다</summary>
        private static byte[] DayRecords(string sh, List<Bar> bars) => Records(bars, 38, (b, o, x) =>
        { I64(b, o, x.D.Ticks); Str(b, o + 8, 6, sh); I32(b, o + 14, x.C); I32(b, o + 18, x.H); I32(b, o + 22, x.L); I32(b, o + 26, x.V); I64(b, o + 30, x.Amount); });

        // ============ 바이너리·파라미터 도움 ============

        private static byte[] Records<T>(IList<T> items, int size, Action<byte[], int, T> write)
        {
            var b = new byte[items.Count * size];
            for (int i = 0; i < items.Count; i++) write(b, i * size, items[i]);
            return b;
        }
        private static void I32(byte[] b, int o, int v) => BitConverter.GetBytes(v).CopyTo(b, o);
        private static void I64(byte[] b, int o, long v) => BitConverter.GetBytes(v).CopyTo(b, o);
        private static void F64(byte[] b, int o, double v) => BitConverter.GetBytes(v).CopyTo(b, o);
        /// <summary>UTF-8 고정폭, 남는 칸은 NUL. 넘치면 글자 경계에서 자른다.</summary>
        private static void Str(byte[] b, int o, int len, string s)
        {
            byte[] u = Encoding.UTF8.GetBytes(s ?? "");
            int n = Math.Min(u.Length, len);
            if (n < u.Length) while (n > 0 && (u[n] & 0xC0) == 0x80) n--;
            Array.Copy(u, 0, b, o, n);
        }

        private static RefuseException Refuse(string msg) => new RefuseException(msg);
        /// <summary>A005930 / Q005930 → 005930</summary>
        private static string Code(string s)
        {
            s = (s ?? "").Trim();
            return s.Length == 7 && (s[0] == 'A' || s[0] == 'Q') ? s.Substring(1) : s;
        }
        private static string Str(JObject p, string k)
        {
            var t = p?[k];
            return t == null || t.Type == JTokenType.Null ? null : t.Type == JTokenType.Date ? ((DateTime)t).ToString("yyyy-MM-dd HH:mm:ss", Inv) : t.ToString();
        }
        private static string Need(JObject p, string k) => Str(p, k) ?? throw Refuse(k + " 가 없습니다");
        private static long? Long(JObject p, string k) => long.TryParse(Str(p, k), NumberStyles.Integer, Inv, out long v) ? v
            : double.TryParse(Str(p, k), NumberStyles.Float, Inv, out double d) ? (long)d : (long?)null;
        private static int? Int(JObject p, string k) => (int?)Long(p, k);
        private static double? Dbl(JObject p, string k) => double.TryParse(Str(p, k), NumberStyles.Float, Inv, out double v) ? v : (double?)null;
        private static int NeedId(JObject p) => Int(p, "id") ?? Int(p, "ID") ?? throw Refuse("id 가 없습니다");
        private static DateTime NeedDate(JObject p, string k)
        {
            string s = Need(p, k).Trim();
            if (DateTime.TryParseExact(s, new[] { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm" }, Inv, DateTimeStyles.None, out var d)) return d;
            throw Refuse(k + " 날짜 형식이 틀립니다: " + s);
        }
        private static T Find<T>(List<T> list, Func<T, int> id, int want) => list.FirstOrDefault(x => id(x) == want) ?? throw Refuse("없는 id: " + want);
        private static IEnumerable<JObject> JsonList(JToken t)
        {
            if (t != null && t.Type == JTokenType.String) { try { t = JToken.Parse((string)t); } catch { t = null; } }
            return (t as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();
        }
    }
}
