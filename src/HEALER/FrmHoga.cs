/*
 * Holds FrmHoga's state and its refresh loop. The constructor binds the grids to hogaDspList and
 * bindHaveList, restores saved settings, and starts a 300 ms timer whose tick repaints the form
 * from the shared Boyoo arrays. SetJm rebuilds the ladder as one HOGAUNITDISP row per tick price
 * from 상한가 down to 하한가, indexed by price in hogaDspDic. Ti_TickCore then writes open-order counts,
 * quote residuals and profit into those same row objects on each tick. The KRX, NXT and U buttons
 * choose which of the stock's HOGA objects feeds the quote columns and ask the next tick to
 * recenter.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HEALER
{

    public partial class FrmHoga : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Bound to the holdings grid. Each tick syncs it against Boyoo.ArrayHave by object
        /// reference.
        /// </summary>
        private BindingList<HAVE> bindHaveList { get; set; } = new BindingList<HAVE>();
        /// <summary>
        /// hogaDspList is the ladder grid's bound list in descending price order. hogaDspDic maps
        /// each price to the same row object, so writes through the dictionary appear in the grid
        /// after RefreshData. SetJm and the no-holding path of Ti_TickCore clear both lists
        /// together.
        /// </summary>
        private BindingList<HOGAUNITDISP> hogaDspList { get; set; } = new BindingList<HOGAUNITDISP>();
        private Dictionary<Int64, HOGAUNITDISP> hogaDspDic { get; set; } = new Dictionary<long, HOGAUNITDISP>();

        JM currentJm;
        /// <summary>
        /// Both default to true: stock changes from GlobalCurrent are followed, and local
        /// selections are broadcast.
        /// </summary>
        bool 종목연동받기 { get; set; } = true;
        bool 종목연동보내기 { get; set; } = true;
        HAVE have;
        BindingList<HAVE> haveBindingList = new BindingList<HAVE>();
        HOGA hoga;
        /// <summary>
        /// Set only by BtnNxt_Click and cleared by the KRX and U buttons. It picks the exchange
        /// used by ladder double-click orders.
        /// </summary>
        private bool isNxtHoga { get; set; }
        /// <summary>
        /// Set by SetJm and by the exchange buttons. The next Ti_TickCore that is not in a
        /// pictureScr drag clears it and calls 센터맞추기.
        /// </summary>
        private bool 호가센터맞춤필요 { get; set; }

        /// <summary>
        /// 1, 2 and 3 stand for the KRX, NXT and U buttons, as UpdateKrxNxtUButtons reads them. The
        /// form starts on KRX.
        /// </summary>
        private int exchangeNo = 1;

        private SpinEdit seletedSpinEdit;
        private GridCell _HotTrackedCell;
        private GridCell _HogaTrackedCell;
        private bool 이동;

        private Pen pen1;
        private Pen pen2;
        private Pen pen3;
        private Pen _paintPenWhite;
        private Pen _paintPenBlue;
        private Pen _paintPenRed;

        private const int PIC_SLOT = 24;
        private const int PIC_CHART_TOP = 96;
        private const int PIC_CHART_BOTTOM_PAD = 24;
        /// <summary>
        /// While true, the tick and TopRowChanged skip repainting pictureScr, and recentering
        /// waits.
        /// </summary>
        private bool _picDragging;
        private int _picDragOffsetY;
        private int _picViewportTop;
        private int _picViewportHeight;

        private SolidBrush drawYellow = new SolidBrush(Color.Yellow);
        private SolidBrush drawBrushBlack = new SolidBrush(Color.Black);
        private SolidBrush drawBrushWhite = new SolidBrush(Color.White);
        private StringFormat drawFormat = new StringFormat();
        private int _BorderWidth = 2;
        private Point pt1 = new Point(0, 0);
        private Point pt2 = new Point(0, 0);
        private int 이동매도매수구분 { get; set; } = -1;
        private string 이동값 { get; set; } = " ";
        private Font ft = new Font("굴림", 10f, FontStyle.Regular);
        private Point p1 = Point.Empty;
        private Point p2 = Point.Empty;
        private Pen penGijunLine = new Pen(Color.Gray, 1f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
        private SolidBrush brushCandleUp = new SolidBrush(Color.FromArgb(215, 58, 58));
        private SolidBrush brushCandleDn = new SolidBrush(Color.FromArgb(49, 122, 227));
        private SolidBrush drawBrush49122227 = new SolidBrush(Color.FromArgb(49, 122, 227));
        private SolidBrush drawBrush2155858 = new SolidBrush(Color.FromArgb(215, 58, 58));
        private SolidBrush drawBrush198198198 = new SolidBrush(Color.FromArgb(198, 198, 198));
        private Pen penYellow = new Pen(Color.Yellow);
        private Pen penViLine = new Pen(Color.FromArgb(0, 210, 120), 1f);

        private ListBoxControl lbxJm;
        private IContainer components;
        private RepositoryItemSpinEdit rItemSpinRate;
        private LabelControl lblTotalMsCnt;
        private PanelControl pnlBottom;
        private LabelControl labelControl5;
        private SpinEdit spinCntForMd;
        private CheckEdit rdoCntChoiceFix;
        private CheckEdit rdoCntChoice50;
        private CheckEdit rdoCntChoice30;
        private CheckEdit rdoCntChoice20;
        private CheckEdit rdoCntChoice5;
        private CheckEdit rdoCntChoice3;
        private LabelControl lblCntMdAble;
        private LabelControl labelControl7;
        private PanelControl panelControl2;
        private LabelControl lblTotalMdValue;
        private PanelControl pnlHoga;
        private GridControl gridControlHoga;
        private GridView dgvHoga;
        private GridColumn gColHogaMd;
        private RepositoryItemSpinEdit repoSpinPrice;
        private GridColumn gridColumn2;
        private GridColumn gridColumnHoga;
        private GridColumn gridColumn4;
        private RepositoryItemSpinEdit repoSpinRate;
        private GridColumn gridColumn11;
        private GridColumn gridColumn5;
        private GridColumn gColHogaMs;
        private LabelControl lblValueProfit;
        private CheckEdit rdoCntChoice100;
        private LabelControl labelControl3;
        private PanelControl panelControl1;
        private LabelControl lblRateProfit;
        private LabelControl labelControl2;
        private LabelControl lblCntHave;
        private LabelControl labelControl6;
        private PanelControl panelControl6;
        private PanelControl panelControl5;
        private LabelControl labelControl11;
        private LabelControl labelControl12;
        private GridControl gridControlHave;
        private GridView dgvHave;
        private GridColumn gridColumn10;
        private GridColumn gridColumn12;
        private GridColumn gridColumn13;
        private SidePanel sidePanel3;
        private PanelControl panelControl7;
        private PanelControl panelControl8;
        private PanelControl panelControl11;
        private LabelControl lblJM;
        private PanelControl panelControl15;
        private SimpleButton btnCancelMd;
        private SimpleButton btnCancelMs;
        private SimpleButton btnCancelAll;
        private CheckEdit chkTopMost;
        private LabelControl labelControl22;
        private LabelControl lblCntMax;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private RepositoryItemSpinEdit repositoryItemSpinEditPrice;
        private SidePanel sidePanelHoobo;
        private PanelControl panelControl3;
        private LabelControl labelControl9;
        private LabelControl labelControl10;
        private LabelControl lblRunningCash;
        private SpinEdit spinMsChoice0;
        private LabelControl labelControl4;
        private SpinEdit spinMsChoice1;
        private SpinEdit spinMsChoice2;
        private SpinEdit spinMsChoice3;
        private CheckEdit rdoCntChoice1;
        private CheckEdit rdoCntChoice10;
        private SimpleButton btnKrx;
        private SimpleButton btnNxt;
        private PictureEdit pictureScr;
        private PanelControl panelControl4;
        private PanelControl panelControl9;
        private TextEdit txtShcode;
        private CheckEdit chkConnectionJmFrom;
        private CheckEdit chkConnectionJmTo;
        private SpinEdit spinMsChoice4Cnt;
        private LabelControl labelControl1;
        private SimpleButton btnU;
        private LabelControl lbl3;
        private LabelControl lbl2;
        private LabelControl lbl1;
        private CheckEdit chkSinyoung;
        private LabelControl labelControl8;


        /// <summary>
        /// 종목검색초기화 runs before SetJm, so lbxJm exists before SetJm's write to txtShcode.Text raises
        /// TxtShcode_TextChanged. The grids are bound before SetJm fills hogaDspList.
        /// </summary>
        public FrmHoga(JM _jm )
        {
            InitializeComponent();
            if (Broker.Current != null) this.Text += "  " + Broker.Current.BrokerName;
            GlobalSetting.ApplyGridColumnMenuAll(this);
            this.StartPosition = FormStartPosition.CenterScreen;
            // Restores the four preset amounts and highlights spinMsChoice0 as the selected
            // preset, the same highlight spinMsChoice_Click applies.
            spinMsChoice0.EditValue = (decimal)GlobalSetting.MsChoice0;
            spinMsChoice1.EditValue = (decimal)GlobalSetting.MsChoice1;
            spinMsChoice2.EditValue = (decimal)GlobalSetting.MsChoice2;
            spinMsChoice3.EditValue = (decimal)GlobalSetting.MsChoice3;
            seletedSpinEdit = spinMsChoice0;
            spinMsChoice0.BackColor = Color.FromArgb(49, 122, 227); spinMsChoice0.ForeColor = Color.White;
            chkTopMost.Checked = GlobalSetting.HogaTopMost;
            this.TopMost = GlobalSetting.HogaTopMost;
            ft = new Font(this.Font.FontFamily, 8, FontStyle.Regular);

            pen1 = new Pen(drawBrush49122227);
            pen2 = new Pen(drawBrush2155858);
            pen3 = new Pen(drawBrush198198198);

            종목검색초기화();

            gridControlHoga.DataSource = hogaDspList;

            gridControlHave.DataSource = bindHaveList;


            GlobalCurrent.CurrentJmcodeChanged += OnJmChanged;
            btnKrx.Click += BtnKrx_Click;
            btnNxt.Click += BtnNxt_Click;
            btnU.Click += BtnU_Click;
            UpdateKrxNxtUButtons();
            pictureScr.Paint += PictureScr_Paint;
            pictureScr.MouseDown += PictureScr_MouseDown;
            pictureScr.MouseMove += PictureScr_MouseMove;
            pictureScr.MouseUp += PictureScr_MouseUp;
            // Scrolling the ladder repaints pictureScr unless a drag on it is in progress.
            dgvHoga.TopRowChanged += (s, ev) => {
                if (!_picDragging) pictureScr.Invalidate();
            };

            dgvHoga.CustomColumnDisplayText += DgvHoga_CustomColumnDisplayText;
            dgvHave.CustomColumnDisplayText += DgvHave_CustomColumnDisplayText;
            chkSinyoung.Width = 100;
            chkSinyoung.Checked = GlobalSetting.HogaSinyoung;
            chkSinyoung.CheckedChanged += (s, ev) =>
            {
                // Only user toggles are saved. UpdateSinyoungCheck raises _sinyoungAutoToggle
                // around its forced uncheck, so that uncheck does not overwrite
                // GlobalSetting.HogaSinyoung.
                if (!_sinyoungAutoToggle) GlobalSetting.HogaSinyoung = chkSinyoung.Checked;
            };

            // A WinForms timer ticks on the UI thread, so Ti_TickCore can update controls without
            // invoking.
            ti = new System.Windows.Forms.Timer();
            ti.Interval = 300;
            ti.Tick += Ti_Tick; ti.Start();


            SetJm(_jm);
        }


        private System.Windows.Forms.Timer ti;

        private void FrmHoga_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the presets and the top-most flag and persists them through
            // SaveAccountSetting. It then detaches from CurrentJmcodeChanged and stops the timer,
            // so the closed form gets no further stock changes or ticks.
            GlobalSetting.MsChoice0 = Convert.ToInt64(spinMsChoice0.EditValue);
            GlobalSetting.MsChoice1 = Convert.ToInt64(spinMsChoice1.EditValue);
            GlobalSetting.MsChoice2 = Convert.ToInt64(spinMsChoice2.EditValue);
            GlobalSetting.MsChoice3 = Convert.ToInt64(spinMsChoice3.EditValue);
            GlobalSetting.HogaTopMost = chkTopMost.Checked;
            GlobalSetting.SaveAccountSetting();
            GlobalCurrent.CurrentJmcodeChanged -= OnJmChanged;
            ti?.Stop();
            ti?.Dispose();
            // Each GDI object is disposed in its own try, so one failure does not skip the
            // remaining ones.
            try { ft?.Dispose(); } catch { }
            try { pen1?.Dispose(); } catch { }
            try { pen2?.Dispose(); } catch { }
            try { pen3?.Dispose(); } catch { }
            try { drawYellow?.Dispose(); } catch { }
            try { drawBrushBlack?.Dispose(); } catch { }
            try { drawBrushWhite?.Dispose(); } catch { }
            try { drawFormat?.Dispose(); } catch { }
            try { penGijunLine?.Dispose(); } catch { }
            try { brushCandleUp?.Dispose(); } catch { }
            try { brushCandleDn?.Dispose(); } catch { }
            try { drawBrush49122227?.Dispose(); } catch { }
            try { drawBrush2155858?.Dispose(); } catch { }
            try { drawBrush198198198?.Dispose(); } catch { }
            try { penYellow?.Dispose(); } catch { }
            try { penViLine?.Dispose(); } catch { }
            try { _paintPenWhite?.Dispose(); } catch { }
            try { _paintPenBlue?.Dispose(); } catch { }
            try { _paintPenRed?.Dispose(); } catch { }
        }

        private void OnJmChanged(JM _jm)
        {
            // BeginInvoke queues SetJm on the form's thread and returns without waiting. Created
            // keeps it from being called before the window handle exists. 종목연동받기 is read when the
            // queued call runs, not when the event fires.
            if (this != null && this.Created)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    if (종목연동받기) SetJm(_jm);
                }));
            }
        }

        private void BtnKrx_Click(object sender, EventArgs e)
        {
            // Clicking the active exchange does nothing. Otherwise the quote source switches to
            // the stock's KRX HOGA and recentering is requested.
            if (exchangeNo == 1) return;
            exchangeNo = 1;
            isNxtHoga = false;
            UpdateKrxNxtUButtons();
            if (currentJm != null)
            {
                hoga = currentJm.hogaKrx;
                호가센터맞춤필요 = true;
            }
        }

        private void BtnNxt_Click(object sender, EventArgs e)
        {
            // NXT and U are refused when the current broker reports no NXT support. With no broker
            // set, both are allowed.
            if (!(Broker.Current?.SupportsNxt ?? true)) return;
            if (exchangeNo == 2) return;
            exchangeNo = 2;
            isNxtHoga = true;
            UpdateKrxNxtUButtons();
            if (currentJm != null)
            {
                hoga = currentJm.hogaNxt;
                호가센터맞춤필요 = true;
            }
        }

        private void BtnU_Click(object sender, EventArgs e)
        {
            if (!(Broker.Current?.SupportsNxt ?? true)) return;
            if (exchangeNo == 3) return;
            exchangeNo = 3;
            isNxtHoga = false;
            UpdateKrxNxtUButtons();
            if (currentJm != null)
            {
                hoga = currentJm.hogaU;
                호가센터맞춤필요 = true;
            }
        }

        private void UpdateKrxNxtUButtons()
        {
            // The active exchange button gets a blue background and a 10pt font, the others 9pt.
            // NXT and U are disabled when the broker reports no NXT support.
            bool isKrx = exchangeNo == 1;
            bool isNxt = exchangeNo == 2;
            bool isU = exchangeNo == 3;
            Color selectedColor = Color.FromArgb(49, 122, 227);

            btnKrx.Appearance.BackColor = isKrx ? selectedColor : SystemColors.Control;
            btnKrx.Appearance.ForeColor = isKrx ? Color.White : SystemColors.ControlText;
            btnKrx.Appearance.Font = new Font("굴림", isKrx ? 10f : 9f, FontStyle.Bold);

            btnNxt.Appearance.BackColor = isNxt ? selectedColor : SystemColors.Control;
            btnNxt.Appearance.ForeColor = isNxt ? Color.White : SystemColors.ControlText;
            btnNxt.Appearance.Font = new Font("굴림", isNxt ? 10f : 9f, FontStyle.Bold);

            btnU.Appearance.BackColor = isU ? selectedColor : SystemColors.Control;
            btnU.Appearance.ForeColor = isU ? Color.White : SystemColors.ControlText;
            btnU.Appearance.Font = new Font("굴림", isU ? 10f : 9f, FontStyle.Bold);

            bool nxtSupported = Broker.Current?.SupportsNxt ?? true;
            btnNxt.Enabled = nxtSupported;
            btnU.Enabled = nxtSupported;
        }

        private void UpdateSinyoungCheck()
        {
            // Runs on every tick, so the caption and the enabled state are written only when they
            // change.
            if (currentJm == null) return;

            long 증거금율 = currentJm.신용증거금율;
            string caption = $"증거금율 {증거금율}";
            if (chkSinyoung.Properties.Caption != caption) chkSinyoung.Properties.Caption = caption;

            // Only a value of exactly 100 disables the box. Zero or other out-of-range values
            // leave it enabled, and the double-click path rejects them on its own.
            bool enable = 증거금율 != 100;
            if (chkSinyoung.Enabled != enable)
            {
                chkSinyoung.Enabled = enable;
                if (!enable && chkSinyoung.Checked)
                {
                    // A box that is checked when it gets disabled is unchecked with
                    // _sinyoungAutoToggle raised, so the saved preference survives.
                    _sinyoungAutoToggle = true;
                    try { chkSinyoung.Checked = false; }
                    finally { _sinyoungAutoToggle = false; }
                }
            }
        }

        public void SetJm(JM _jm)
        {
            // The search text is always cleared and the quantity radio reset to rdoCntChoice30. A
            // null stock changes only the label and keeps the current ladder and currentJm.
            txtShcode.Text = "";
            rdoCntChoice30.Checked = true;
            if (_jm == null)
            {
                lblJM.Text = "지정 종목 없음";
                return;
            }
            // The rest runs only when the stock actually changes, so reselecting the same stock
            // keeps the ladder and scroll position.
            if (currentJm != _jm)
            {
                currentJm = _jm;
                Broker.Current?.SubscribeReal(currentJm.종목코드);

                lbl1.Text = $"기준가: {currentJm.기준가:#,0}";
                lbl2.Text = $"상한가: {currentJm.상한가:#,0}";
                lbl3.Text = $"하한가: {currentJm.하한가:#,0}";
                UpdateSinyoungCheck();
                if (Broker.Current is YujinBroker yb)
                {
                    yb.EnsureHogaSelected(currentJm.종목코드);
                    // 캐시에 유효하지 않은(0 이하 또는 100 이상) 값이 있으면 재요청
                    if (currentJm.신용증거금율 <= 0 || currentJm.신용증거금율 >= 100)
                        yb.RequestMargin(currentJm.종목코드);
                }

                have = currentJm.have;

                haveBindingList.Clear();
                haveBindingList.Add(have);
                // The fixed spinner defaults to the full 매도가능수량 of the combined holding.
                spinCntForMd.Value = currentJm.통합have.매도가능수량;

                // The quote source follows the active exchange button, so switching stocks keeps
                // the chosen view.
                hoga = exchangeNo == 3 ? currentJm.hogaU : exchangeNo == 2 ? currentJm.hogaNxt : currentJm.hogaKrx;

                hogaDspList.Clear();
                hogaDspDic.Clear();
                int idx = 0;

                // Without both limit prices the ladder stays empty, and Ti_TickCore finds no rows
                // to fill.
                if (currentJm.상한가 > 0.0 && currentJm.하한가 > 0.0)
                {
                    Int64 startingPrice = (Int64)currentJm.상한가;
                    Int64 endingPrice = (Int64)currentJm.하한가;
                    double gijun = currentJm.기준가;

                    void AddHoga(Int64 _hoga)
                    {
                        HOGAUNITDISP hogaDisp = new HOGAUNITDISP
                        {
                            cntMdOrd = 0,
                            cntMdHogaJan = 0,
                            HogaPrice = _hoga,
                            HogaRate = gijun > 0 ? _hoga / gijun * 100.0 - 100.0 : 0.0,
                            cntMsHogaJan = 0,
                            cntMsOrd = 0,
                            indexOfGrid = ++idx
                        };
                        hogaDspList.Add(hogaDisp);
                        hogaDspDic[_hoga] = hogaDisp;
                    }

                    AddHoga(startingPrice);
                    // Steps down one tick at a time with HOGASYS.GetDown1 from 상한가 and stops once
                    // the price drops below 하한가, so 하한가 itself is included when it falls on a
                    // tick. The loop ends only when GetDown1 keeps lowering the price.
                    for (Int64 p = startingPrice; ;)
                    {
                        p = HOGASYS.GetDown1(p);
                        if (p < endingPrice) break;
                        AddHoga(p);
                    }
                }

                호가센터맞춤필요 = true;
            }
        }

        // 실행중에 폼이 닫히면 stop/dispose되면서 무한 Error 발생을 방지
        private void Ti_Tick(object sender, EventArgs e)
        {
            // The exception message is logged and the timer keeps running; the next tick tries
            // again.
            try { Ti_TickCore(); }
            catch (Exception exc) { MyLog.WriteNetLog("[FrmHoga.Ti_Tick] 예외: " + exc.Message); }
        }

        private void Ti_TickCore()
        {
            // All work is skipped while the form is hidden. The shared counts are read once, so
            // each loop uses a fixed bound for this tick.
            if (!this.Visible) return;

            int cntNone = Boyoo.CntNone;
            int cntHave = Boyoo.CntHave;

            // 운용자금 is shown in units of 10,000 with integer truncation.
            lblRunningCash.Text = (Boyoo.운용자금 / 10000).ToString("#,0");

            UpdateSinyoungCheck();

            if (Boyoo.ArrayHave != null)
            {
                // Syncs bindHaveList to Boyoo.ArrayHave by reference. Entries no longer held are
                // removed walking backwards, so RemoveAt indexes stay valid, then new ones are
                // appended. Existing rows keep their order.
                var 보유집합 = new HashSet<HAVE>();
                for (int i = 0; i < cntHave; i++)
                {
                    var h = Boyoo.ArrayHave[i];
                    if (h != null) 보유집합.Add(h);
                }
                for (int i = bindHaveList.Count - 1; i >= 0; i--)
                    if (!보유집합.Contains(bindHaveList[i])) bindHaveList.RemoveAt(i);
                var bindSet = new HashSet<HAVE>(bindHaveList);
                foreach (var h in 보유집합) if (!bindSet.Contains(h)) bindHaveList.Add(h);
                dgvHave.RefreshData();
            }

            // With no holding the labels go blank and the ladder rows are dropped. A later SetJm
            // with a different stock rebuilds them.
            if (have == null)
            {
                this.Text = "호가 - None";
                lblRateProfit.Text = "";
                lblValueProfit.Text = "";

                lblCntHave.Text = "";
                lblCntMdAble.Text = "";
                lblCntMax.Text = "";
                lblTotalMdValue.Text = "";
                lblTotalMsCnt.Text = "";
                hogaDspDic.Clear();
                hogaDspList.Clear();
                return;
            }

            // Order counters and 시/고/저 markers are reset and recomputed from scratch on every
            // tick, so an order that leaves Boyoo.ArrayNone stops showing on the next tick.
            foreach (HOGAUNITDISP hd in hogaDspList)
            {
                hd.cntMdOrd = 0;
                hd.cntMsOrd = 0;
                hd.cntMsNone = 0;
                hd.cntMsJumun = 0;
                hd.inforPrice = "";
            }

            // Markers append, so a price that is both 시가 and 고가 shows "시고".
            if (hogaDspDic.TryGetValue((Int64)have.jm.시가, out HOGAUNITDISP 시가unit)) 시가unit.inforPrice += "시";
            if (hogaDspDic.TryGetValue((Int64)have.jm.고가, out HOGAUNITDISP 고가unit)) 고가unit.inforPrice += "고";
            if (hogaDspDic.TryGetValue((Int64)have.jm.저가, out HOGAUNITDISP 저가unit)) 저가unit.inforPrice += "저";

            for (int i = (cntNone - 1); i >= 0; i--)
            {
                NONE none = Boyoo.ArrayNone[i];
                if (none == null) continue;
                if (none.jm == null) continue;
                if (none.jm.종목코드 != currentJm.종목코드) continue;

                Int64 hogaPrice = none.주문가격;
                // A price-0 order goes on the 하한가 row for 매도 and the 상한가 row for 매수, matching
                // _가격추출. Orders at a price with no ladder row are not counted.
                if (hogaPrice == 0)
                {
                    if (none.매도수구분 == MDMSGB.매도)
                    {
                        hogaPrice = (Int64)none.jm.하한가;
                    }
                    else if (none.매도수구분 == MDMSGB.매수)
                    {
                        hogaPrice = (Int64)none.jm.상한가;
                    }
                }

                if (hogaDspDic.TryGetValue(hogaPrice, out HOGAUNITDISP hd))
                {
                    if (none.매도수구분 == MDMSGB.매도)
                    {
                        hd.cntMdOrd += none.수정가능수량;
                    }
                    else if (none.매도수구분 == MDMSGB.매수)
                    {
                        // Only the 매수 side also accumulates 미체결수량 and 주문수량, which
                        // DgvHoga_CustomColumnDisplayText shows as a pair.
                        hd.cntMsOrd += none.수정가능수량;
                        hd.cntMsNone += none.미체결수량;
                        hd.cntMsJumun += none.주문수량;
                    }
                }
            }

            HAVE targetHave = have.jm.통합have;

            // 현재가U is preferred when it is positive. The rate subtracts GlobalSetting.수수료율 in
            // percentage points: an average of 10,000 and a current price of 10,500 with 0.3 give
            // 5.0 - 0.3 = 4.7.
            double 현재가 = have.jm.현재가U > 0 ? have.jm.현재가U : have.jm.현재가;
            double profitRate = targetHave.평균매수단가 > 0 && 현재가 > 0
                ? ((현재가 - targetHave.평균매수단가) * 100 / targetHave.평균매수단가 - GlobalSetting.수수료율)
                : 0;
            // The amount ignores fees: 100 shares in the example above give 50,000, shown as 5
            // after dividing by 10,000.
            var profit = (targetHave.보유수량 > 0 && 현재가 > 0)
                        ? (long)((현재가 - targetHave.평균매수단가) * targetHave.보유수량)
                        : 0;

            // Red above zero, black at exactly zero, light blue below.
            if (profitRate > 0)
            {
                lblRateProfit.ForeColor = Color.Red;
                lblValueProfit.ForeColor = Color.Red;
            }
            else if (profitRate == 0)
            {
                lblRateProfit.ForeColor = Color.Black;
                lblValueProfit.ForeColor = Color.Black;
            }
            else
            {
                lblRateProfit.ForeColor = Color.LightBlue;
                lblValueProfit.ForeColor = Color.LightBlue;
            }

            lblRateProfit.Text = profitRate.ToString("0.00");
            lblValueProfit.Text = (profit / 10000).ToString("#,0");

            lblCntHave.Text = targetHave.보유수량.ToString("#,0");
            lblCntMdAble.Text = targetHave.매도가능수량.ToString("#,0");

            // Quote residuals are cleared first so a price that left the ten-level book shows 0.
            // Then each of the ten levels on both sides with a positive price and a ladder row
            // takes its 잔량.
            foreach (HOGAUNITDISP hd in hogaDspList)
            {
                hd.cntMdHogaJan = 0;
                hd.cntMsHogaJan = 0;
            }
            for (int i = 0; i < 10; i++)
            {
                if (hoga.매도호가[i] > 0 && hogaDspDic.TryGetValue(hoga.매도호가[i], out HOGAUNITDISP hd)) hd.cntMdHogaJan = hoga.매도잔량[i];
                if (hoga.매수호가[i] > 0 && hogaDspDic.TryGetValue(hoga.매수호가[i], out HOGAUNITDISP hd2)) hd2.cntMsHogaJan = hoga.매수잔량[i];
            }


            // RefreshData pushes the changed row objects to the grid. Recentering runs after it,
            // so 센터맞추기 reads this tick's 잔량, and it waits while pictureScr is being dragged.
            dgvHoga.RefreshData();
            if (!_picDragging)
            {
                pictureScr.Invalidate();

                if (호가센터맞춤필요)
                {
                    호가센터맞춤필요 = false;
                    센터맞추기();
                }
            }

            lblJM.Text = currentJm.종목명 + " (" + currentJm.종목코드 + ")";
            // Totals are shown in units of 100,000,000 with integer truncation, so 2,350,000,000
            // shows as 23.
            lblTotalMdValue.Text = "매도잔량금액: " + (hoga.총매도금액원단위 / 100000000).ToString("#,0") + "억";
            lblTotalMsCnt.Text = "매수잔량금액: " + (hoga.총매수금액원단위 / 100000000).ToString("#,0") + "억";
        }


        /// <summary>
        /// Raised only around UpdateSinyoungCheck's forced uncheck, so the chkSinyoung handler can
        /// tell it apart from a user toggle.
        /// </summary>
        bool _sinyoungAutoToggle = false;

        private HOGAUNITDISP clickedHogaUnit { get; set; }
    }
}
