/*
 * UI tests that open the order book, holdings, trade settings and quote log windows through
 * FrmMain's buttons and check the results in Boyoo's account state and in Market's orders. OrderFx
 * starts trading on the UI thread once per class and waits for the holdings reply, so cash and
 * holdings are loaded before the first test. The tests reach private fields and protected
 * DevExpress and WinForms event methods by reflection to fake clicks, drags and wheel turns.
 * Orders and fills arrive asynchronously, so results are polled with TestEnv.Until. Tests that
 * change shared switches or settings undo them in finally blocks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using StandIn.Market;
using Xunit;

namespace HEALER.Tests
{
    // 로그인 뒤 프로그램처럼: FrmMain(UI 스레드) + 자동매매 시작(Program.로그인후준비 의 TradingOperation.Init)
    public sealed class OrderFx : IDisposable
    {
        /// <summary>
        /// Shared main-window fixture; the tests reach FrmMain and the UI thread through it.
        /// </summary>
        public readonly LeftFx F = new LeftFx();

        public OrderFx()
        {
            // Init runs on the UI thread so the Forms timer it sets up ticks there; Dispose stops
            // that same timer.
            F.Ui(() => TradingOperation.Init());
            Boyoo.현재계좌번호 = LsSessionFixture.Account;
            Boyoo.현재계좌비밀번호 = LsSessionFixture.Password;
            // Cash is zeroed so the wait below passes only after the T0424 holdings reply has set
            // it again.
            Boyoo.Cash = 0;
            ClassEbest.RequestToLS_T0424Have();
            TestEnv.Until(() => Boyoo.Cash > 0 && Boyoo.CntHave > 0);
        }

        // 이 테스트들이 켠 자동매매 타이머를 멈춘다 (UI 스레드는 다음 테스트들이 계속 쓴다)
        public void Dispose()
        {
            // tiCheck is a private static field, so it is read by reflection with a null target
            // and stopped on the thread that owns it.
            F.Ui(() => ((Timer)typeof(TradingOperation).GetField("tiCheck", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Stop());
            F.Dispose();
        }
    }

    // 호가창·잔고창·시세로그를 FrmMain 의 버튼으로 열고, 주문은 xingAPI 대역의 계좌에서 확인한다
    [Collection("LS")]
    public class OrderWindowTests : IClassFixture<OrderFx>
    {
        private readonly LeftFx _f;
        public OrderWindowTests(OrderFx fx) { _f = fx.F; ChartUi.CloseNotices(); }   // 앞 테스트가 남긴 알림 상자는 메인 창을 막는다

        /// <summary>
        /// Reads a private instance field by name; GetField gives null for an unknown name, so a
        /// wrong name throws NullReferenceException.
        /// </summary>
        private static T Get<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Single throws unless exactly one FrmMain button has this Name; the newest open form of
        /// type T is taken as the one the click opened.
        /// </summary>
        private T Open<T>(string button) where T : Form => _f.Ui(() =>
        {
            LeftFx.All<SimpleButton>(_f.Main).Single(b => b.Name == button).PerformClick();
            return Application.OpenForms.OfType<T>().Last();
        });

        // 차트에서 종목을 고른 상태로 호가창을 연다
        private FrmHoga 호가창(string code)
        {
            _f.Ui(() => GlobalCurrent.종목선정(code));                 // 프로그램에서 종목을 고르듯 (차트도 따라간다)
            // Real-time data fills the grid; the assert waits for at least one row.
            Broker.Current.SubscribeReal(code);
            FrmHoga h = Open<FrmHoga>("btn호가");
            Assert.True(TestEnv.Until(() => _f.Ui(() => Get<GridView>(h, "dgvHoga").RowCount) > 0));
            return h;
        }

        // 호가 그리드의 price 행, field 칸 (보이게 스크롤한 뒤의 좌표, UI 스레드에서)
        private static Rectangle 칸(GridView v, long price, string field)
        {
            // A negative handle means no row holds that price, and the assert message names the
            // price.
            int row = v.LocateByValue("HogaPrice", price);
            Assert.True(row >= 0, "호가 " + price);
            // Scrolls only when the row is not fully visible, putting it three rows below the top
            // (clamped at 0), e.g. row 25 gives top row 22, so the cell has on-screen bounds.
            if (v.IsRowVisible(row) != RowVisibleState.Visible) v.TopRowIndex = Math.Max(0, row - 3);
            return ((GridViewInfo)v.GetViewInfo()).GetGridCellInfo(row, v.Columns[field]).Bounds;
        }

        // 호가 그리드의 price 행, field 칸에 마우스 사건
        private void Mouse(FrmHoga h, string raise, long price, string field, MouseButtons b = MouseButtons.Left) => _f.Ui(() =>
        {
            GridView v = Get<GridView>(h, "dgvHoga");
            Rectangle r = 칸(v, price, field);
            // The click count is 2 only for RaiseDoubleClick; the point is the cell centre, e.g.
            // bounds (100,40,80,20) give (140,50).
            var e = new MouseEventArgs(b, raise == "RaiseDoubleClick" ? 2 : 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
            // Calls the protected BaseView raise method by name, so the view's own handlers run as
            // they would for a real click.
            typeof(BaseView).GetMethod(raise, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(v, new object[] { e });
        });

        /// <summary>
        /// Open orders for the code, from the first CntNone slots of ArrayNone, skipping null
        /// slots.
        /// </summary>
        private static NONE[] 미체결(string code) => Boyoo.ArrayNone.Take(Boyoo.CntNone).Where(n => n != null && n.종목코드 == code).ToArray();

        private static long 지정가매수(JM jm, double rate, long qty)
        {
            // The price is the current price times rate, rounded to a tick; 0.9 puts the bid 10%
            // under the market so it stays open.
            long p = (long)Market.RoundToTick(jm.현재가 * rate);
            int before = 미체결(jm.종목코드).Length;
            // Sends a new order at price p, then waits until exactly one more open order exists
            // for the code.
            MaemaeTime.주문전송해야함("", "KRX", jm, 신정취.신규주문, qty, p, "2", "00", "", "000");
            Assert.True(TestEnv.Until(() => 미체결(jm.종목코드).Length == before + 1));
            return p;
        }

        [Fact]
        public void 호가창_매수칸_더블클릭은_운용자금_한도로_체결되고_보유목록에_보인다()
        {
            JM jm = GlobalValue.jmDic["068270"];
            long before = jm.have.보유수량;
            // 운용자금 is large enough that the 1,000,000-won amount set below fits inside it.
            Boyoo.운용자금 = 10_000_000;
            FrmHoga h = 호가창(jm.종목코드);
            _f.Ui(() => Get<SpinEdit>(h, "spinMsChoice4Cnt").Value = 100);           // 100만원
            long 상한 = (long)jm.상한가;
            Mouse(h, "RaiseDoubleClick", 상한, "cntMsOrd");                          // 상한가 지정가: 매도1호가에 체결
            // Expected shares come from integer division, e.g. an upper limit of 230,000 gives
            // 1,000,000 / 230,000 = 4 more shares.
            Assert.True(TestEnv.Until(() => jm.have.보유수량 == before + 1_000_000 / 상한));
            // The holdings grid inside the order window must then list the stock by name.
            Assert.True(TestEnv.Until(() => _f.Ui(() => Get<GridView>(h, "dgvHave").LocateByValue("종목명", jm.종목명)) >= 0));
            _f.Ui(() => h.Close());
        }

        [Fact]
        public void 호가창_비율매도는_신용과_현금_조각에_나뉘어_나간다()
        {
            JM jm = GlobalValue.jmDic["000660"];                                     // 신용 20주 보유
            // Market order for 10 cash shares; afterwards jm.have counts 10 while the credit slice
            // still holds 20, so the two are tracked apart.
            MaemaeTime.주문전송해야함("", "KRX", jm, 신정취.신규주문, 10, 0, "2", "03", "", "000");
            Assert.True(TestEnv.Until(() => jm.have.보유수량 == 10));
            // Single asserts there is exactly one credit slice among the holding slices.
            HAVE 신용 = jm.HaveSlicesSnapshot().Single(x => x.is신용);
            Assert.Equal(20, 신용.보유수량);

            FrmHoga h = 호가창(jm.종목코드);
            // With rdoCntChoice100 checked, the test expects the whole holding, cash and credit,
            // to be sold.
            _f.Ui(() => Get<CheckEdit>(h, "rdoCntChoice100").Checked = true);
            Mouse(h, "RaiseDoubleClick", (long)jm.하한가, "cntMdOrd");              // 하한가 지정가: 매수1호가에 체결
            // Both the cash count and the credit slice must reach zero.
            Assert.True(TestEnv.Until(() => jm.have.보유수량 == 0 && 신용.보유수량 == 0));
            lock (Market.Sync)
                Assert.Equal(new[] { false, true }, Market.Account.Orders.Where(o => o.Code == jm.종목코드 && !o.Buy).Select(o => o.IsCreditSell).OrderBy(c => c));
            _f.Ui(() => h.Close());
        }

        [Fact]
        public void 호가창_주문건수를_끌어다_놓으면_정정되고_전체취소는_종목_미체결을_없앤다()
        {
            JM jm = GlobalValue.jmDic["105560"];
            // Two open bids, 3 shares at 90% and 2 at 88%, so the p1 row starts with a count of 3.
            long p1 = 지정가매수(jm, 0.9, 3);
            지정가매수(jm, 0.88, 2);
            FrmHoga h = 호가창(jm.종목코드);
            GridView v = Get<GridView>(h, "dgvHoga");
            // The 'is long n' pattern also fails while the cell is null or not yet a long, so the
            // poll keeps waiting.
            Assert.True(TestEnv.Until(() => _f.Ui(() => v.GetRowCellValue(v.LocateByValue("HogaPrice", p1), "cntMsOrd")) is long n && n == 3));

            long p2 = HOGASYS.GetDown1(p1);
            // Pressing on p1 and releasing one tick lower is the drag that should move the 3-share
            // order to p2.
            Mouse(h, "RaiseMouseDown", p1, "cntMsOrd");
            Mouse(h, "RaiseMouseUp", p2, "cntMsOrd");
            // The move is checked as all 3 shares at p2 and nothing left at p1.
            Assert.True(TestEnv.Until(() => 미체결(jm.종목코드).Any(n => n.주문가격 == p2 && n.미체결수량 == 3) && !미체결(jm.종목코드).Any(n => n.주문가격 == p1)));

            Assert.True(TestEnv.Until(() => _f.Ui(() => v.GetRowCellValue(v.LocateByValue("HogaPrice", p2), "cntMsOrd")) is long n && n == 3));
            Mouse(h, "RaiseMouseDown", p2, "cntMsOrd");                              // 그리드 아래에 놓으면 취소
            _f.Ui(() => typeof(BaseView).GetMethod("RaiseMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(v, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 40, v.GridControl.Height + 30, 0) }));
            Assert.True(TestEnv.Until(() => !미체결(jm.종목코드).Any(n => n.주문가격 == p2)));

            // Cancel-all must also remove the 88% bid, both in Boyoo and in Market's open orders.
            _f.Ui(() => Get<SimpleButton>(h, "btnCancelAll").PerformClick());
            Assert.True(TestEnv.Until(() => 미체결(jm.종목코드).Length == 0));
            lock (Market.Sync) Assert.DoesNotContain(Market.Account.OpenOrders, o => o.Code == jm.종목코드);
            _f.Ui(() => h.Close());
        }

        // 컨트롤이 받는 마우스 (그리드 표면 DataGridView 는 자신의 처리(현재 칸 이동 등)와 호가창의 처리기를 함께 거친다)
        private static void 마우스(Control c, string on, EventArgs e) =>
            typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });

        [Fact]
        public void 호가창_매수주문을_끌어다_놓아도_호가판은_옆으로_밀리지_않는다()
        {
            JM jm = GlobalValue.jmDic["035720"];
            long p1 = 지정가매수(jm, 0.9, 2);
            FrmHoga h = 호가창(jm.종목코드);
            GridView v = Get<GridView>(h, "dgvHoga");
            // Events go to the DataGridView surface here, not through the view's raise methods as
            // Mouse does.
            DataGridView g = LeftFx.Surface(v);
            Assert.True(TestEnv.Until(() => _f.Ui(() => v.GetRowCellValue(v.LocateByValue("HogaPrice", p1), "cntMsOrd")) is long n && n == 2));
            // The first column's bounds; a sideways shift during the drag would change its X.
            Rectangle 첫칸() => _f.Ui(() => ((GridViewInfo)v.GetViewInfo()).ColumnsInfo[0].Bounds);
            Rectangle before = 첫칸();
            _f.Ui(() =>
            {
                Rectangle r = 칸(v, p1, "cntMsOrd");
                Point a = new Point(r.X + r.Width / 2, r.Y + r.Height / 2), b = new Point(a.X, a.Y + r.Height);   // 한 행 아래로
                마우스(g, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, a.X, a.Y, 0));
                // A move with the button held between down and up makes this a drag, not a click.
                마우스(g, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, b.X, b.Y, 0));
                마우스(g, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, b.X, b.Y, 0));
            });
            // The order moves one tick down, matching the one-row drag.
            Assert.True(TestEnv.Until(() => 미체결(jm.종목코드).Any(n => n.주문가격 == HOGASYS.GetDown1(p1))));
            // The column layout must be unchanged after the drag.
            Assert.Equal(before, 첫칸());
            _f.Ui(() => Get<SimpleButton>(h, "btnCancelAll").PerformClick());
            Assert.True(TestEnv.Until(() => 미체결(jm.종목코드).Length == 0));
            _f.Ui(() => h.Close());
        }

        [Fact]
        public void 호가창은_현재가_행을_보이며_열리고_입력칸_포커스를_둔_채_휠로_움직이고_T_B_뒤_C로_돌아오며_휠은_스크롤바_위에서도_그리드로_간다()
        {
            JM jm = GlobalValue.jmDic["035420"];
            Broker.Current.SubscribeReal(jm.종목코드);
            Market.Trade(jm.종목코드, Market.Get(jm.종목코드).Price, 10);            // 10단계 호가가 들어온 종목
            // Waits for ask volume at the first level before opening the window.
            Assert.True(TestEnv.Until(() => jm.hogaKrx.매도잔량[0] > 0));
            FrmHoga h = 호가창(jm.종목코드);
            GridView v = Get<GridView>(h, "dgvHoga");
            // True when any drawn row has the handle of the row holding the current price.
            bool 현재가보임() => _f.Ui(() => ((GridViewInfo)v.GetViewInfo()).RowsInfo.Any(r => r.RowHandle == v.LocateByValue("HogaPrice", (long)jm.현재가)));
            // Clicks pictureScr at x=5, mid-height in a 24-pixel slot, e.g. slot 2 gives y=60; the
            // steps below use slots 0, 2 and 1 as T, B and C.
            void 누름(int slot) => _f.Ui(() => 마우스(Get<PictureEdit>(h, "pictureScr"), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, slot * 24 + 12, 0)));
            Assert.True(TestEnv.Until(현재가보임));
            SpinEdit 매도수량 = Get<SpinEdit>(h, "spinCntForMd");
            void 휠(int delta) => _f.Ui(() =>           // Mono 의 메시지 루프처럼: 휠은 포커스 가진 컨트롤로 가고, 보내기 전에 메시지 필터를 거친다
            {
                // The target is the first focused control across all open forms; First throws if
                // none has focus.
                Control focused = Application.OpenForms.Cast<Form>().SelectMany(LeftFx.All<Control>).First(c => c.Focused);
                // The delta goes in the high word of wParam, e.g. -120 shifted left by 16; a
                // negative delta scrolls down.
                Message m = Message.Create(focused.Handle, 0x020A, (IntPtr)(delta << 16), IntPtr.Zero);
                // A filter that handles the message keeps it from reaching the focused control.
                if (!Application.FilterMessage(ref m))
                    typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(focused, new object[] { m });
            });
            int top = _f.Ui(() => v.TopRowIndex);
            _f.Ui(() =>                                                               // 매도수량 칸에 포커스를 두고, 누르지 않고 마우스를 호가판에 올린다
            {
                매도수량.Focus();
                // OnMouseEnter marks the pointer as over the grid without a click or focus change.
                마우스(LeftFx.Surface(v), "OnMouseEnter", EventArgs.Empty);
            });
            휠(-120);
            // The grid scrolled even though the wheel message went to the focused spin edit.
            Assert.True(_f.Ui(() => v.TopRowIndex) > top);
            Assert.True(_f.Ui(() => 매도수량.ContainsFocus));                          // 포커스는 입력칸에 남는다
            누름(0);                                                                  // T: 상한가가 맨 위
            Assert.Equal(0, _f.Ui(() => v.TopRowIndex));
            // With the upper-limit row at the top, the current-price row is out of view.
            Assert.False(현재가보임());
            누름(2);                                                                  // B: 맨 아래, 더 내린 휠은 쌓이지 않고 휠 한 번 위로 곧 올라간다
            int bottom = _f.Ui(() => v.TopRowIndex);
            for (int i = 0; i < 5; i++) 휠(-120);
            // Five more down turns at the bottom leave TopRowIndex unchanged.
            Assert.Equal(bottom, _f.Ui(() => v.TopRowIndex));
            휠(120);
            Assert.True(_f.Ui(() => v.TopRowIndex) < bottom);
            누름(1);                                                                  // C
            // C brings the current-price row back into view.
            Assert.True(현재가보임());

            _f.Ui(() => h.Close());

            FrmSiseLog w = Open<FrmSiseLog>("btn시세로그");                          // 창을 줄여 행이 넘치는 그리드: 스크롤바 위에서도 휠은 그리드로, 벗어나면 안 간다
            // Height 250 makes the rows overflow so the vertical scrollbar appears.
            _f.Ui(() => w.Height = 250);
            GridView sv = _f.View(w, "체결카운트");
            DataGridView sg = LeftFx.Surface(sv);
            // VerticalScrollBar is not public on DataGridView, so it is read by reflection.
            ScrollBar bar = _f.Ui(() => (ScrollBar)typeof(DataGridView).GetProperty("VerticalScrollBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sg));
            // The log window holds exactly one SimpleButton, the refresh button.
            SimpleButton 새로고침 = _f.Ui(() => LeftFx.All<SimpleButton>(w).Single());
            Assert.True(TestEnv.Until(() => _f.Ui(() => bar.Visible)));
            void 마우스를(Control c)                                                   // 누르지 않고 마우스를 c 의 가운데로 (X 가 들고 남을 알린다)
            {
                _f.Ui(() => Cursor.Position = c.PointToScreen(new Point(c.Width / 2, c.Height / 2)));
                // 300 ms gives those notifications time to arrive before the next step.
                System.Threading.Thread.Sleep(300);
            }
            // Saves the real cursor position; it is put back at the end.
            Point was = Cursor.Position;
            int first = _f.Ui(() => sv.TopRowIndex);
            _f.Ui(() => 새로고침.Focus());                                             // 포커스는 새로고침 단추에
            마우스를(sg);
            마우스를(bar);                                                            // 스크롤바는 그리드의 자식 창: 그리드는 떠난다
            휠(-120);
            int moved = _f.Ui(() => sv.TopRowIndex);
            // The wheel over the scrollbar still scrolled the grid.
            Assert.NotEqual(first, moved);
            마우스를(새로고침);                                                        // 스크롤바에서 그리드 밖으로
            휠(-120);
            // Once the pointer leaves the grid, the wheel no longer scrolls it, though focus stays
            // on the button.
            Assert.Equal(moved, _f.Ui(() => sv.TopRowIndex));
            _f.Ui(() => w.Close());
            Cursor.Position = was;
        }

        [Fact]
        public void 호가창_종목코드칸에_치면_검색목록이_코드칸_아래_호가판_위에_통째로_보인다()
        {
            FrmHoga h = 호가창("035420");
            TextEdit box = Get<TextEdit>(h, "txtShcode");
            _f.Ui(() =>                           // 코드칸에서 한 글자씩 친다
            {
                box.Focus(); box.SelectAll();
                // Each character replaces the selection as typing would, so the box ends up
                // holding 0006.
                foreach (char ch in "0006") box.SelectedText = ch.ToString();
            });
            _f.Ui(() =>
            {
                ListBoxControl lbx = Get<ListBoxControl>(h, "lbxJm");
                PanelControl pnl = Get<PanelControl>(h, "pnlHoga");
                Assert.True(lbx.Visible);
                Assert.Contains("000660 SK하이닉스", Enumerable.Range(0, lbx.Items.Count).Select(i => lbx.Items[i].ToString()));
                // The list must lie fully inside pnlHoga's client area.
                Assert.True(pnl.ClientRectangle.Contains(lbx.Bounds), lbx.Bounds + " / " + pnl.ClientRectangle);
                Assert.Equal(box.Parent.RectangleToScreen(box.Bounds).Bottom, pnl.RectangleToScreen(lbx.Bounds).Top);   // 코드칸 바로 아래, 호가판보다 앞에
                // A hit test near the list's bottom edge must return the list itself, not the grid
                // behind it.
                Assert.Same(lbx, pnl.GetChildAtPoint(new Point(lbx.Left + lbx.Width / 2, lbx.Bottom - 5)));
                h.Close();
            });
        }

        [Fact]
        public void 호가창_예수금을_넘는_매수는_거부되고_미리_뺀_현금과_운용자금이_돌아온다()
        {
            JM jm = GlobalValue.jmDic["051910"];
            // 운용자금 is large, so only the cash check can reject the 500,000,000-won buy.
            Boyoo.운용자금 = 1_000_000_000;
            long cash = Boyoo.Cash;
            FrmHoga h = 호가창(jm.종목코드);
            _f.Ui(() => Get<SpinEdit>(h, "spinMsChoice4Cnt").Value = 50_000);        // 5억
            Mouse(h, "RaiseDoubleClick", (long)jm.현재가, "cntMsOrd");
            // Cash is taken off as the order is sent, before the rejection arrives, so it is
            // checked without waiting.
            Assert.True(Boyoo.Cash < cash);
            // The rejection must return both the cash and 운용자금 exactly.
            Assert.True(TestEnv.Until(() => Boyoo.Cash == cash && Boyoo.운용자금 == 1_000_000_000));
            Assert.Empty(미체결(jm.종목코드));
            Assert.True(TestEnv.Until(() => _f.Ui(() =>                                  // 거부 알림이 뜨고, 닫는다
            {
                // The rejection notice is the modal form; setting DialogResult closes it.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (box != null) box.DialogResult = DialogResult.OK;
                return box != null;
            })));
            Assert.True(TestEnv.Until(() => _f.Ui(() => !Application.OpenForms.Cast<Form>().Any(f => f.Modal))));
            _f.Ui(() => h.Close());
        }

        // 잔고창의 계좌 라벨을 눌러 계좌 선택 창에 비밀번호를 넣고 확인한다 (UI 스레드 타이머는 모달 루프 안에서 돈다)
        private void 계좌선택(FrmHaveNone w, string pw)
        {
            // Created and started before the click, since LblAcc_Click blocks inside the account
            // dialog.
            var t = _f.Ui(() => new Timer { Interval = 50, Enabled = true });
            t.Tick += (s, e) =>
            {
                // Ticks until the account dialog appears, then disposes itself so the password is
                // entered only once.
                if (!(Application.OpenForms.OfType<FrmAccountSelect>().FirstOrDefault() is FrmAccountSelect a)) return;
                t.Dispose();
                LeftFx.All<TextEdit>(a).Single().Text = pw;
                // The dialog must have exactly one TextEdit and one button labelled 확인.
                LeftFx.All<SimpleButton>(a).Single(b => b.Text == "확인").PerformClick();
            };
            // LblAcc_Click is invoked by reflection with a null sender.
            _f.Ui(() => typeof(FrmHaveNone).GetMethod("LblAcc_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, new object[] { null, EventArgs.Empty }));
        }

        // 메인 창의 매매설정 버튼으로 연 창: 종목 목록을 처음 불러온 뒤 (그때 매매설정 목록도 한 번 그린다)
        private GridView 매매설정창목록()
        {
            FrmTradeSetting w = Open<FrmTradeSetting>("btn매매설정");
            // Waits for the private 종목로드완료 flag before the grid is read.
            Assert.True(TestEnv.Until(() => _f.Ui(() => Get<bool>(w, "종목로드완료"))));
            return Get<GridView>(w, "gv매매설정");
        }

        [Fact]
        public void 잔고창은_계좌를_고르면_보유를_보이고_고른_보유를_매도한다()
        {
            FrmHaveNone w = Open<FrmHaveNone>("btn잔고");
            계좌선택(w, LsSessionFixture.Password);

            GridView have = Get<GridView>(w, "dgvHave");
            Assert.True(TestEnv.Until(() => _f.Ui(() => have.LocateByValue("종목코드", "005930")) >= 0));
            JM jm = GlobalValue.jmDic["005930"];
            long before = jm.have.보유수량;
            _f.Ui(() =>
            {
                // Selects the 005930 row, chooses a market sell and enters 5 shares.
                have.FocusedRowHandle = have.LocateByValue("종목코드", "005930");
                Get<CheckEdit>(w, "rdoMdSijangga").Checked = true;
                Get<TextEdit>(w, "txtCntMd").Text = "5";
                // Answer(DialogResult.Yes) is set before the click to answer the confirmation
                // prompt.
                _f.Answer(DialogResult.Yes);
                Get<SimpleButton>(w, "btnMd").PerformClick();
            });
            Assert.True(TestEnv.Until(() => jm.have.보유수량 == before - 5));
            _f.Ui(() => w.Close());
        }

        [Fact]
        public void 잔고창에서_계좌_비밀번호가_틀리면_증권사의_거부를_보인다()
        {
            FrmHaveNone w = Open<FrmHaveNone>("btn잔고");
            try
            {
                // A wrong password; the broker's rejection text must appear in the notice ReadBox
                // reads.
                계좌선택(w, "1111");
                Assert.Contains("계좌 비밀번호가 일치하지 않습니다", _f.ReadBox());
            }
            finally
            {
                // The finally block selects the account again with the right password for later
                // tests; the sleep lets the separate notices arrive before they are closed.
                System.Threading.Thread.Sleep(500);
                ChartUi.CloseNotices();                                          // 예수금·잔고·미체결 거부가 따로 온 알림
                계좌선택(w, LsSessionFixture.Password);
                _f.Ui(() => w.Close());
            }
        }

        [Fact]
        public void 계좌를_고른_뒤_저장한_매매설정은_새로_시작해_그_계좌를_고르면_다시_불러온다()
        {
            GlobalValue.LoginId = "tester";                                         // 로그인 창이 정하는 값 (ProfileDir = 로그인 ID·계좌)
            FrmHaveNone w = Open<FrmHaveNone>("btn잔고");
            계좌선택(w, LsSessionFixture.Password);
            TradingOperation.매매설정추가(new 매매설정(GlobalValue.jmDic["035420"]) { 예약매수금액 = 3_000_000 });
            _f.Ui(() => _f.Main.chk익절.Checked = true);                             // 스위치와 매매설정을 저장한다
            _f.Ui(() => w.Close());
            try
            {
                // 새로 시작: 로그인은 계좌를 비우고, Program.로그인후준비 가 (계좌 전의) 설정을 불러온다
                Boyoo.현재계좌번호 = Boyoo.현재계좌비밀번호 = null;
                // Clears the loaded settings and the switch, as at a fresh start.
                TradingOperation.Cnt매매설정 = 0;
                TradingOperation.익절가능 = false;
                GlobalSetting.LoadAlarmSetting();
                GlobalSetting.LoadTradeSetting();
                // Before an account is chosen, the saved 035420 setting must not be loaded.
                Assert.Null(TradingOperation.매매설정찾기("035420"));
                System.Threading.Thread.Sleep(1000);                                 // 앞 체결 뒤의 재조회(빈 계좌라 거부된다)가 지나간 뒤
                GridView 목록 = 매매설정창목록();                                     // 계좌를 고르기 전에 연 매매설정 창
                Assert.True(_f.Ui(() => 목록.LocateByValue("종목코드", "035420")) < 0);

                w = Open<FrmHaveNone>("btn잔고");
                계좌선택(w, LsSessionFixture.Password);
                // Choosing the account loads the saved setting with its 3,000,000 amount, and the
                // window opened earlier must show it.
                Assert.Equal(3_000_000, TradingOperation.매매설정찾기("035420").예약매수금액);
                Assert.True(TestEnv.Until(() => _f.Ui(() => 목록.LocateByValue("종목코드", "035420")) >= 0));
                Assert.True(TradingOperation.익절가능);
                Assert.True(_f.Ui(() => _f.Main.chk익절.Checked));
            }
            finally
            {
                // Restores the switch and removes the setting so later tests start without them.
                _f.Ui(() => _f.Main.chk익절.Checked = false);
                TradingOperation.매매설정제거("035420");
                _f.Ui(() => w.Close());
            }
        }

        [Fact]
        public void 예약매수는_가격이_호가를_넘으면_사고_손절은_손절호가_아래에서_판다()
        {
            JM jm = GlobalValue.jmDic["293490"];
            Broker.Current.SubscribeReal(jm.종목코드);
            Boyoo.운용자금 = 10_000_000;
            double p = Market.Get(jm.종목코드).Price;
            // The amount is 12 times the price, and the trigger is 2% above it, rounded to a tick,
            // e.g. price 10,000 gives 120,000 and 10,200.
            var m = new 매매설정(jm) { 예약매수스위치 = true, 예약매수금액 = (long)(p * 12), 예약매수호가 = (long)Market.RoundToTick(p * 1.02) };
            TradingOperation.매매설정추가(m);
            _f.Ui(() => _f.Main.chk예약매수.Checked = _f.Main.chk손절.Checked = true);   // 메인 창의 자동매매 스위치
            try
            {
                Market.Trade(jm.종목코드, Market.RoundToTick(p * 1.01), 10);           // 호가 아래: 사지 않는다
                // 1.5 s gives the trading timer time to act before the no-buy assert.
                System.Threading.Thread.Sleep(1500);
                Assert.Equal(0, jm.have.보유수량);
                Market.Trade(jm.종목코드, Market.RoundToTick(p * 1.03), 10);
                Assert.True(TestEnv.Until(() => jm.have.보유수량 > 0));
                // A fill turns the reservation switch off.
                Assert.False(m.예약매수스위치);

                // The stop-loss level is the starting price, so the trade at 98% falls below it.
                m.손절_호가 = (long)Market.RoundToTick(p);
                m.손절스위치 = true;
                Market.Trade(jm.종목코드, Market.RoundToTick(p * 0.98), 10);
                Assert.True(TestEnv.Until(() => jm.have.보유수량 == 0));
                Assert.False(m.손절스위치);
            }
            finally
            {
                _f.Ui(() => _f.Main.chk예약매수.Checked = _f.Main.chk손절.Checked = false);
                TradingOperation.매매설정제거(jm.종목코드);
            }
        }

        [Fact]
        public void 손절_일간하락율은_그날_하락이_넘으면_판다()
        {
            JM jm = GlobalValue.jmDic["005380"];
            Broker.Current.SubscribeReal(jm.종목코드);
            Boyoo.운용자금 = 10_000_000;
            MaemaeTime.주문전송해야함("", "KRX", jm, 신정취.신규주문, 10, 0, "2", "03", "", "000");   // 시장가 10주
            Assert.True(TestEnv.Until(() => jm.have.매도가능수량 >= 10));
            double b = Market.Get(jm.종목코드).BasePrice;
            Market.Trade(jm.종목코드, Market.RoundToTick(b * 0.995), 10);                // 약 -0.5 %
            // The range allows for tick rounding around -0.5%.
            Assert.True(TestEnv.Until(() => jm.등락률 < -0.3 && jm.등락률 > -0.7), "등락률 " + jm.등락률);
            // The daily drop threshold is 1%, so the -0.5% move stays inside it.
            var m = new 매매설정(jm) { 손절스위치 = true, 손절_일간하락율 = 1 };
            TradingOperation.매매설정추가(m);
            TradingOperation.손절가능 = true;
            GridView 목록 = 매매설정창목록();
            TradingOperation.On매매설정변경됨(jm.종목코드);                              // 차트의 매매 편집을 마칠 때처럼
            // Display text of the 손절 cell in this stock's row.
            string 손절칸() => _f.Ui(() => 목록.GetRowCellDisplayText(목록.LocateByValue("종목코드", jm.종목코드), "손절"));
            try
            {
                Assert.True(TestEnv.Until(() => 손절칸() == "ON"));
                System.Threading.Thread.Sleep(1500);
                Assert.True(m.손절스위치);                                               // 1 % 안쪽: 팔지 않는다
                Market.Trade(jm.종목코드, Market.RoundToTick(b * 0.98), 10);             // 약 -2 %
                Assert.True(TestEnv.Until(() => jm.have.보유수량 == 0));
                Assert.False(m.손절스위치);
                Assert.True(TestEnv.Until(() => 손절칸() == "OFF"));                     // 열린 매매설정 창도 꺼진 스위치를 보인다
            }
            finally
            {
                TradingOperation.손절가능 = false;
                TradingOperation.매매설정제거(jm.종목코드);
            }
        }

        [Fact]
        public void 시세로그는_연_뒤의_체결을_종목별로_센다()
        {
            FrmSiseLog w = Open<FrmSiseLog>("btn시세로그");
            // Subscribing after the window opens means only the trades below are counted.
            Broker.Current.SubscribeReal("247540");
            System.Threading.Thread.Sleep(300);
            double p = Market.Get("247540").Price;
            // Three trades at +0.2%, +0.4% and +0.6% of the price, 5 shares each.
            for (int i = 1; i <= 3; i++) Market.Trade("247540", Market.RoundToTick(p * (1 + i * 0.002)), 5);
            GridView v = _f.View(w, "체결카운트");
            Assert.True(TestEnv.Until(() => _f.Ui(() =>
            {
                // Refresh is clicked on each poll before the counts are read.
                LeftFx.All<SimpleButton>(w).Single().PerformClick();
                int r = v.LocateByValue("종목코드", "247540");
                // Exactly 3 trades and at least one quote update must be counted.
                return (long)v.GetRowCellValue(r, "체결카운트") == 3 && (long)v.GetRowCellValue(r, "호가카운트") > 0;
            })));
            _f.Ui(() => w.Close());
        }
    }
}
