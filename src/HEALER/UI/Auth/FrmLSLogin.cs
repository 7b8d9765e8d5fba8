/*
 * A login dialog that collects a broker choice, ID, password, certificate password, a real-server
 * flag and a save flag, then starts a login through the chosen IBroker. The constructor first
 * loads saved settings into GlobalValue and GlobalSetting. LoadProperties copies them into the
 * controls before the combo handlers are attached. btnLogin_Click checks the inputs, sets
 * Broker.Current and calls Login. The result comes back through ClassEbest.EbestLogined, or for
 * non-LS brokers through Broker_Logined, which forwards it. On success it writes the login values
 * to GlobalValue, saves them and sets DialogResult.OK; on failure it exits the whole application.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraSplashScreen;

namespace HEALER
{
    public class FrmLSLogin : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Equals the four combo items. LoadProperties uses it as the exclusive upper bound for a
        /// stored broker index.
        /// </summary>
        private const int BROKER_COUNT = 4;

        /// <summary>
        /// Copied from chkReal when Login is clicked and read back on success, so GlobalValue.실서버여부
        /// matches what was sent to Login even if the box is toggled later.
        /// </summary>
        bool isReal;

        /// <summary>
        /// These trimmed copies go to Broker.Current.Login. The success handler re-reads the text
        /// boxes instead of using them.
        /// </summary>
        string tmpLs_id  = string.Empty;
        string tmpLs_pw  = string.Empty;
        string tmpLs_cerPw = string.Empty;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.TabFormDefaultManager tabFormDefaultManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraEditors.TextEdit txtLsPw;
        private DevExpress.XtraEditors.TextEdit txtLsId;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton btnLogin;
        private DevExpress.XtraEditors.CheckEdit chkSave;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.CheckEdit chkReal;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.TextEdit txtLScerPw;
        private DevExpress.XtraEditors.LabelControl lblRog;
        private DevExpress.XtraEditors.ComboBoxEdit cmbBroker;
        private DevExpress.XtraEditors.LabelControl lblBroker;

        public FrmLSLogin()
        {
            InitializeComponent();

            // The static event would keep this form reachable, so OnFormClosed removes the same
            // handler.
            ClassEbest.EbestLogined += new ClassEbest.MyDelegateLogin(ClassEbest_EbestLogined);

            // 공용 로그인창(LS/유진) — 글로벌(Boyoo/계좌)에서 공용 자격 불러오기 시도(실패해도 무시).
            try { GlobalSetting.LoadAccountSetting(); } catch { }
            try { GlobalSetting.LoadAllBrokerCreds(); } catch { }   // 증권사별 계정·실서버 불러오기

            // Runs after the settings loads and before the combo handlers are attached. Setting
            // SelectedIndex here therefore does not trigger ApplyBrokerCred, and the GlobalValue
            // credentials stay in the fields.
            LoadProperties();

            // 선택 못 하는 증권사로 골라도 무반응 되돌림(기본은 마지막 정상 선택)
            _lastValidBrokerIdx = (cmbBroker != null && cmbBroker.SelectedIndex >= 0) ? cmbBroker.SelectedIndex : 0;
            if (cmbBroker != null)
            {
                cmbBroker.SelectedIndexChanged += CmbBroker_SelectedIndexChanged;
                cmbBroker.Properties.DrawItem += CmbBrokerProperties_DrawItem;
            }
            Paint += FrmLSLogin_Paint;
        }

        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            ClassEbest.EbestLogined -= new ClassEbest.MyDelegateLogin(ClassEbest_EbestLogined);
            // Detaches the handler that btnLogin_Click attaches for non-LS brokers. The try keeps
            // closing the form from failing.
            try { if (Broker.Current != null) Broker.Current.Logined -= Broker_Logined; } catch { }  // Broker는 정적 싱글톤 → 명시 해제
            base.OnFormClosed(e);
        }

        // 선 아래만(양옆 X, 왼=라벨·오=입력) 은은한 선. 다른 이미지·글자 X.
        private void FrmLSLogin_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen uPen = new Pen(Color.FromArgb(140, 140, 140), 1f))
            {
                DrawUnderline(g, uPen, lblBroker, cmbBroker);
                DrawUnderline(g, uPen, labelControl2, txtLsId);
                DrawUnderline(g, uPen, labelControl4, txtLsPw);
                DrawUnderline(g, uPen, labelControl3, txtLScerPw);
            }
        }
        // 입력칸 바로 아래(라벨 왼쪽~입력칸 오른쪽)만, 칸과 거의 붙여 그림.
        private static void DrawUnderline(Graphics g, Pen pen, Control label, Control input)
        {
            // Example: txtLsId sits at y 45 with height 24, so Bottom is 69. The line runs at y 70
            // from labelControl2.Left 81 to txtLsId.Right 297.
            int y = input.Bottom + 1;                    // 칸 바로 아래(거의 닿음)
            int x1 = label.Left;
            int x2 = input.Right;
            g.DrawLine(pen, x1, y, x2, y);
        }

        /// <summary>증권사(콤보) 포함 모든 입력/컨트롤 활성·비활성 — 로그인 진행 중 수정 방지</summary>
        private void SetInputsEnabled(bool enabled)
        {
            // Locks the combo too, so the broker selection cannot change while a login is pending.
            cmbBroker         .Enabled = enabled;
            txtLsId           .Enabled = enabled;
            txtLsPw           .Enabled = enabled;
            txtLScerPw        .Enabled = enabled;
            chkReal                    .Enabled = enabled;
            chkSave                    .Enabled = enabled;
            btnLogin          .Enabled = enabled;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The wait form opens before validation. Every early return below closes it and
            // re-enables the inputs.
            DevExpress.XtraSplashScreen.SplashScreenManager.ShowForm(this, typeof(WaitForm1), true, false, true);
            DevExpress.XtraSplashScreen.SplashScreenManager.Default.SetWaitFormCaption("Plese Wait To Healer");
            DevExpress.XtraSplashScreen.SplashScreenManager.Default.SetWaitFormDescription("Loading...");

            // 로그인 클릭 즉시 입력창 잠금 → 진행 중 수정/되돌림(reverting) 방지. 분기 실패 시 해제.
            SetInputsEnabled(false);

            isReal        = chkReal                 .Checked;
            tmpLs_id      = txtLsId                 .Text.Trim();
            tmpLs_pw      = txtLsPw                 .Text.Trim();
            tmpLs_cerPw   = txtLScerPw              .Text.Trim();

            // 선택 증권사 → IBroker 인스턴스 (아직 미지원 증권사면 null → 안내)
            IBroker selected = SelectBroker((cmbBroker != null && cmbBroker.SelectedIndex >= 0 ? cmbBroker.SelectedIndex : 0) + 1);
            if (selected == null)
            {
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default != null &&
                    DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                SetInputsEnabled(true);
                lblRog.Text = "선택한 증권사는 아직 지원되지 않습니다. (현재 LS증권만 가능)";
                return;
            }
            string brokerName = selected.BrokerName;

            // Checks run in order: ID, then password, then certificate password. The first empty
            // field stops the login and gets focus.
            if (string.IsNullOrEmpty(tmpLs_id))
            {
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default != null &&
                    DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                SetInputsEnabled(true);

                lblRog.Text = brokerName + " ID를 입력하세요.";
                txtLsId.Focus();
                return;
            }
            if (string.IsNullOrEmpty(tmpLs_pw))
            {
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default != null &&
                    DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                SetInputsEnabled(true);

                lblRog.Text = brokerName + " 비밀번호를 입력하세요.";
                txtLsPw.Focus();
                return;
            }
            // The certificate password is needed only for the real server. A non-real login with
            // that field empty goes through.
            if (isReal && string.IsNullOrEmpty(tmpLs_cerPw))
            {
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default != null &&
                    DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                SetInputsEnabled(true);

                lblRog.Text = brokerName + " 공인인증 비밀번호를 입력하세요.";
                txtLScerPw.Focus();
                return;
            }
            // 선택 증권사의 Broker로 로그인.
            // LS 외 증권사는 Logined 이벤트에서 브리지·주문 트리거를 연결.
            Broker.SetCurrent(selected);
            // LS logins get their result only through ClassEbest.EbestLogined, which the
            // constructor subscribed to. Other brokers go through Broker_Logined so the bridge is
            // wired first.
            if (!(selected is LsBroker))
                Broker.Current.Logined += Broker_Logined;     // 성공 시 브리지 연결
            // After this call the wait form stays up and the inputs stay disabled. The outcome is
            // handled by the login event handlers.
            Broker.Current.Login(isReal, tmpLs_id, tmpLs_pw, tmpLs_cerPw);
        }

        // [증권사 확장 포인트] 등록부번호(1~4) → 해당 증권사 Broker 인스턴스(아직 미지원은 null)
        private static IBroker SelectBroker(int 증권사번호)
        {
            // Only numbers 1 and 2 map to a broker. 3, 4 and any other value give null, which
            // callers treat as unsupported.
            switch (증권사번호)
            {
                case 1: return LsBroker.Instance;
                case 2: return YujinBroker.Instance;
                default: return null;                  // 3 삼성 / 4 키움 — 미지원
            }
        }

        // 해당 증권사 Broker가 없는(null=미지원) 항목으로 바뀌면 직전 정상 선택으로 즉시 되돌림(로그인도 못 하므로 애초에 차단). 유효하면 자격 autofill.
        int _lastValidBrokerIdx;
        /// <summary>
        /// Set only during the posted revert. It makes the SelectedIndexChanged that the revert
        /// causes return at once, without autofilling credentials.
        /// </summary>
        bool _revertingBroker;
        private void CmbBroker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_revertingBroker) return;
            int idx = cmbBroker.SelectedIndex;
            if (idx < 0) return;
            if (SelectBroker(idx + 1) != null) { _lastValidBrokerIdx = idx; ApplyBrokerCred(idx + 1); return; }  // 지원 증권사 → 자격 autofill
            // The revert is posted with BeginInvoke so it runs after the current change event
            // finishes. For example, choosing 삼성증권 (index 2) gives SelectBroker(3) null, and the
            // combo snaps back to _lastValidBrokerIdx.
            BeginInvoke(new Action(() => { _revertingBroker = true; cmbBroker.SelectedIndex = _lastValidBrokerIdx; _revertingBroker = false; }));
        }

        // 드롭다운 항목: 미지원 증권사는 회색, 나머지는 기본 색
        private void CmbBrokerProperties_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            if (e.Index < 0) return;
            // Gray marks items for which SelectBroker returns null. Color.Empty leaves the normal
            // color.
            e.Appearance.ForeColor = (SelectBroker(e.Index + 1) == null) ? Color.Gray : Color.Empty;
            e.DefaultDraw();
            // Marking the event handled stops the control from drawing the item a second time
            // after DefaultDraw.
            e.Handled = true;
        }

        private void ClassEbest_EbestLogined(bool _isLogined)
        {
            // The login result may arrive off the UI thread, so the handler re-posts itself to the
            // form's thread before touching controls.
            if (InvokeRequired) { BeginInvoke(new System.Action(() => ClassEbest_EbestLogined(_isLogined))); return; }
            if (_isLogined)
            {
                GlobalValue.실서버여부  = isReal;
                // 드롭다운에서 고른 증권사를 글로벌(증권사번호)로
                int selIdx = (cmbBroker != null) ? cmbBroker.SelectedIndex : 0;
                // The broker number comes from the current combo selection, and -1 becomes 1. The
                // combo was disabled during the login, so it still holds the broker that was sent.
                GlobalValue.증권사번호   = (selIdx >= 0 ? selIdx : 0) + 1;   // 1=LS, 2=유진, 3=삼성, 4=키움
                GlobalValue.LoginId = txtLsId.Text.Trim();
                // 공인인증계좌번호에도 공인인증비밀번호를 넣음
                GlobalValue.공인인증계좌번호 = txtLScerPw.Text.Trim();
                GlobalValue.LoginPw  = txtLsPw.Text.Trim();
                GlobalValue.CertPw  = txtLScerPw.Text.Trim();
                GlobalValue.IsSaveLogin  = chkSave.Checked;

                // 현재(계좌)와 공용(로그인)은 별개 → 섞이지 않도록 '현재' 상태는 리셋.
                Boyoo.현재계좌번호 = null;
                Boyoo.현재계좌비밀번호 = null;

                // A failed save is ignored so that a successful login still completes.
                try { GlobalSetting.SaveAccountSetting(); } catch { }   // 공용 로그인 정보 자동 저장

                // Setting DialogResult gives a ShowDialog caller OK, and closes a modal form.
                DialogResult = DialogResult.OK;
            }
            else
            {
                // A failed login ends the whole application, not just this dialog.
                Application.Exit();
            }
        }

        // Broker_Logined: 비-LS(유진 등) 성공 시 브리지와 주문 트리거 연결.
        private void Broker_Logined(bool _isLogined)
        {
            if (InvokeRequired) { BeginInvoke(new System.Action(() => Broker_Logined(_isLogined))); return; }
            if (_isLogined)
            {
                // The bridge and order trigger are wired only on success. Both outcomes still go
                // to ClassEbest_EbestLogined for the shared follow-up.
                ClassEbest.WireBrokerEventBridge();
                ClassEbest.WireOrderTrigger();
            }
            ClassEbest_EbestLogined(_isLogined);   // 로그인창 후처리(OK 등)도 유지
        }

        private void LoadProperties()
        {
            // Null globals become empty strings, so FrmLogin_Shown can test the fields with
            // IsNullOrEmpty.
            txtLsId  .Text = GlobalValue.LoginId      ?? "";
            txtLsPw  .Text = GlobalValue.LoginPw      ?? "";
            txtLScerPw.Text = GlobalValue.CertPw      ?? "";
            chkSave  .Checked = GlobalValue.IsSaveLogin;
            chkReal  .Checked = GlobalValue.실서버여부;
            if (cmbBroker != null)
            {
                int b = GlobalValue.증권사번호 - 1;   // GlobalValue 증권사번호: 1=LS, 2=유진, 3=삼성, 4=키움
                // Bad or unsupported stored numbers fall back to LS. For example, 0 gives b -1, 3
                // gives b 2 where SelectBroker(3) is null, and 5 gives b 4, which is at least
                // BROKER_COUNT. All of these become 0.
                if (b < 0 || b >= BROKER_COUNT || SelectBroker(b + 1) == null) b = 0;
                cmbBroker.SelectedIndex = b;
            }
        }

        // 선택 증권사의 저장된 ID/PW/실서버 불러오기(없으면 비움). 콤보 선택 변경 시 호출.
        private void ApplyBrokerCred(int 증권사번호)
        {
            GlobalSetting.BrokerCred c;
            // Credentials are keyed by the one-based broker number. If there is no entry, or it is
            // null, the text fields are cleared but both check boxes keep their values.
            if (GlobalSetting.BrokerCreds.TryGetValue(증권사번호, out c) && c != null)
            {
                txtLsId.Text = c.LoginId ?? "";
                txtLsPw.Text = c.LoginPw ?? "";
                txtLScerPw.Text = c.CertPw ?? "";
                chkReal.Checked = c.실서버여부;
                chkSave.Checked = c.IsSaveLogin;
            }
            else
            {
                txtLsId.Text = "";
                txtLsPw.Text = "";
                txtLScerPw.Text = "";
            }
            // Clears any earlier warning, such as a missing-ID message.
            lblRog.Text = "";
        }

        private void FrmLogin_Shown(object sender, EventArgs e)
        {
            // Focus goes to the first empty field among ID and password. If both are filled, focus
            // goes to the Login button.
            if (string.IsNullOrEmpty(txtLsId.Text))
                txtLsId.Focus();
            else if (string.IsNullOrEmpty(txtLsPw.Text))
                txtLsPw.Focus();
            else
                btnLogin.Focus();
        }

        private void txtIp_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus forward in tab order: broker 0, ID 1, password 2, certificate 3,
            // Login 4. Enter in the certificate field therefore lands on the Login button.
            if (e.KeyCode == Keys.Return)
                SendKeys.Send("{TAB}");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of the combo items fixes the index-to-broker-number mapping that SelectBroker
        /// and ClassEbest_EbestLogined rely on. Reordering the items would change which broker each
        /// entry logs in with.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLSLogin));
            this.tabFormDefaultManager1 = new DevExpress.XtraBars.TabFormDefaultManager();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.txtLsId = new DevExpress.XtraEditors.TextEdit();
            this.txtLsPw = new DevExpress.XtraEditors.TextEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.btnLogin = new DevExpress.XtraEditors.SimpleButton();
            this.chkSave = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.chkReal = new DevExpress.XtraEditors.CheckEdit();
            this.txtLScerPw = new DevExpress.XtraEditors.TextEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.lblRog = new DevExpress.XtraEditors.LabelControl();
            this.cmbBroker = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblBroker = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.tabFormDefaultManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLsId.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLsPw.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSave.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkReal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLScerPw.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbBroker.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tabFormDefaultManager1
            // 
            this.tabFormDefaultManager1.DockControls.Add(this.barDockControlTop);
            this.tabFormDefaultManager1.DockControls.Add(this.barDockControlBottom);
            this.tabFormDefaultManager1.DockControls.Add(this.barDockControlLeft);
            this.tabFormDefaultManager1.DockControls.Add(this.barDockControlRight);
            this.tabFormDefaultManager1.DockingEnabled = false;
            this.tabFormDefaultManager1.Form = this;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = null;
            this.barDockControlTop.Size = new System.Drawing.Size(378, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 208);
            this.barDockControlBottom.Manager = null;
            this.barDockControlBottom.Size = new System.Drawing.Size(378, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = null;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 208);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(378, 0);
            this.barDockControlRight.Manager = null;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 208);
            // 
            // txtLsId
            // 
            this.txtLsId.EditValue = "";
            this.txtLsId.Location = new System.Drawing.Point(154, 45);
            this.txtLsId.Name = "txtLsId";
            this.txtLsId.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(38, 38, 38);
            this.txtLsId.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtLsId.Properties.Appearance.ForeColor = System.Drawing.Color.White;
            this.txtLsId.Properties.Appearance.Options.UseBackColor = true;
            this.txtLsId.Properties.Appearance.Options.UseFont = true;
            this.txtLsId.Properties.Appearance.Options.UseForeColor = true;
            this.txtLsId.Properties.AppearanceFocused.ForeColor = System.Drawing.Color.White;
            this.txtLsId.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtLsId.Properties.AppearanceReadOnly.ForeColor = System.Drawing.Color.White;
            this.txtLsId.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtLsId.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtLsId.Properties.MaxLength = 20;
            this.txtLsId.Properties.Padding = new System.Windows.Forms.Padding(1, 2, 0, 2);
            this.txtLsId.Size = new System.Drawing.Size(143, 24);
            this.txtLsId.TabIndex = 1;
            this.txtLsId.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtIp_KeyDown);
            // 
            // txtLsPw
            // 
            this.txtLsPw.EditValue = "";
            this.txtLsPw.Location = new System.Drawing.Point(154, 79);
            this.txtLsPw.Name = "txtLsPw";
            this.txtLsPw.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(38, 38, 38);
            this.txtLsPw.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtLsPw.Properties.Appearance.ForeColor = System.Drawing.Color.White;
            this.txtLsPw.Properties.Appearance.Options.UseBackColor = true;
            this.txtLsPw.Properties.Appearance.Options.UseFont = true;
            this.txtLsPw.Properties.Appearance.Options.UseForeColor = true;
            this.txtLsPw.Properties.AppearanceDisabled.ForeColor = System.Drawing.Color.White;
            this.txtLsPw.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtLsPw.Properties.AppearanceFocused.ForeColor = System.Drawing.Color.White;
            this.txtLsPw.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtLsPw.Properties.AppearanceReadOnly.ForeColor = System.Drawing.Color.White;
            this.txtLsPw.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtLsPw.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtLsPw.Properties.MaxLength = 20;
            this.txtLsPw.Properties.Padding = new System.Windows.Forms.Padding(1, 2, 0, 2);
            this.txtLsPw.Properties.PasswordChar = '*';
            this.txtLsPw.Size = new System.Drawing.Size(143, 24);
            this.txtLsPw.TabIndex = 2;
            this.txtLsPw.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtIp_KeyDown);
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelControl2.Appearance.ForeColor = System.Drawing.Color.White;
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Appearance.Options.UseForeColor = true;
            this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl2.Location = new System.Drawing.Point(81, 47);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.labelControl2.Size = new System.Drawing.Size(62, 20);
            this.labelControl2.TabIndex = 8;
            this.labelControl2.Text = "ID";
            // 
            // btnLogin
            // 
            this.btnLogin.Appearance.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.btnLogin.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnLogin.Appearance.Options.UseFont = true;
            this.btnLogin.Appearance.Options.UseForeColor = true;
            this.btnLogin.Location = new System.Drawing.Point(81, 152);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.btnLogin.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.True;
            this.btnLogin.Size = new System.Drawing.Size(216, 24);
            this.btnLogin.TabIndex = 4;
            this.btnLogin.Text = "Login";
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // chkSave
            // 
            this.chkSave.EditValue = true;
            this.chkSave.Location = new System.Drawing.Point(29, 79);
            this.chkSave.Name = "chkSave";
            this.chkSave.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkSave.Properties.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.chkSave.Properties.Appearance.ForeColor = System.Drawing.Color.White;
            this.chkSave.Properties.Appearance.Options.UseBackColor = true;
            this.chkSave.Properties.Appearance.Options.UseFont = true;
            this.chkSave.Properties.Appearance.Options.UseForeColor = true;
            this.chkSave.Properties.AutoHeight = false;
            this.chkSave.Properties.Caption = "Save";
            this.chkSave.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.chkSave.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkSave.Size = new System.Drawing.Size(46, 22);
            this.chkSave.TabIndex = 5;
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelControl4.Appearance.ForeColor = System.Drawing.Color.White;
            this.labelControl4.Appearance.Options.UseFont = true;
            this.labelControl4.Appearance.Options.UseForeColor = true;
            this.labelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl4.Location = new System.Drawing.Point(81, 81);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.labelControl4.Size = new System.Drawing.Size(62, 20);
            this.labelControl4.TabIndex = 9;
            this.labelControl4.Text = "PassWord";
            // 
            // chkReal
            // 
            this.chkReal.EditValue = true;
            this.chkReal.Location = new System.Drawing.Point(29, 114);
            this.chkReal.Name = "chkReal";
            this.chkReal.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.chkReal.Properties.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.chkReal.Properties.Appearance.ForeColor = System.Drawing.Color.White;
            this.chkReal.Properties.Appearance.Options.UseBackColor = true;
            this.chkReal.Properties.Appearance.Options.UseFont = true;
            this.chkReal.Properties.Appearance.Options.UseForeColor = true;
            this.chkReal.Properties.AutoHeight = false;
            this.chkReal.Properties.Caption = "Real";
            this.chkReal.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.chkReal.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkReal.Size = new System.Drawing.Size(46, 22);
            this.chkReal.TabIndex = 6;
            // 
            // txtLScerPw
            // 
            this.txtLScerPw.EditValue = "";
            this.txtLScerPw.Location = new System.Drawing.Point(154, 113);
            this.txtLScerPw.Name = "txtLScerPw";
            this.txtLScerPw.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(38, 38, 38);
            this.txtLScerPw.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtLScerPw.Properties.Appearance.ForeColor = System.Drawing.Color.White;
            this.txtLScerPw.Properties.Appearance.Options.UseBackColor = true;
            this.txtLScerPw.Properties.Appearance.Options.UseFont = true;
            this.txtLScerPw.Properties.Appearance.Options.UseForeColor = true;
            this.txtLScerPw.Properties.AppearanceDisabled.ForeColor = System.Drawing.Color.White;
            this.txtLScerPw.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtLScerPw.Properties.AppearanceFocused.ForeColor = System.Drawing.Color.White;
            this.txtLScerPw.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtLScerPw.Properties.AppearanceReadOnly.ForeColor = System.Drawing.Color.White;
            this.txtLScerPw.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtLScerPw.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtLScerPw.Properties.MaxLength = 20;
            this.txtLScerPw.Properties.Padding = new System.Windows.Forms.Padding(1, 2, 0, 2);
            this.txtLScerPw.Properties.PasswordChar = '*';
            this.txtLScerPw.Size = new System.Drawing.Size(143, 24);
            this.txtLScerPw.TabIndex = 3;
            this.txtLScerPw.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtIp_KeyDown);
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.labelControl3.Appearance.ForeColor = System.Drawing.Color.White;
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Appearance.Options.UseForeColor = true;
            this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl3.Location = new System.Drawing.Point(81, 115);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.labelControl3.Size = new System.Drawing.Size(62, 20);
            this.labelControl3.TabIndex = 10;
            this.labelControl3.Text = "Certificate ";
            // 
            // lblRog
            // 
            this.lblRog.Appearance.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblRog.Appearance.ForeColor = System.Drawing.Color.Yellow;
            this.lblRog.Appearance.Options.UseFont = true;
            this.lblRog.Appearance.Options.UseForeColor = true;
            this.lblRog.Appearance.Options.UseTextOptions = true;
            this.lblRog.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblRog.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblRog.Location = new System.Drawing.Point(17, 183);
            this.lblRog.Name = "lblRog";
            this.lblRog.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.lblRog.Size = new System.Drawing.Size(345, 16);
            this.lblRog.TabIndex = 10;
            // 
            // cmbBroker
            // 
            this.cmbBroker.Location = new System.Drawing.Point(154, 11);
            this.cmbBroker.Name = "cmbBroker";
            this.cmbBroker.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.cmbBroker.Properties.Appearance.Font = new System.Drawing.Font("굴림", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.cmbBroker.Properties.Appearance.ForeColor = System.Drawing.Color.White;
            this.cmbBroker.Properties.Appearance.Options.UseBackColor = true;
            this.cmbBroker.Properties.Appearance.Options.UseFont = true;
            this.cmbBroker.Properties.Appearance.Options.UseForeColor = true;
            this.cmbBroker.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.cmbBroker.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.cmbBroker.Properties.Items.AddRange(new object[] {
            "LS증권",
            "유진투자증권",
            "삼성증권",
            "키움증권"});
            this.cmbBroker.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.cmbBroker.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cmbBroker.Properties.Padding = new System.Windows.Forms.Padding(1, 2, 0, 2);
            this.cmbBroker.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.cmbBroker.Size = new System.Drawing.Size(143, 22);
            this.cmbBroker.TabIndex = 0;
            // 
            // lblBroker
            // 
            this.lblBroker.Appearance.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblBroker.Appearance.ForeColor = System.Drawing.Color.White;
            this.lblBroker.Appearance.Options.UseFont = true;
            this.lblBroker.Appearance.Options.UseForeColor = true;
            this.lblBroker.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblBroker.Location = new System.Drawing.Point(81, 13);
            this.lblBroker.Name = "lblBroker";
            this.lblBroker.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.lblBroker.Size = new System.Drawing.Size(62, 20);
            this.lblBroker.TabIndex = 11;
            this.lblBroker.Text = "Broker";
            // 
            // FrmLSLogin
            // 
            this.Appearance.Options.UseFont = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(378, 208);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.lblRog);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.lblBroker);
            this.Controls.Add(this.chkReal);
            this.Controls.Add(this.chkSave);
            this.Controls.Add(this.txtLScerPw);
            this.Controls.Add(this.txtLsPw);
            this.Controls.Add(this.txtLsId);
            this.Controls.Add(this.cmbBroker);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.Shadow;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("FrmLSLogin.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLSLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Healer Access";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.FrmLogin_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.tabFormDefaultManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLsId.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLsPw.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSave.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkReal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLScerPw.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbBroker.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
