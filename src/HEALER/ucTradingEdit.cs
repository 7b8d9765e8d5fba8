/*
 * Edits one stock's trading settings (reserved buy, five take-profit stages and stop-loss) that
 * live in a 매매설정 object keyed by stock code. ShowFor or Load매매설정 fills the controls and records
 * _종목코드. Save then looks the setting up again by that code, or creates one from GlobalValue.jmDic,
 * and writes every control back. It persists through GlobalSetting.SaveTradeSetting and raises
 * 완료Clicked, then Completed. _종목코드 is the only state shared between loading and saving, so Save
 * writes to whichever stock was last shown. Hide닫기버튼 switches to embedded mode, where the close
 * button is gone and saving keeps the control visible.
 */
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;

namespace HEALER
{
    /// <summary>
    /// 매매설정 편집창 재사용 UserControl.
    /// </summary>
    public class ucTradingEdit : XtraUserControl
    {
        /// <summary>임베딩 모드에서 핸들러 분리용</summary>
        private EventHandler _닫기Handler;

        /// <summary>임베딩 모드 여부 (닫기 버튼 숨김 시 true)</summary>
        private bool _isEmbedded = false;

        private System.ComponentModel.IContainer components = null;
        private LabelControl lbl수정제목;
        private CheckEdit chk예약매수;
        private CheckEdit chk신용매수;
        private LabelControl lbl예약금액;
        internal SpinEdit spin예약금액;
        private LabelControl lbl예약호가;
        internal SpinEdit spin예약호가;
        private CheckEdit chk익절;
        private LabelControl lbl익절1단계;
        internal SpinEdit spin익절등락률1;
        internal SpinEdit spin익절비율1;
        private LabelControl lbl익절완료1;
        private LabelControl lbl익절2단계;
        internal SpinEdit spin익절등락률2;
        internal SpinEdit spin익절비율2;
        private LabelControl lbl익절완료2;
        private LabelControl lbl익절3단계;
        internal SpinEdit spin익절등락률3;
        internal SpinEdit spin익절비율3;
        private LabelControl lbl익절완료3;
        private LabelControl lbl익절4단계;
        internal SpinEdit spin익절등락률4;
        internal SpinEdit spin익절비율4;
        private LabelControl lbl익절완료4;
        private LabelControl lbl익절5단계;
        internal SpinEdit spin익절등락률5;
        internal SpinEdit spin익절비율5;
        private LabelControl lbl익절완료5;
        private CheckEdit chk손절;
        private LabelControl lbl손절호가;
        internal SpinEdit spin손절호가;
        private LabelControl lbl손절손실률;
        internal SpinEdit spin손절손실률;
        private LabelControl lbl손절5일선;
        internal SpinEdit spin손절5일선하락율;
        private LabelControl lbl손절일간;
        internal SpinEdit spin손절일간하락율;
        private SimpleButton btn완료;
        private SimpleButton btn삭제;
        private SimpleButton btn닫기;

        /// <summary>
        /// Both events pass the current stock code. 삭제Clicked is raised straight from the delete
        /// button and changes no setting here, so the subscriber does any removal.
        /// </summary>
        public event System.Action<string> 완료Clicked;
        public event System.Action<string> 삭제Clicked;

        /// <summary>
        /// Set by ShowFor and Load매매설정 and emptied by Clear; Save uses it to look the setting up
        /// again.
        /// </summary>
        private string _종목코드 = "";
        /// <summary>
        /// Completed follows 완료Clicked on each save that gets past the lookup. Cancelled comes only
        /// from the close button, so it is never raised once Hide닫기버튼 has detached that handler.
        /// </summary>
        public event EventHandler Completed;
        public event EventHandler Cancelled;

        public ucTradingEdit()
        {
            InitializeComponent();

            btn완료.Click += (s, e) => Save();
            btn삭제.Click += (s, e) => 삭제Clicked?.Invoke(_종목코드);
            _닫기Handler = (s, e) => { this.Visible = false; Cancelled?.Invoke(this, EventArgs.Empty); };
            btn닫기.Click += _닫기Handler;

            // 포커스 시 전체 선택되도록 SpinEdit 타입 일괄 핸들러
            foreach (Control ctl in this.Controls)
            {
                if (ctl is SpinEdit sp)
                    sp.Enter += (s, e) => ((SpinEdit)s).SelectAll();
            }
        }

        /// <summary>
        /// 외부 임베딩 시 닫기(X) 버튼 숨김.
        /// 기본 닫기 동작을 제거한다.
        /// </summary>
        public void Hide닫기버튼()
        {
            _isEmbedded = true;
            btn닫기.Visible = false;
            btn닫기.Click -= _닫기Handler;
        }

