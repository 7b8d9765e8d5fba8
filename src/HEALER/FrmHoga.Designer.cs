using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace HEALER
{
    // 호가창 디자이너 절반: FrmHoga.cs 의 컨트롤을 만들어 배치하고 디자이너 쪽 이벤트를 잇는다 (나머지 이벤트는 생성자가 잇는다)
    public partial class FrmHoga
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rItemSpinRate = new RepositoryItemSpinEdit(); repoSpinPrice = new RepositoryItemSpinEdit(); repoSpinRate = new RepositoryItemSpinEdit();
            repositoryItemCheckEdit1 = new RepositoryItemCheckEdit(); repositoryItemSpinEditPrice = new RepositoryItemSpinEdit();

            Label(ref lblTotalMsCnt); Label(ref labelControl5, "매도수량"); Label(ref lblCntMdAble); Label(ref labelControl7, "매도가능");
            Label(ref lblTotalMdValue); Label(ref lblValueProfit); Label(ref labelControl3, "평가손익(만)"); Label(ref lblRateProfit);
            Label(ref labelControl2, "수익률"); Label(ref lblCntHave); Label(ref labelControl6, "보유"); Label(ref labelControl11, "보유종목");
            Label(ref labelControl12, ""); Label(ref lblJM, "지정 종목 없음"); Label(ref labelControl22, "최대"); Label(ref lblCntMax);
            Label(ref labelControl9, "운용(만)"); Label(ref labelControl10, "만원"); Label(ref lblRunningCash); Label(ref labelControl4, "매수금액");
            Label(ref labelControl1, "종목"); Label(ref lbl3); Label(ref lbl2); Label(ref lbl1); Label(ref labelControl8, "");
            pnlBottom = new PanelControl(); panelControl1 = new PanelControl(); panelControl2 = new PanelControl(); panelControl3 = new PanelControl();
            panelControl4 = new PanelControl(); panelControl5 = new PanelControl(); panelControl6 = new PanelControl(); panelControl7 = new PanelControl();
            panelControl8 = new PanelControl(); panelControl9 = new PanelControl(); panelControl11 = new PanelControl(); panelControl15 = new PanelControl();
            pnlHoga = new PanelControl(); sidePanel3 = new SidePanel(); sidePanelHoobo = new SidePanel();
            spinCntForMd = new SpinEdit(); spinMsChoice0 = new SpinEdit(); spinMsChoice1 = new SpinEdit(); spinMsChoice2 = new SpinEdit();
            spinMsChoice3 = new SpinEdit(); spinMsChoice4Cnt = new SpinEdit(); txtShcode = new TextEdit(); pictureScr = new PictureEdit();
            btnCancelMd = new SimpleButton { Text = "매도취소" }; btnCancelMs = new SimpleButton { Text = "매수취소" }; btnCancelAll = new SimpleButton { Text = "전체취소" };
            btnKrx = new SimpleButton { Text = "KRX" }; btnNxt = new SimpleButton { Text = "NXT" }; btnU = new SimpleButton { Text = "통합" };
            rdoCntChoiceFix = Radio("고정"); rdoCntChoice100 = Radio("100%"); rdoCntChoice50 = Radio("50%"); rdoCntChoice30 = Radio("30%");
            rdoCntChoice20 = Radio("20%"); rdoCntChoice10 = Radio("10%"); rdoCntChoice5 = Radio("5%"); rdoCntChoice3 = Radio("3%"); rdoCntChoice1 = Radio("1%");
            chkTopMost = Check("위에"); chkConnectionJmFrom = Check("연동받기"); chkConnectionJmTo = Check("연동보내기"); chkSinyoung = Check("신용");
            chkConnectionJmFrom.Checked = true; chkConnectionJmTo.Checked = true;

            // 호가 그리드: 매도주문 | 매도잔량 | 호가 | 등락률 | 시고저 | 매수잔량 | 매수주문
            gridControlHoga = new GridControl(); dgvHoga = new GridView();
            gColHogaMd = Col("cntMdOrd", "매도주문", 0, 60); gridColumn2 = Col("cntMdHogaJan", "매도잔량", 1, 70);
            gridColumnHoga = Col("HogaPrice", "호가", 2, 80); gridColumn4 = Col("HogaRate", "%", 3, 50); gridColumn11 = Col("inforPrice", "", 4, 30);
            gridColumn5 = Col("cntMsHogaJan", "매수잔량", 5, 70); gColHogaMs = Col("cntMsOrd", "매수주문", 6, 70);
            foreach (GridColumn c in new[] { gColHogaMd, gridColumn2, gridColumnHoga, gridColumn5 }) { c.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric; c.DisplayFormat.FormatString = "#,#"; }
            gridColumn4.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric; gridColumn4.DisplayFormat.FormatString = "0.00";
            gridColumn4.ColumnEdit = repoSpinRate; gridColumnHoga.ColumnEdit = repoSpinPrice;
            gridControlHoga.RepositoryItems.AddRange(new RepositoryItem[] { rItemSpinRate, repoSpinPrice, repoSpinRate, repositoryItemCheckEdit1, repositoryItemSpinEditPrice });
            gridControlHoga.MainView = dgvHoga; dgvHoga.GridControl = gridControlHoga;
            dgvHoga.Columns.AddRange(new[] { gColHogaMd, gridColumn2, gridColumnHoga, gridColumn4, gridColumn11, gridColumn5, gColHogaMs });
            dgvHoga.OptionsBehavior.Editable = false; dgvHoga.OptionsView.ShowGroupPanel = false; dgvHoga.OptionsView.ShowIndicator = false;
            dgvHoga.OptionsSelection.EnableAppearanceFocusedRow = false;
            dgvHoga.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;   // 세로 이동은 옆 가격대 그림(pictureScr)으로
            gridControlHoga.Dock = DockStyle.Fill;

            // 보유 종목 목록
            gridControlHave = new GridControl(); dgvHave = new GridView();
            gridColumn10 = Col("종목명", "종목명", 0, 120); gridColumn12 = new GridColumn(); gridColumn13 = new GridColumn();
            gridControlHave.MainView = dgvHave; dgvHave.GridControl = gridControlHave;
            dgvHave.Columns.Add(gridColumn10);
            dgvHave.OptionsBehavior.Editable = false; dgvHave.OptionsView.ShowGroupPanel = false; dgvHave.OptionsView.ShowIndicator = false;
            gridControlHave.Dock = DockStyle.Fill;

            // 위: 종목 / 검색 / 거래소 / 연동
            panelControl11.Dock = DockStyle.Top; panelControl11.Height = 58;
            Put(panelControl11, labelControl1, 4, 6); Put(panelControl11, lblJM, 40, 6, 260); Put(panelControl11, txtShcode, 4, 30, 90, 22);
            Put(panelControl11, btnKrx, 100, 29, 48, 24); Put(panelControl11, btnNxt, 150, 29, 48, 24); Put(panelControl11, btnU, 200, 29, 48, 24);
            Put(panelControl11, chkSinyoung, 256, 31, 100); Put(panelControl11, chkTopMost, 360, 4, 60);
            Put(panelControl11, chkConnectionJmFrom, 430, 4, 100); Put(panelControl11, chkConnectionJmTo, 430, 30, 100);
            // 기준가/상한가/하한가, 잔량금액
            panelControl2.Dock = DockStyle.Top; panelControl2.Height = 24;
            Put(panelControl2, lbl1, 4, 4, 110); Put(panelControl2, lbl2, 116, 4, 110); Put(panelControl2, lbl3, 228, 4, 110);
            Put(panelControl2, lblTotalMdValue, 340, 4, 130); Put(panelControl2, lblTotalMsCnt, 474, 4, 130);
            // 아래: 보유·손익 / 매도수량 / 매수금액 / 취소
            pnlBottom.Dock = DockStyle.Bottom; pnlBottom.Height = 150;
            panelControl1.SetBounds(0, 0, 620, 28); pnlBottom.Controls.Add(panelControl1);
            Put(panelControl1, labelControl2, 4, 6); Put(panelControl1, lblRateProfit, 50, 6, 60); Put(panelControl1, labelControl3, 112, 6);
            Put(panelControl1, lblValueProfit, 190, 6, 70); Put(panelControl1, labelControl6, 264, 6); Put(panelControl1, lblCntHave, 294, 6, 70);
            Put(panelControl1, labelControl7, 366, 6); Put(panelControl1, lblCntMdAble, 424, 6, 70); Put(panelControl1, labelControl22, 496, 6);
            Put(panelControl1, lblCntMax, 526, 6, 80);
            panelControl3.SetBounds(0, 28, 620, 56); pnlBottom.Controls.Add(panelControl3);
            Put(panelControl3, labelControl5, 4, 6); Put(panelControl3, rdoCntChoiceFix, 64, 4, 56); Put(panelControl3, spinCntForMd, 122, 4, 80, 22);
            int x = 210;
            foreach (CheckEdit r in new[] { rdoCntChoice100, rdoCntChoice50, rdoCntChoice30, rdoCntChoice20, rdoCntChoice10, rdoCntChoice5, rdoCntChoice3, rdoCntChoice1 })
            { Put(panelControl3, r, x, 4, 50); x += 50; if (x > 560) x = 64; }
            Put(panelControl3, labelControl8, 4, 32);
            panelControl4.SetBounds(0, 84, 620, 32); pnlBottom.Controls.Add(panelControl4);
            Put(panelControl4, labelControl4, 4, 8); x = 64;
            foreach (SpinEdit s in new[] { spinMsChoice0, spinMsChoice1, spinMsChoice2, spinMsChoice3, spinMsChoice4Cnt }) { Put(panelControl4, s, x, 4, 64, 22); x += 68; }
            Put(panelControl4, labelControl10, x, 8); Put(panelControl4, labelControl9, 440, 8); Put(panelControl4, lblRunningCash, 500, 8, 100);
            panelControl15.SetBounds(0, 116, 620, 34); pnlBottom.Controls.Add(panelControl15);
            Put(panelControl15, btnCancelMd, 4, 4, 90, 26); Put(panelControl15, btnCancelAll, 98, 4, 90, 26); Put(panelControl15, btnCancelMs, 192, 4, 90, 26);
            Put(panelControl15, panelControl6, 290, 4, 10, 26); Put(panelControl15, panelControl7, 302, 4, 10, 26);
            Put(panelControl15, panelControl8, 314, 4, 10, 26); Put(panelControl15, panelControl9, 326, 4, 10, 26);
            // 오른쪽: 보유종목 / 왼쪽: 가격대 그림
            sidePanel3.Dock = DockStyle.Right; sidePanel3.Width = 150;
            panelControl5.Dock = DockStyle.Top; panelControl5.Height = 22; Put(panelControl5, labelControl11, 4, 4); Put(panelControl5, labelControl12, 70, 4);
            sidePanel3.Controls.Add(gridControlHave); sidePanel3.Controls.Add(panelControl5);
            sidePanelHoobo.Dock = DockStyle.Left; sidePanelHoobo.Width = 40;
            pictureScr.Dock = DockStyle.Fill; pictureScr.BackColor = Color.FromArgb(37, 37, 38);
            sidePanelHoobo.Controls.Add(pictureScr);
            pnlHoga.Dock = DockStyle.Fill; pnlHoga.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder; pnlHoga.Controls.Add(gridControlHoga);

            pnlHoga.Controls.Add(sidePanelHoobo); pnlHoga.Controls.Add(sidePanel3); pnlHoga.Controls.Add(panelControl2);
            pnlHoga.Controls.Add(pnlBottom); pnlHoga.Controls.Add(panelControl11);
            Controls.Add(pnlHoga);
            ClientSize = new Size(620, 820);
            Name = "FrmHoga";
            Text = "호가";

            FormClosing += FrmHoga_FormClosing;
            dgvHoga.MouseDown += dgvHoga_MouseDown; dgvHoga.MouseMove += dgvHoga_MouseMove; dgvHoga.MouseUp += dgvHoga_MouseUp;
            dgvHoga.DoubleClick += (s, e) => dgvHoga_DoubleClick(s, DevExpress.Utils.DXMouseEventArgs.GetMouseArgs(gridControlHoga, e));
            dgvHoga.CustomDrawCell += dgvHoga_CustomDrawCell;
            gridControlHoga.PaintEx += gridControlHoga_PaintEx;
            dgvHave.MouseDown += dgvHave_MouseDown;
            btnCancelAll.Click += btnCancelAll_Click; btnCancelMd.Click += btnCnacelAll_Md_Click; btnCancelMs.Click += btnCnacelAll_Ms_Click;
            chkTopMost.CheckedChanged += chkTopMost_CheckedChanged;
            chkConnectionJmFrom.CheckedChanged += chkConnectionJm_CheckedChanged; chkConnectionJmTo.CheckedChanged += chkConnectionJm_CheckedChanged;
            foreach (SpinEdit s in new[] { spinMsChoice0, spinMsChoice1, spinMsChoice2, spinMsChoice3, spinMsChoice4Cnt }) s.Click += spinMsChoice_Click;
            spinCntForMd.Click += spin_Click;
            rdoCntChoiceFix.CheckedChanged += rdoCntChoiceFix_CheckedChanged;
            lblCntMax.DoubleClick += lblCntMax_DoubleClick;
        }

        private static void Label(ref LabelControl l, string text = "") { l = new LabelControl { Text = text, AutoSize = true }; }

        private static CheckEdit Radio(string caption)
        {
            var c = new CheckEdit();
            c.Properties.Caption = caption;
            c.Properties.RadioGroupIndex = 0;
            return c;
        }

        private static CheckEdit Check(string caption)
        {
            var c = new CheckEdit();
            c.Properties.Caption = caption;
            return c;
        }

        private static GridColumn Col(string field, string caption, int visibleIndex, int width)
        {
            return new GridColumn { FieldName = field, Name = field, Caption = caption, VisibleIndex = visibleIndex, Width = width };
        }

        private static void Put(Control parent, Control c, int x, int y, int w = 0, int h = 0)
        {
            c.Location = new Point(x, y);
            if (w > 0) c.Width = w;
            if (h > 0) c.Height = h;
            parent.Controls.Add(c);
        }
    }
}
