/*
 * Drives the left-hand bookmark and theme panels of the shared FrmMain and checks each action in
 * the grid rows, the MySocket caches and the HEALER server's replies. LeftFx reuses the form and
 * connection that ChartUi set up. It runs control access on the form's UI thread through Invoke
 * and finds controls by walking the control tree. A modal box blocks the Invoke that showed it, so
 * Answer is armed on the UI thread before the action, while ReadBox polls from the test thread.
 * Tests share the form, the filter row and MySocket's connection, so those that change them put
 * them back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using HealerServerStandIn;
using StandIn.Market;
using Xunit;

namespace HEALER.Tests
{
    // 프로그램처럼: LS 로그인·종목 마스터(컬렉션 LS) 뒤에 HEALER 서버 대역에 MySocket 으로 로그인·로드 → FrmMain (왼쪽: ucBookmark·ucThema) 을 UI 스레드에
    public sealed class LeftFx : IDisposable
    {
        /// <summary>
        /// The server comes from TestEnv, so this class and other test classes talk to the same
        /// server instance and store.
        /// </summary>
        public HealerServer Server => TestEnv.Server;
        public readonly bool Connected;
        public FrmMain Main;

        public LeftFx()
        {
            Main = ChartUi.Form;          // 프로그램처럼 메인 창은 하나 (차트 테스트와 같이 쓴다)
            // Read once when the object is built; the first bookmark test asserts it instead of
            // reconnecting.
            Connected = ChartUi.Connected;
        }

        /// <summary>
        /// Invoke runs f on the UI thread and blocks until it returns. It returns object, hence the
        /// cast, and an exception thrown in f surfaces on the calling thread.
        /// </summary>
        public T Ui<T>(Func<T> f) => (T)Main.Invoke(f);
        public void Ui(Action a) => Main.Invoke(a);

        /// <summary>
        /// Depth-first over Controls: each matching child comes before its own descendants. Root
        /// itself is never included, so searching a user control finds only what it contains.
        /// </summary>
        public static IEnumerable<T> All<T>(Control root) where T : Control =>
            root.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(All<T>(c)));

        /// <summary>
        /// Picks the first GridControl below root whose main view has a column named field. First
        /// throws when none has one, and the cast assumes the main view is a GridView.
        /// </summary>
        public GridView View(Control root, string field) =>
            All<GridControl>(root).Select(g => (GridView)g.MainView).First(v => v.Columns[field] != null);

        /// <summary>
        /// The first DataGridView nested in the grid control is the surface that Type edits
        /// through; First throws if the grid holds none.
        /// </summary>
        public static DataGridView Surface(GridView v) => All<DataGridView>(v.GridControl).First();

        // 다음 메시지 상자에 answer 로 답한다 (UI 스레드 타이머는 모달 루프 안에서 돈다)
        public void Answer(DialogResult answer)
        {
            // The timer belongs to the calling thread, so Answer must run on the UI thread. Its
            // Tick then fires inside the modal loop of the box shown later, polling every 50 ms.
            var t = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
            t.Tick += (s, e) =>
            {
                // Any modal form other than the main window counts; until one is open the tick
                // does nothing and the timer keeps polling.
                if (!(Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Main && f.Modal) is Form box)) return;
                // Disposing first stops the timer, so one call answers exactly one box.
                t.Dispose();
                // Setting DialogResult on a modal form closes it and ends its ShowDialog with that
                // value.
                box.DialogResult = answer;
            };
        }

        // 다음 메시지 상자의 본문을 읽고 닫는다 (Mono 의 MessageBoxForm)
        public string ReadBox()
        {
            Form box = null;
            // Polls from the test thread, each check a short Invoke, until a form whose type name
            // is MessageBoxForm is open; the assignment inside the lambda keeps the form found.
            Assert.True(TestEnv.Until(() => (box = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == "MessageBoxForm"))) != null));
            return Ui(() =>
            {
                // The body text is taken from the form's non-public instance field by reflection
                // before the box is closed.
                string text = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                box.DialogResult = DialogResult.OK;
                return text;
            });
        }

        // 셀 편집기를 열고 text 를 쳐서 닫는다
        public void Type(GridView v, int rowHandle, string field, string text) => Ui(() =>
        {
            // Focusing the row first moves the DataGridView's current row, which the next line
            // reads back through CurrentCell.RowIndex.
            v.FocusedRowHandle = rowHandle;
            DataGridView g = Surface(v);
            // Only the column comes from the field name: its VisibleIndex is used as the cell
            // index, so a hidden column would give -1 and fail.
            g.CurrentCell = g.Rows[g.CurrentCell.RowIndex].Cells[v.Columns[field].VisibleIndex];
            // BeginEdit returns false when the cell cannot be edited, so the assertion catches a
            // read-only cell before any text is typed.
            Assert.True(g.BeginEdit(true));
            g.EditingControl.Text = text;
            // EndEdit commits the value; that commit is the step whose effects (rename, warning,
            // filter) the tests then check.
            g.EndEdit();
        });

        public HealerClient Client(string loginId)
        {
            // Opens a second, separate connection. Login runs only if Connect succeeded, and
            // either failing fails the test.
            var c = new HealerClient();
            Assert.True(c.Connect("127.0.0.1", Server.Port) && c.Login(loginId, 1));
            return c;
        }

        // 메인 창은 다음 테스트가 쓴다: 이 테스트들이 연 다른 창만 닫는다
        public void Dispose() => Ui(() => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Main).ToList()) f.Close(); });
    }

    /// <summary>
    /// Tests in the LS collection run one at a time and share its fixtures, which the shared main
    /// form and MySocket session need.
    /// </summary>
    [Collection("LS")]
    public class BookmarkThemaTests : IClassFixture<LeftFx>
    {
        private readonly LeftFx _f;
        /// <summary>
        /// xUnit builds a new instance per test, so leftover notice boxes are closed before every
        /// test.
        /// </summary>
        public BookmarkThemaTests(LeftFx f) { _f = f; ChartUi.CloseNotices(); }

        /// <summary>
        /// Single throws unless exactly one ucBookmark is in the main form; Thema below works the
        /// same way.
        /// </summary>
        private ucBookmark Bookmark => LeftFx.All<ucBookmark>(_f.Main).Single();
        private ucThema Thema => LeftFx.All<ucThema>(_f.Main).Single();
        /// <summary>
        /// Reads display text for handles 0 to RowCount-1. These cover only rows the view shows, so
        /// filtered-out rows are absent and the order follows the view.
        /// </summary>
        private List<string> Rows(GridView v, string f) => _f.Ui(() => Enumerable.Range(0, v.RowCount).Select(h => v.GetRowCellDisplayText(h, f)).ToList());

        [Fact]
        public void 접속_로그인_초기로드가_캐시를_채운다()
        {
            Assert.True(_f.Connected);
            Assert.True(MySocket.GetUseridInt() > 0);
            Assert.Contains(MySocket.ServerBookmarkParents, p => p.groupName == "2차전지");   // 새 사용자 기본 그룹
            Assert.Equal(5, MySocket.ServerThema.Count);
            // The sequence comparison checks the order of the members as well as the codes.
            Assert.Equal(new[] { "005930", "000660" }, MySocket.GetThemaJmFromServer(1).Select(j => j.shcode));
            Assert.Contains(MySocket.ServerLine, l => l.shcode == "005930" && l.value == 68000);
        }

        [Fact]
        public void 북마크그룹_추가_이름변경_삭제()
        {
            var bm = Bookmark;
            GridView parents = _f.View(bm, "groupName");
            // Buttons are found by tooltip; Single throws if none or two share one.
            SimpleButton Btn(string tip) => LeftFx.All<SimpleButton>(bm).Single(b => b.ToolTip == tip);
            // The name goes into the panel's only TextEdit and the add button is clicked in the
            // same Invoke, so the click sees the new text.
            _f.Ui(() => { LeftFx.All<TextEdit>(bm).Single().Text = "단타"; Btn("그룹추가").PerformClick(); });
            // LocateByValue returns a negative invalid handle when no row matches, which makes the
            // GetRow below yield no row and the ID check fail.
            int h = _f.Ui(() => parents.LocateByValue("groupName", "단타"));
            // Keeps the bound object itself; the later checks look for this same instance in the
            // cache after each edit.
            var row = (SBookmarkParent)_f.Ui(() => parents.GetRow(h));
            Assert.True(row.ID > 0);
            Assert.Contains(row, MySocket.ServerBookmarkParents);

            _f.Ui(() => LeftFx.All<ToggleSwitch>(bm).Single().IsOn = true);   // 이름 변경 모드
            _f.Type(parents, h, "groupName", "  ");        // 빈 이름: 되돌림
            Assert.Equal("단타", row.groupName);
            // Armed before the duplicate-name edit because the warning box is modal: Type's Invoke
            // would not return until something closes it.
            _f.Ui(() => _f.Answer(DialogResult.OK));
            _f.Type(parents, h, "groupName", "관심종목");  // 같은 이름: 경고, 되돌림
            Assert.Equal("단타", row.groupName);
            _f.Type(parents, h, "groupName", "스윙");
            Assert.Equal("스윙", _f.Ui(() => parents.GetRowCellDisplayText(h, "groupName")));
            // ServerParents asks the server again rather than the cache, so this proves the rename
            // was sent.
            Assert.Contains(ServerParents(), p => p.ID == row.ID && p.groupName == "스윙");

            // The Yes answer is armed in the same Invoke as the click, since the confirmation box
            // blocks PerformClick until it is closed.
            _f.Ui(() => { parents.FocusedRowHandle = h; _f.Answer(DialogResult.Yes); Btn("그룹삭제").PerformClick(); });
            // Deletion is checked in the cache, the grid and the server.
            Assert.DoesNotContain(row, MySocket.ServerBookmarkParents);
            Assert.DoesNotContain("스윙", Rows(parents, "groupName"));
            Assert.DoesNotContain(ServerParents(), p => p.ID == row.ID);
        }

        [Fact]
        public void 그룹에_종목_추가와_제거()
        {
            GridView parents = _f.View(Bookmark, "groupName"), children = _f.View(Bookmark, "shname");
            int pid = MySocket.ServerBookmarkParents.First(p => p.groupName == "관심종목").ID;
            // Focusing the group first makes the children grid show its members, which the next
            // checks read.
            _f.Ui(() => parents.FocusedRowHandle = parents.LocateByValue("ID", pid));
            _f.Ui(() => GlobalCurrent.북마크추가(pid, "068270", "셀트리온"));   // 차트의 북마크 메뉴처럼
            Assert.Contains("셀트리온", Rows(children, "shname"));
            // The cache entry must carry both the group ID and the code.
            Assert.Contains(MySocket.ServerBookmarkChildren, c => c.bookmarkPid == pid && c.shcode == "068270");

            _f.Ui(() => GlobalCurrent.북마크삭제(pid, "068270"));
            Assert.DoesNotContain("068270", Rows(children, "shcode"));
            // The check covers every group's children, so the code must be gone from the cache
            // entirely.
            Assert.DoesNotContain(MySocket.ServerBookmarkChildren, c => c.shcode == "068270");
        }

        [Fact]
        public void 북마크는_차트의_종목과_차트에_띄운_적_없는_종목의_등락률을_퍼센트로_보인다()
        {
            GridView parents = _f.View(Bookmark, "groupName"), children = _f.View(Bookmark, "shname");
            ChartUi.SelectDay("005930");                                                   // 차트의 종목: 실시간 체결
            Instrument sam = Market.Get("005930"), naver = Market.Get("035420");           // NAVER: 실시간 구독 없음
            // Prices are set to 98.5% and 102% of base, rounded to a tick. With a base of 10000
            // and 9850 on the tick grid, the expected text is (9850 − 10000) / 10000 × 100 = -1.5,
            // shown as "-1.50".
            Market.Trade(sam.Code, Market.RoundToTick(sam.BasePrice * 0.985), 10);
            Market.Trade(naver.Code, Market.RoundToTick(naver.BasePrice * 1.02), 10);
            int pid = MySocket.ServerBookmarkParents.First(p => p.groupName == "관심종목").ID;
            int other = MySocket.ServerBookmarkParents.First(p => p.groupName == "2차전지").ID;
            // Moving to another group first makes the next line a real focus change, which
            // triggers the query noted there.
            _f.Ui(() => parents.FocusedRowHandle = parents.LocateByValue("ID", other));
            _f.Ui(() => parents.FocusedRowHandle = parents.LocateByValue("ID", pid));       // 그룹이 보일 때 조회

            string Shown(string code) => _f.Ui(() => children.GetRowCellDisplayText(children.LocateByValue("shcode", code), "rate"));
            // Price and BasePrice are read under Market.Sync so both come from one moment.
            // Rounding to 2 places with "#0.00" gives the same form as the grid text it is
            // compared with.
            string Rate(Instrument i) { lock (Market.Sync) return Math.Round((i.Price - i.BasePrice) / i.BasePrice * 100, 2).ToString("#0.00"); }
            // Polls because the rates update asynchronously; if time runs out, the message shows
            // shown/expected for both codes.
            Assert.True(TestEnv.Until(() => Shown("005930") == Rate(sam) && Shown("035420") == Rate(naver)),
                $"{Shown("005930")}/{Rate(sam)} {Shown("035420")}/{Rate(naver)}");
        }

        [Fact]
        public void 테마목록과_테마종목_자동필터행에서도_맞는_테마에_포커스()
        {
            GridView themas = _f.View(Thema, "themaName"), jms = _f.View(Thema, "name");
            // Both sequence checks test order as well as content.
            Assert.Equal(new[] { "반도체", "2차전지", "인터넷·플랫폼", "바이오", "밸류업·저PBR" }, Rows(themas, "themaName"));
            Assert.Equal(new[] { "삼성전자", "SK하이닉스" }, Rows(jms, "name"));

            // Typing into the auto-filter row handle filters the theme list; only names containing
            // the middle dot remain, as the next line expects.
            _f.Type(themas, GridControl.AutoFilterRowHandle, "themaName", "·");   // 자동 필터 행
            Assert.Equal(new[] { "인터넷·플랫폼", "밸류업·저PBR" }, Rows(themas, "themaName"));
            // Selecting theme 5 by ID while the filter is on must still focus the matching row,
            // which is checked by its bound id rather than its handle.
            _f.Ui(() => GlobalCurrent.테마선정(5));
            Assert.Equal(5, _f.Ui(() => ((SThemaInfo)themas.GetFocusedRow()).id));
            Assert.Equal(new[] { "KB금융", "현대차", "삼성전자" }, Rows(jms, "name"));
            // The group caption follows the selected theme.
            Assert.Equal("밸류업·저PBR", _f.Ui(() => LeftFx.All<GroupControl>(Thema).Single(g => g.Name == "grpConThemaJms").Text));
            // Clearing the filter restores the full list for later tests on the same form.
            _f.Type(themas, GridControl.AutoFilterRowHandle, "themaName", "");
        }

        [Fact]
        public void 테마_변경_알림_뒤에_고른_종목의_종목정보에도_그_종목의_테마가_보인다()
        {
            var seen = new ManualResetEventSlim();
            // Only NOTIFY_THEMA sets the event; other notifications pass through.
            Action<HealerResponse> h = r => { if (r.cmd == "NOTIFY_THEMA") seen.Set(); };
            MySocket.Server.OnNotify += h;          // MySocket 의 처리 뒤에 불린다
            // The handler is removed in finally, since MySocket.Server outlives this test.
            try
            {
                ChartUi.SelectDay("005930");
                // Sent to connected clients as an UPDATE of theme 1.
                _f.Server.Broadcast("NOTIFY_THEMA", new { action = "UPDATE", themaid = 1 });
                // seen only proves the notice arrived within 5 s; the next line still polls until
                // the code-to-theme lookup reflects it.
                Assert.True(seen.Wait(5000));
                Assert.True(TestEnv.Until(() => MySocket.GetThemaIdsByShcode("000660").Contains(1)));
                // The code is chosen only after the cache changed, so the info panel loads the
                // updated theme list.
                ChartUi.SelectDay("000660");
                GridView themas = _f.View(LeftFx.All<ucJmInfor>(_f.Main).Single(), "themaName");
                Assert.True(TestEnv.Until(() => Rows(themas, "themaName").Contains("반도체")));
            }
            finally { MySocket.Server.OnNotify -= h; }
        }

        [Fact]
        public void 한_클라이언트가_저장한_선이_다른_클라이언트에_NOTIFY_LINE_으로_간다()
        {
            // A second client with its own login ID, to receive what the main session's save
            // produces.
            var other = _f.Client("bm-other");
            // Notifications arrive on the client's receive thread; BlockingCollection hands them
            // to the test thread.
            var got = new BlockingCollection<HealerResponse>();
            // Subscribing before StartReceiveThread means no NOTIFY_LINE can arrive unobserved.
            other.OnNotify += r => { if (r.cmd == "NOTIFY_LINE") got.Add(r); };
            other.StartReceiveThread();

            int g = MySocket.GetUserGroupid();
            MySocket.GetLineGroupShcode(g, "000660");
            _f.Ui(() => MySocket.GetLineTable().Rows.Add(g, "000660", 0, 190000, "일"));   // 차트의 선 그리드가 묶인 표: 프로그램처럼 UI 스레드에서
            // Saving is the action the other client must hear about.
            MySocket.SaveLineGroupShcode();

            // Fails if nothing arrives within 5 s.
            Assert.True(got.TryTake(out HealerResponse n, 5000));
            var d = (Dictionary<string, object>)n.data;
            Assert.Equal("ADD", d["action"]);
            // The value is nested under "line"; Convert.ToInt32 accepts whatever numeric type the
            // parser produced.
            Assert.Equal(190000, Convert.ToInt32(((Dictionary<string, object>)d["line"])["value"]));
            other.Disconnect();
        }

        [Fact]
        public void HEALER_서버가_멈추면_알리고_제목에_끊김을_보인다()
        {
            var down = new HealerServer();                  // 이 테스트만의 서버 대역 (공용 대역은 다음 테스트가 쓴다)
            // Port 0 lets the OS pick a free port, read back from down.Port; the store file is
            // kept in the test directory.
            down.Start(0, Path.Combine(TestEnv.Dir, "healer_down_store.json"));
            // The shared connection is dropped first so that MySocket.Server can connect to the
            // new server.
            MySocket.Server.Disconnect();
            Assert.True(MySocket.Server.Connect("127.0.0.1", down.Port) && MySocket.Server.Login("bm-tester", 1));
            // The receive thread is started before the server stops, so the drop is seen while it
            // is reading.
            MySocket.Server.StartReceiveThread();
            try
            {
                down.Stop();
                // Polls for a modal box titled "HEALER 서버".
                Assert.True(TestEnv.Until(() => _f.Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.Modal && f.Text == "HEALER 서버"))));
                Assert.EndsWith("HEALER 서버 연결 끊김", _f.Ui(() => _f.Main.Text));
            }
            finally { ChartUi.CloseNotices(); Assert.True(MySocket.ConnectHealerServer("bm-tester", 1)); }   // 공용 대역에 다시: 제목도 돌아온다
            // After reconnecting to the shared server, the title no longer carries the disconnect
            // text.
            Assert.DoesNotContain("HEALER 서버", _f.Ui(() => _f.Main.Text));
        }

        // 서버에 남은 북마크 그룹 (MySocket 이 지금 로그인한 사용자: 로그인 테스트가 다른 ID 로 다시 접속할 수 있다)
        private static List<SBookmarkParent> ServerParents() =>
            BinParser.ParseBookmarkParent(MySocket.Server.RequestBinary("GET_BOOKMARK_PARENT", new Dictionary<string, object> { { "useridint", MySocket.GetUseridInt() } }, 52));
    }
}