        public void Load매매설정(매매설정 m)
        {
            // A null argument leaves the previous contents and visibility untouched.
            if (m == null) return;
            _종목코드 = m.jm.종목코드;
            lbl수정제목.Text = m.jm.종목코드 + " " + m.jm.종목명;

            chk예약매수.Checked = m.예약매수스위치;
            chk신용매수.Checked = m.신용매수스위치;
            // The amount is shown in units of 10,000 by integer division, for example 1,250,000
            // becomes 125. A remainder is dropped, so 1,255,000 also shows 125, and Save writes
            // back 1,250,000.
            spin예약금액.Value = m.예약매수금액 / 10000;
            spin예약호가.Value = m.예약매수호가;
            chk익절.Checked = m.익절스위치;
            // 실행등락률/실행비율 (셀별 등락률)
            spin익절등락률1.Value = (decimal)m.익절실행수익률1;
            spin익절비율1.Value = (decimal)m.익절실행비율1;
            spin익절등락률2.Value = (decimal)m.익절실행수익률2;
            spin익절비율2.Value = (decimal)m.익절실행비율2;
            spin익절등락률3.Value = (decimal)m.익절실행수익률3;
            spin익절비율3.Value = (decimal)m.익절실행비율3;
            spin익절등락률4.Value = (decimal)m.익절실행수익률4;
            spin익절비율4.Value = (decimal)m.익절실행비율4;
            spin익절등락률5.Value = (decimal)m.익절실행수익률5;
            spin익절비율5.Value = (decimal)m.익절실행비율5;

            // 완료된 셀은 편집 불가
            spin익절등락률1.Enabled = string.IsNullOrEmpty(m.익절완료일1); spin익절비율1.Enabled = spin익절등락률1.Enabled;
            spin익절등락률2.Enabled = string.IsNullOrEmpty(m.익절완료일2); spin익절비율2.Enabled = spin익절등락률2.Enabled;
            spin익절등락률3.Enabled = string.IsNullOrEmpty(m.익절완료일3); spin익절비율3.Enabled = spin익절등락률3.Enabled;
            spin익절등락률4.Enabled = string.IsNullOrEmpty(m.익절완료일4); spin익절비율4.Enabled = spin익절등락률4.Enabled;
            spin익절등락률5.Enabled = string.IsNullOrEmpty(m.익절완료일5); spin익절비율5.Enabled = spin익절등락률5.Enabled;

            // 완료 상태
            lbl익절완료1.Text = !string.IsNullOrEmpty(m.익절완료일1) ? "v " + m.익절완료일1 : "";
            lbl익절완료2.Text = !string.IsNullOrEmpty(m.익절완료일2) ? "v " + m.익절완료일2 : "";
            lbl익절완료3.Text = !string.IsNullOrEmpty(m.익절완료일3) ? "v " + m.익절완료일3 : "";
            lbl익절완료4.Text = !string.IsNullOrEmpty(m.익절완료일4) ? "v " + m.익절완료일4 : "";
            lbl익절완료5.Text = !string.IsNullOrEmpty(m.익절완료일5) ? "v " + m.익절완료일5 : "";

            chk손절.Checked = m.손절스위치;
            spin손절호가.Value = m.손절_호가;
            spin손절손실률.Value = (decimal)m.손절_손실률;
            spin손절5일선하락율.Value = (decimal)m.손절_5일선하락율;
            spin손절일간하락율.Value = (decimal)m.손절_일간하락율;

            this.Visible = true;
        }

        public void Save()
        {
            // Moving focus first makes a SpinEdit commit text still being typed to Value before it
            // is read below.
            btn완료.Focus(); // 포커스 이동으로 미커밋된 편집값을 Value에 반영
            // If no setting exists and the code is in jmDic, a new one is registered before it is
            // filled. If the code is missing there as well, Save returns with no event raised and
            // the control stays visible.
            매매설정 m = TradingOperation.매매설정찾기(_종목코드);
            if (m == null)
                if (!GlobalValue.jmDic.TryGetValue(_종목코드, out var jm))
                    return; // 매칭되는 JM 없음
                else
                {
                    m = new 매매설정(jm);
                    TradingOperation.매매설정추가(m);
                }

            // 저장 시점 보유수량 갱신
            long 보유 = m.jm.통합have.보유수량;
            // A holding of zero or less keeps the previously stored base quantity.
            if (보유 > 0) m.기초보유수량 = 보유;

            m.예약매수스위치 = chk예약매수.Checked;
            m.신용매수스위치 = chk신용매수.Checked;
            // Reverses the display scaling: 125 becomes 1,250,000. The cast truncates any
            // fraction, though this editor is set to whole numbers.
            m.예약매수금액 = (long)spin예약금액.Value * 10000;
            m.예약매수호가 = (long)spin예약호가.Value;
            m.익절스위치 = chk익절.Checked;
            m.익절실행수익률1 = (double)spin익절등락률1.Value;
            m.익절실행비율1 = (double)spin익절비율1.Value;
            m.익절실행수익률2 = (double)spin익절등락률2.Value;
            m.익절실행비율2 = (double)spin익절비율2.Value;
            m.익절실행수익률3 = (double)spin익절등락률3.Value;
            m.익절실행비율3 = (double)spin익절비율3.Value;
            m.익절실행수익률4 = (double)spin익절등락률4.Value;
            m.익절실행비율4 = (double)spin익절비율4.Value;
            m.익절실행수익률5 = (double)spin익절등락률5.Value;
            m.익절실행비율5 = (double)spin익절비율5.Value;
            // 익절완료일은 완료 상태 유지 (덮어쓰지 않음)
            m.손절스위치 = chk손절.Checked;
            m.손절_호가 = (long)spin손절호가.Value;
            m.손절_손실률 = (double)spin손절손실률.Value;
            m.손절_5일선하락율 = (double)spin손절5일선하락율.Value;
            m.손절_일간하락율 = (double)spin손절일간하락율.Value;

            // The exception is swallowed here so that the notifications below still run after a
            // failed write.
            try { GlobalSetting.SaveTradeSetting(); }
            catch { /* 디스크 I/O 실패해도 메모리 정본은 이미 갱신됨 — 호출자에 전파 금지 */ }

            // 구독자에게 완료(저장) 통지
            완료Clicked?.Invoke(_종목코드);

            OnSaveCompleted();
            // In embedded mode the editor stays on screen after saving, ready for further edits.
            if (!_isEmbedded)
                this.Visible = false;
        }

        public void Clear()
        {
            // The controls are not reset. The next ShowFor or Load매매설정 overwrites them.
            _종목코드 = "";
            this.Visible = false;
        }

        public void ShowFor(string 종목코드, bool isNew)
        {
            _종목코드 = 종목코드;
            // A new entry resets every control to zero or unchecked and re-enables all five
            // stages, so completion locks from the previous stock do not carry over. The title
            // stays empty if the code is not in jmDic.
            if (isNew)
            {
                lbl수정제목.Text = "";
                if (GlobalValue.jmDic.TryGetValue(종목코드, out var jm))
                    lbl수정제목.Text = 종목코드 + " " + jm.종목명;
                chk예약매수.Checked = false;
                chk신용매수.Checked = false;
                spin예약금액.Value = 0;
                spin예약호가.Value = 0;
                chk익절.Checked = false;
                spin익절등락률1.Value = 0; spin익절비율1.Value = 0; 
                spin익절등락률2.Value = 0; spin익절비율2.Value = 0; 
                spin익절등락률3.Value = 0; spin익절비율3.Value = 0; 
                spin익절등락률4.Value = 0; spin익절비율4.Value = 0; 
                spin익절등락률5.Value = 0; spin익절비율5.Value = 0; 
                spin익절등락률1.Enabled = spin익절비율1.Enabled = true;
                spin익절등락률2.Enabled = spin익절비율2.Enabled = true;
                spin익절등락률3.Enabled = spin익절비율3.Enabled = true;
                spin익절등락률4.Enabled = spin익절비율4.Enabled = true;
                spin익절등락률5.Enabled = spin익절비율5.Enabled = true;
                lbl익절완료1.Text = ""; lbl익절완료2.Text = ""; lbl익절완료3.Text = ""; lbl익절완료4.Text = ""; lbl익절완료5.Text = "";
                chk손절.Checked = false;
                spin손절호가.Value = 0;
                spin손절손실률.Value = 0;
                spin손절5일선하락율.Value = 0;
                spin손절일간하락율.Value = 0;
            }
            else
            {
                매매설정 m = TradingOperation.매매설정찾기(종목코드);
                // When no setting is found, the controls keep their previous values while _종목코드
                // already holds the new code.
                if (m != null) Load매매설정(m);
            }
            this.Visible = true;
            // Raises the control above overlapping siblings so it is not hidden behind them.
            this.BringToFront();
        }

        private void OnSaveCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout. The amount, reserved-price and stop-price editors have
        /// IsFloatValue false and an N0 mask, so they accept whole numbers only. The rate editors
        /// keep their defaults.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl수정제목 = new DevExpress.XtraEditors.LabelControl();
            this.chk예약매수 = new DevExpress.XtraEditors.CheckEdit();
            this.chk신용매수 = new DevExpress.XtraEditors.CheckEdit();
            this.lbl예약금액 = new DevExpress.XtraEditors.LabelControl();
            this.spin예약금액 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl예약호가 = new DevExpress.XtraEditors.LabelControl();
            this.spin예약호가 = new DevExpress.XtraEditors.SpinEdit();
            this.chk익절 = new DevExpress.XtraEditors.CheckEdit();
            this.lbl익절1단계 = new DevExpress.XtraEditors.LabelControl();
            this.spin익절등락률1 = new DevExpress.XtraEditors.SpinEdit();
            this.spin익절비율1 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl익절완료1 = new DevExpress.XtraEditors.LabelControl();
            this.lbl익절2단계 = new DevExpress.XtraEditors.LabelControl();
            this.spin익절등락률2 = new DevExpress.XtraEditors.SpinEdit();
            this.spin익절비율2 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl익절완료2 = new DevExpress.XtraEditors.LabelControl();
            this.lbl익절3단계 = new DevExpress.XtraEditors.LabelControl();
            this.spin익절등락률3 = new DevExpress.XtraEditors.SpinEdit();
            this.spin익절비율3 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl익절완료3 = new DevExpress.XtraEditors.LabelControl();
            this.lbl익절4단계 = new DevExpress.XtraEditors.LabelControl();
            this.spin익절등락률4 = new DevExpress.XtraEditors.SpinEdit();
            this.spin익절비율4 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl익절완료4 = new DevExpress.XtraEditors.LabelControl();
            this.lbl익절5단계 = new DevExpress.XtraEditors.LabelControl();
            this.spin익절등락률5 = new DevExpress.XtraEditors.SpinEdit();
            this.spin익절비율5 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl익절완료5 = new DevExpress.XtraEditors.LabelControl();
            this.chk손절 = new DevExpress.XtraEditors.CheckEdit();
            this.lbl손절호가 = new DevExpress.XtraEditors.LabelControl();
            this.spin손절호가 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl손절손실률 = new DevExpress.XtraEditors.LabelControl();
            this.spin손절손실률 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl손절5일선 = new DevExpress.XtraEditors.LabelControl();
            this.spin손절5일선하락율 = new DevExpress.XtraEditors.SpinEdit();
            this.lbl손절일간 = new DevExpress.XtraEditors.LabelControl();
            this.spin손절일간하락율 = new DevExpress.XtraEditors.SpinEdit();
            this.btn완료 = new DevExpress.XtraEditors.SimpleButton();
            this.btn삭제 = new DevExpress.XtraEditors.SimpleButton();
            this.btn닫기 = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.chk예약매수.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chk신용매수.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin예약금액.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin예약호가.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chk익절.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률4.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율4.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률5.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율5.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chk손절.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절호가.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절손실률.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절5일선하락율.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절일간하락율.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl수정제목
            // 
            this.lbl수정제목.Appearance.Font = new System.Drawing.Font("굴림", 10F, System.Drawing.FontStyle.Bold);
            this.lbl수정제목.Appearance.Options.UseFont = true;
            this.lbl수정제목.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lbl수정제목.Location = new System.Drawing.Point(10, 8);
            this.lbl수정제목.Name = "lbl수정제목";
            this.lbl수정제목.Size = new System.Drawing.Size(225, 20);
            this.lbl수정제목.TabIndex = 0;
            // 
            // chk예약매수
            // 
            this.chk예약매수.Location = new System.Drawing.Point(10, 33);
            this.chk예약매수.Name = "chk예약매수";
            this.chk예약매수.Properties.Caption = "예약매수 실행";
            this.chk예약매수.Size = new System.Drawing.Size(106, 18);
            this.chk예약매수.TabIndex = 1;
            // 
            // chk신용매수
            // 
            this.chk신용매수.Location = new System.Drawing.Point(115, 58);
            this.chk신용매수.Name = "chk신용매수";
            this.chk신용매수.Properties.Caption = "신용매수";
            this.chk신용매수.Size = new System.Drawing.Size(106, 18);
            this.chk신용매수.TabIndex = 23;
            // 
            // lbl예약금액
            // 
            this.lbl예약금액.Location = new System.Drawing.Point(10, 85);
            this.lbl예약금액.Name = "lbl예약금액";
            this.lbl예약금액.Size = new System.Drawing.Size(87, 13);
            this.lbl예약금액.TabIndex = 2;
            this.lbl예약금액.Text = "  금액(만단위):";
            // 
            // spin예약금액
            // 
            this.spin예약금액.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin예약금액.Location = new System.Drawing.Point(115, 83);
            this.spin예약금액.Name = "spin예약금액";
            this.spin예약금액.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin예약금액.Properties.Appearance.Options.UseFont = true;
            this.spin예약금액.Properties.DisplayFormat.FormatString = "#,0";
            this.spin예약금액.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spin예약금액.Properties.EditFormat.FormatString = "#,0";
            this.spin예약금액.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spin예약금액.Properties.IsFloatValue = false;
            this.spin예약금액.Properties.Mask.EditMask = "N0";
            this.spin예약금액.Size = new System.Drawing.Size(130, 22);
            this.spin예약금액.TabIndex = 2;
            // 
            // lbl예약호가
            // 
            this.lbl예약호가.Location = new System.Drawing.Point(10, 110);
            this.lbl예약호가.Name = "lbl예약호가";
            this.lbl예약호가.Size = new System.Drawing.Size(38, 13);
            this.lbl예약호가.TabIndex = 3;
            this.lbl예약호가.Text = "  호가:";
            // 
            // spin예약호가
            // 
            this.spin예약호가.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin예약호가.Location = new System.Drawing.Point(115, 108);
            this.spin예약호가.Name = "spin예약호가";
            this.spin예약호가.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin예약호가.Properties.Appearance.Options.UseFont = true;
            this.spin예약호가.Properties.DisplayFormat.FormatString = "#,0";
            this.spin예약호가.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spin예약호가.Properties.EditFormat.FormatString = "#,0";
            this.spin예약호가.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spin예약호가.Properties.IsFloatValue = false;
            this.spin예약호가.Properties.Mask.EditMask = "N0";
            this.spin예약호가.Size = new System.Drawing.Size(130, 22);
            this.spin예약호가.TabIndex = 3;
            // 
            // chk익절
            // 
            this.chk익절.Location = new System.Drawing.Point(10, 143);
            this.chk익절.Name = "chk익절";
            this.chk익절.Properties.Caption = "익절 실행";
            this.chk익절.Size = new System.Drawing.Size(106, 18);
            this.chk익절.TabIndex = 4;
            // 
            // lbl익절1단계
            // 
            this.lbl익절1단계.Location = new System.Drawing.Point(10, 170);
            this.lbl익절1단계.Name = "lbl익절1단계";
            this.lbl익절1단계.Size = new System.Drawing.Size(120, 13);
            this.lbl익절1단계.TabIndex = 5;
            this.lbl익절1단계.Text = "  1단계 등락률/비율:";
            // 
            // spin익절등락률1
            // 
            this.spin익절등락률1.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절등락률1.Location = new System.Drawing.Point(65, 186);
            this.spin익절등락률1.Name = "spin익절등락률1";
            this.spin익절등락률1.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절등락률1.Properties.Appearance.Options.UseFont = true;
            this.spin익절등락률1.Size = new System.Drawing.Size(88, 22);
            this.spin익절등락률1.TabIndex = 5;
            // 
            // spin익절비율1
            // 
            this.spin익절비율1.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절비율1.Location = new System.Drawing.Point(157, 186);
            this.spin익절비율1.Name = "spin익절비율1";
            this.spin익절비율1.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절비율1.Properties.Appearance.Options.UseFont = true;
            this.spin익절비율1.Size = new System.Drawing.Size(88, 22);
            this.spin익절비율1.TabIndex = 6;
            // 
            // lbl익절완료1
            // 
            this.lbl익절완료1.Appearance.Font = new System.Drawing.Font("굴림", 9F);
            this.lbl익절완료1.Appearance.ForeColor = System.Drawing.Color.FromArgb(100, 255, 100);
            this.lbl익절완료1.Appearance.Options.UseFont = true;
            this.lbl익절완료1.Appearance.Options.UseForeColor = true;
            this.lbl익절완료1.Location = new System.Drawing.Point(247, 188);
            this.lbl익절완료1.Name = "lbl익절완료1";
            this.lbl익절완료1.Size = new System.Drawing.Size(0, 12);
            this.lbl익절완료1.TabIndex = 7;
            // 
            // lbl익절2단계
            // 
            this.lbl익절2단계.Location = new System.Drawing.Point(10, 213);
            this.lbl익절2단계.Name = "lbl익절2단계";
            this.lbl익절2단계.Size = new System.Drawing.Size(45, 13);
            this.lbl익절2단계.TabIndex = 8;
            this.lbl익절2단계.Text = "  2단계:";
            // 
            // spin익절등락률2
            // 
            this.spin익절등락률2.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절등락률2.Location = new System.Drawing.Point(65, 211);
            this.spin익절등락률2.Name = "spin익절등락률2";
            this.spin익절등락률2.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절등락률2.Properties.Appearance.Options.UseFont = true;
            this.spin익절등락률2.Size = new System.Drawing.Size(88, 22);
            this.spin익절등락률2.TabIndex = 7;
            // 
            // spin익절비율2
            // 
            this.spin익절비율2.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절비율2.Location = new System.Drawing.Point(157, 211);
            this.spin익절비율2.Name = "spin익절비율2";
            this.spin익절비율2.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절비율2.Properties.Appearance.Options.UseFont = true;
            this.spin익절비율2.Size = new System.Drawing.Size(88, 22);
            this.spin익절비율2.TabIndex = 8;
            // 
            // lbl익절완료2
            // 
            this.lbl익절완료2.Appearance.Font = new System.Drawing.Font("굴림", 9F);
            this.lbl익절완료2.Appearance.ForeColor = System.Drawing.Color.FromArgb(100, 255, 100);
            this.lbl익절완료2.Appearance.Options.UseFont = true;
            this.lbl익절완료2.Appearance.Options.UseForeColor = true;
            this.lbl익절완료2.Location = new System.Drawing.Point(247, 213);
            this.lbl익절완료2.Name = "lbl익절완료2";
            this.lbl익절완료2.Size = new System.Drawing.Size(0, 12);
            this.lbl익절완료2.TabIndex = 9;
            // 
            // lbl익절3단계
            // 
            this.lbl익절3단계.Location = new System.Drawing.Point(10, 238);
            this.lbl익절3단계.Name = "lbl익절3단계";
            this.lbl익절3단계.Size = new System.Drawing.Size(45, 13);
            this.lbl익절3단계.TabIndex = 10;
            this.lbl익절3단계.Text = "  3단계:";
            // 
            // spin익절등락률3
            // 
            this.spin익절등락률3.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절등락률3.Location = new System.Drawing.Point(65, 236);
            this.spin익절등락률3.Name = "spin익절등락률3";
            this.spin익절등락률3.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절등락률3.Properties.Appearance.Options.UseFont = true;
            this.spin익절등락률3.Size = new System.Drawing.Size(88, 22);
            this.spin익절등락률3.TabIndex = 9;
            // 
            // spin익절비율3
            // 
            this.spin익절비율3.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절비율3.Location = new System.Drawing.Point(157, 236);
            this.spin익절비율3.Name = "spin익절비율3";
            this.spin익절비율3.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절비율3.Properties.Appearance.Options.UseFont = true;
            this.spin익절비율3.Size = new System.Drawing.Size(88, 22);
            this.spin익절비율3.TabIndex = 10;
            // 
            // lbl익절완료3
            // 
            this.lbl익절완료3.Appearance.Font = new System.Drawing.Font("굴림", 9F);
            this.lbl익절완료3.Appearance.ForeColor = System.Drawing.Color.FromArgb(100, 255, 100);
            this.lbl익절완료3.Appearance.Options.UseFont = true;
            this.lbl익절완료3.Appearance.Options.UseForeColor = true;
            this.lbl익절완료3.Location = new System.Drawing.Point(247, 238);
            this.lbl익절완료3.Name = "lbl익절완료3";
            this.lbl익절완료3.Size = new System.Drawing.Size(0, 12);
            this.lbl익절완료3.TabIndex = 11;
            // 
            // lbl익절4단계
            // 
            this.lbl익절4단계.Location = new System.Drawing.Point(10, 263);
            this.lbl익절4단계.Name = "lbl익절4단계";
            this.lbl익절4단계.Size = new System.Drawing.Size(45, 13);
            this.lbl익절4단계.TabIndex = 12;
            this.lbl익절4단계.Text = "  4단계:";
            // 
            // spin익절등락률4
            // 
            this.spin익절등락률4.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절등락률4.Location = new System.Drawing.Point(65, 261);
            this.spin익절등락률4.Name = "spin익절등락률4";
            this.spin익절등락률4.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절등락률4.Properties.Appearance.Options.UseFont = true;
            this.spin익절등락률4.Size = new System.Drawing.Size(88, 22);
            this.spin익절등락률4.TabIndex = 11;
            // 
            // spin익절비율4
            // 
            this.spin익절비율4.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절비율4.Location = new System.Drawing.Point(157, 261);
            this.spin익절비율4.Name = "spin익절비율4";
            this.spin익절비율4.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절비율4.Properties.Appearance.Options.UseFont = true;
            this.spin익절비율4.Size = new System.Drawing.Size(88, 22);
            this.spin익절비율4.TabIndex = 12;
            // 
            // lbl익절완료4
            // 
            this.lbl익절완료4.Appearance.Font = new System.Drawing.Font("굴림", 9F);
            this.lbl익절완료4.Appearance.ForeColor = System.Drawing.Color.FromArgb(100, 255, 100);
            this.lbl익절완료4.Appearance.Options.UseFont = true;
            this.lbl익절완료4.Appearance.Options.UseForeColor = true;
            this.lbl익절완료4.Location = new System.Drawing.Point(247, 263);
            this.lbl익절완료4.Name = "lbl익절완료4";
            this.lbl익절완료4.Size = new System.Drawing.Size(0, 12);
            this.lbl익절완료4.TabIndex = 13;
            // 
            // lbl익절5단계
            // 
            this.lbl익절5단계.Location = new System.Drawing.Point(10, 288);
            this.lbl익절5단계.Name = "lbl익절5단계";
            this.lbl익절5단계.Size = new System.Drawing.Size(45, 13);
            this.lbl익절5단계.TabIndex = 14;
            this.lbl익절5단계.Text = "  5단계:";
            // 
            // spin익절등락률5
            // 
            this.spin익절등락률5.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절등락률5.Location = new System.Drawing.Point(65, 286);
            this.spin익절등락률5.Name = "spin익절등락률5";
            this.spin익절등락률5.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절등락률5.Properties.Appearance.Options.UseFont = true;
            this.spin익절등락률5.Size = new System.Drawing.Size(88, 22);
            this.spin익절등락률5.TabIndex = 13;
            // 
            // spin익절비율5
            // 
            this.spin익절비율5.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin익절비율5.Location = new System.Drawing.Point(157, 286);
            this.spin익절비율5.Name = "spin익절비율5";
            this.spin익절비율5.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin익절비율5.Properties.Appearance.Options.UseFont = true;
            this.spin익절비율5.Size = new System.Drawing.Size(88, 22);
            this.spin익절비율5.TabIndex = 14;
            // 
            // lbl익절완료5
            // 
            this.lbl익절완료5.Appearance.Font = new System.Drawing.Font("굴림", 9F);
            this.lbl익절완료5.Appearance.ForeColor = System.Drawing.Color.FromArgb(100, 255, 100);
            this.lbl익절완료5.Appearance.Options.UseFont = true;
            this.lbl익절완료5.Appearance.Options.UseForeColor = true;
            this.lbl익절완료5.Location = new System.Drawing.Point(247, 288);
            this.lbl익절완료5.Name = "lbl익절완료5";
            this.lbl익절완료5.Size = new System.Drawing.Size(0, 12);
            this.lbl익절완료5.TabIndex = 15;
            // 
            // chk손절
            // 
            this.chk손절.Location = new System.Drawing.Point(10, 323);
            this.chk손절.Name = "chk손절";
            this.chk손절.Properties.Caption = "손절 실행";
            this.chk손절.Size = new System.Drawing.Size(106, 18);
            this.chk손절.TabIndex = 15;
            // 
            // lbl손절호가
            // 
            this.lbl손절호가.Location = new System.Drawing.Point(10, 350);
            this.lbl손절호가.Name = "lbl손절호가";
            this.lbl손절호가.Size = new System.Drawing.Size(64, 13);
            this.lbl손절호가.TabIndex = 16;
            this.lbl손절호가.Text = "  손절호가:";
            // 
            // spin손절호가
            // 
            this.spin손절호가.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin손절호가.Location = new System.Drawing.Point(115, 348);
            this.spin손절호가.Name = "spin손절호가";
            this.spin손절호가.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin손절호가.Properties.Appearance.Options.UseFont = true;
            this.spin손절호가.Properties.DisplayFormat.FormatString = "#,0";
            this.spin손절호가.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spin손절호가.Properties.EditFormat.FormatString = "#,0";
            this.spin손절호가.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spin손절호가.Properties.IsFloatValue = false;
            this.spin손절호가.Properties.Mask.EditMask = "N0";
            this.spin손절호가.Size = new System.Drawing.Size(130, 22);
            this.spin손절호가.TabIndex = 16;
            // 
            // lbl손절손실률
            // 
            this.lbl손절손실률.Location = new System.Drawing.Point(10, 375);
            this.lbl손절손실률.Name = "lbl손절손실률";
            this.lbl손절손실률.Size = new System.Drawing.Size(73, 13);
            this.lbl손절손실률.TabIndex = 17;
            this.lbl손절손실률.Text = "  손실률(%):";
            // 
            // spin손절손실률
            // 
            this.spin손절손실률.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin손절손실률.Location = new System.Drawing.Point(157, 373);
            this.spin손절손실률.Name = "spin손절손실률";
            this.spin손절손실률.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin손절손실률.Properties.Appearance.Options.UseFont = true;
            this.spin손절손실률.Size = new System.Drawing.Size(88, 22);
            this.spin손절손실률.TabIndex = 17;
            // 
            // lbl손절5일선
            // 
            this.lbl손절5일선.Location = new System.Drawing.Point(10, 400);
            this.lbl손절5일선.Name = "lbl손절5일선";
            this.lbl손절5일선.Size = new System.Drawing.Size(106, 13);
            this.lbl손절5일선.TabIndex = 18;
            this.lbl손절5일선.Text = "  5일선하락율(%):";
            // 
            // spin손절5일선하락율
            // 
            this.spin손절5일선하락율.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin손절5일선하락율.Location = new System.Drawing.Point(157, 398);
            this.spin손절5일선하락율.Name = "spin손절5일선하락율";
            this.spin손절5일선하락율.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin손절5일선하락율.Properties.Appearance.Options.UseFont = true;
            this.spin손절5일선하락율.Size = new System.Drawing.Size(88, 22);
            this.spin손절5일선하락율.TabIndex = 18;
            // 
            // lbl손절일간
            // 
            this.lbl손절일간.Location = new System.Drawing.Point(10, 425);
            this.lbl손절일간.Name = "lbl손절일간";
            this.lbl손절일간.Size = new System.Drawing.Size(99, 13);
            this.lbl손절일간.TabIndex = 19;
            this.lbl손절일간.Text = "  일간하락율(%):";
            // 
            // spin손절일간하락율
            // 
            this.spin손절일간하락율.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spin손절일간하락율.Location = new System.Drawing.Point(157, 423);
            this.spin손절일간하락율.Name = "spin손절일간하락율";
            this.spin손절일간하락율.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11F);
            this.spin손절일간하락율.Properties.Appearance.Options.UseFont = true;
            this.spin손절일간하락율.Size = new System.Drawing.Size(88, 22);
            this.spin손절일간하락율.TabIndex = 19;
            // 
            // btn완료
            // 
            this.btn완료.ImageOptions.ImageUri.Uri = "Save";
            this.btn완료.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btn완료.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.btn완료.Location = new System.Drawing.Point(10, 468);
            this.btn완료.Name = "btn완료";
            this.btn완료.Size = new System.Drawing.Size(111, 28);
            this.btn완료.TabIndex = 20;
            this.btn완료.ToolTip = "완료(저장)";
            // 
            // btn삭제
            // 
            this.btn삭제.ImageOptions.ImageUri.Uri = "Delete";
            this.btn삭제.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.btn삭제.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.btn삭제.Location = new System.Drawing.Point(134, 468);
            this.btn삭제.Name = "btn삭제";
            this.btn삭제.Size = new System.Drawing.Size(111, 28);
            this.btn삭제.TabIndex = 21;
            this.btn삭제.ToolTip = "삭제";
            // 
            // btn닫기
            // 
            this.btn닫기.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn닫기.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.btn닫기.Appearance.Options.UseForeColor = true;
            this.btn닫기.Location = new System.Drawing.Point(237, 2);
            this.btn닫기.Name = "btn닫기";
            this.btn닫기.Size = new System.Drawing.Size(22, 20);
            this.btn닫기.TabIndex = 22;
            this.btn닫기.Text = "X";
            this.btn닫기.ToolTip = "닫기";
            // 
            // ucTradingEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.lbl수정제목);
            this.Controls.Add(this.chk예약매수);
            this.Controls.Add(this.chk신용매수);
            this.Controls.Add(this.lbl예약금액);
            this.Controls.Add(this.spin예약금액);
            this.Controls.Add(this.lbl예약호가);
            this.Controls.Add(this.spin예약호가);
            this.Controls.Add(this.chk익절);
            this.Controls.Add(this.lbl익절1단계);
            this.Controls.Add(this.spin익절등락률1);
            this.Controls.Add(this.spin익절비율1);
            this.Controls.Add(this.lbl익절완료1);
            this.Controls.Add(this.lbl익절2단계);
            this.Controls.Add(this.spin익절등락률2);
            this.Controls.Add(this.spin익절비율2);
            this.Controls.Add(this.lbl익절완료2);
            this.Controls.Add(this.lbl익절3단계);
            this.Controls.Add(this.spin익절등락률3);
            this.Controls.Add(this.spin익절비율3);
            this.Controls.Add(this.lbl익절완료3);
            this.Controls.Add(this.lbl익절4단계);
            this.Controls.Add(this.spin익절등락률4);
            this.Controls.Add(this.spin익절비율4);
            this.Controls.Add(this.lbl익절완료4);
            this.Controls.Add(this.lbl익절5단계);
            this.Controls.Add(this.spin익절등락률5);
            this.Controls.Add(this.spin익절비율5);
            this.Controls.Add(this.lbl익절완료5);
            this.Controls.Add(this.chk손절);
            this.Controls.Add(this.lbl손절호가);
            this.Controls.Add(this.spin손절호가);
            this.Controls.Add(this.lbl손절손실률);
            this.Controls.Add(this.spin손절손실률);
            this.Controls.Add(this.lbl손절5일선);
            this.Controls.Add(this.spin손절5일선하락율);
            this.Controls.Add(this.lbl손절일간);
            this.Controls.Add(this.spin손절일간하락율);
            this.Controls.Add(this.btn완료);
            this.Controls.Add(this.btn삭제);
            this.Controls.Add(this.btn닫기);
            this.Name = "ucTradingEdit";
            this.Size = new System.Drawing.Size(261, 511);
            ((System.ComponentModel.ISupportInitialize)(this.chk예약매수.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chk신용매수.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin예약금액.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin예약호가.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chk익절.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률4.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율4.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절등락률5.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin익절비율5.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chk손절.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절호가.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절손실률.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절5일선하락율.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spin손절일간하락율.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
