/*
 * Settings dialog for the DeepSeek key, the Telegram token and channel, the two extract-send flags
 * and the auto-extract interval. The constructor loads each current value from GlobalSetting into
 * the controls, then wires the handlers that write changes back. The checkboxes save on every
 * toggle, while the text fields save only when their button is clicked. The test button sends one
 * message with the token and channel as typed, whether or not they are saved, and reports the
 * TelegramClient result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace HEALER
{
    /// <summary>
    /// 환경설정 → API 설정(키/토큰) 화면.
    /// DeepSeek API 키 / 텔레그램 봇 토큰·채널명을 등록·표시하고,
    /// 텔레그램 테스트 전송으로 송신 가능 여부를 확인한다.
    /// </summary>
    public class FrmKeySetting : DevExpress.XtraEditors.XtraForm
    {
        public FrmKeySetting()
        {
            // Must run first, because every control field is null until InitializeComponent
            // creates it.
            InitializeComponent();

            // 현재 적용값 표시 (없으면 빈칸)
            txtDeepSeek.Text = GlobalSetting.DeepSeekApiKey ?? "";
            txtToken.Text = GlobalSetting.TelegramBotToken ?? "";
            txtChannel.Text = GlobalSetting.TelegramChannel ?? "";

            // 버튼 이벤트 직접 연결
            btnSaveDeep.Click += BtnSaveDeep_Click;
			btnSaveTelegram.Click += BtnSaveTelegram_Click;
			btnTest.Click += BtnTest_Click;
			btnMinAutoExtract.Click += BtnMinAutoExtract_Click;

            chkTelegramExtract.Checked = GlobalSetting.TelegramExtractSend;
            // The handler is attached after the initial Checked assignment, so loading the stored
            // value does not trigger a save.
            chkTelegramExtract.CheckedChanged += (s, e) => 
                GlobalSetting.SaveTelegramExtractSend(chkTelegramExtract.Checked);

			//// 텔레그램 자동추출 ₩
			chkTelegramExtractAuto.Checked = GlobalSetting.TelegramExtractAuto;
			chkTelegramExtractAuto.CheckedChanged += (s, e) =>
				GlobalSetting.SaveTelegramExtractAuto(chkTelegramExtractAuto.Checked);

			///자동추출 간격(min)
			txtMinAutoExtract.Text = GlobalSetting.TelegramExtractAutoMinutes.ToString();
			lblMinAutoExtract.Text = GlobalSetting.TelegramExtractAutoMinutes.ToString() + " 분 마다";

		}

		/// <summary>
		/// Accepts only whole minutes from 1 to 1440 after trimming. For example, " 30 " saves 30
		/// and the label shows "30 분 마다", while "0" or "abc" shows a warning and nothing is saved.
		/// </summary>
		private void BtnMinAutoExtract_Click(object sender, EventArgs e)
		{
			if (!int.TryParse((txtMinAutoExtract.Text ?? "").Trim(), out int min) ||
				min < 1 || min > 1440)
			{
				XtraMessageBox.Show("자동추출 간격은 1~1440 사이의 분(정수)으로 입력하세요.",
					"자동추출 간격", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			GlobalSetting.SaveTelegramExtractAutoMinutes(min);
			lblMinAutoExtract.Text = min.ToString() + " 분 마다";
		}
		/// <summary>
		/// Saves the raw text and then picks the message by IsNullOrWhiteSpace, so a blank or
		/// whitespace-only key gets the disabled-feature notice.
		/// </summary>
		private void BtnSaveDeep_Click(object sender, EventArgs e)
        {
            GlobalSetting.SaveDeepSeekApiKey(txtDeepSeek.Text);
            XtraMessageBox.Show(
                string.IsNullOrWhiteSpace(txtDeepSeek.Text)
                    ? "DeepSeek 키를 비웠습니다. '오늘 등락사유'(네이버+DeepSeek)가 비활성화됩니다."
                    : "DeepSeek API 키를 저장했습니다.",
                "딥시크 저장", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnSaveTelegram_Click(object sender, EventArgs e)
        {
            // TelegramClient.HasConfig is queried after the save to choose which message to show.
            GlobalSetting.SaveTelegramSetting(txtToken.Text, txtChannel.Text);
            XtraMessageBox.Show(
                TelegramClient.HasConfig
                    ? "텔레그램 설정을 저장했습니다."
                    : "텔레그램 설정을 저장했습니다.\n(봇 토큰 또는 채널명이 비어 알림 전송은 비활성화됩니다.)",
                "텔레그램 저장", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// This is an async void event handler. An empty token or channel after trimming stops it
        /// before any network call.
        /// </summary>
        private async void BtnTest_Click(object sender, EventArgs e)
        {
            string token = (txtToken.Text ?? "").Trim();
            string channel = (txtChannel.Text ?? "").Trim();

            if (token.Length == 0 || channel.Length == 0)
            {
                XtraMessageBox.Show("봇 토큰과 채널명을 먼저 입력하세요.",
                    "텔레그램 테스트", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The button is disabled and relabelled while awaiting to block repeated sends. The
            // finally block restores it even if SendDetailedAsync throws, and in that case the
            // exception propagates and the result box is skipped.
            btnTest.Enabled = false;
            string prev = btnTest.Text;
            btnTest.Text = "전송 중...";
            TelegramSendResult res;
            try
            {
                // 입력 중인 값으로 즉시 1회 전송 (저장 여부와 무관하게 연결 진단)
                res = await TelegramClient.SendDetailedAsync(token, channel,
                    "[HEALER] 텔레그램 알림 테스트입니다. \u2705");
            }
            finally
            {
                btnTest.Text = prev;
                btnTest.Enabled = true;
            }

            // On failure, the box shows the status code and description taken from the result.
            XtraMessageBox.Show(
                res.Ok
                    ? "전송 성공 — 텔레그램을 확인하세요."
                    : "전송 실패\n상태코드: " + res.StatusCode +
                      "\n사유: " + res.Description +
                      "\n\n• Unauthorized → 봇 토큰 오류\n" +
                      "• chat not found / bot is not a member → 채널명 오류 또는 봇 미등록\n" +
                      "로그: C:\\Healer\\Log\\telegram_*.log",
                "텔레그램 테스트", MessageBoxButtons.OK,
                res.Ok ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private DevExpress.XtraEditors.TextEdit txtMinAutoExtract;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton btnMinAutoExtract;
        private DevExpress.XtraEditors.LabelControl lblMinAutoExtract;
        private DevExpress.XtraEditors.LabelControl lblDeepSeek;
        private DevExpress.XtraEditors.TextEdit txtDeepSeek;
        private DevExpress.XtraEditors.SimpleButton btnSaveDeep;
        private DevExpress.XtraEditors.LabelControl lblToken;
        private DevExpress.XtraEditors.TextEdit txtToken;
        private DevExpress.XtraEditors.LabelControl lblChannel;
        private DevExpress.XtraEditors.TextEdit txtChannel;
        private DevExpress.XtraEditors.LabelControl lblHelp;
        private DevExpress.XtraEditors.SimpleButton btnTest;
        private System.ComponentModel.IContainer components;
		private SimpleButton btnSaveTelegram;
		private CheckEdit chkTelegramExtract;
		private CheckEdit chkTelegramExtractAuto; // <- 텔레그램 자동추출 ₩

		protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit dispose and only when it exists, and
            // then base cleanup runs.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

		#region 디자이너 생성 코드

		/// <summary>
		/// Layout is suspended and each editor's Properties is bracketed by BeginInit/EndInit while
		/// all controls are built, positioned and added, and then layout resumes.
		/// </summary>
		private void InitializeComponent()
        {
            this.lblDeepSeek = new DevExpress.XtraEditors.LabelControl();
            this.txtDeepSeek = new DevExpress.XtraEditors.TextEdit();
            this.btnSaveDeep = new DevExpress.XtraEditors.SimpleButton();
            this.lblToken = new DevExpress.XtraEditors.LabelControl();
            this.txtToken = new DevExpress.XtraEditors.TextEdit();
            this.lblChannel = new DevExpress.XtraEditors.LabelControl();
            this.txtChannel = new DevExpress.XtraEditors.TextEdit();
            this.lblHelp = new DevExpress.XtraEditors.LabelControl();
            this.btnTest = new DevExpress.XtraEditors.SimpleButton();
            this.btnSaveTelegram = new DevExpress.XtraEditors.SimpleButton();
            this.chkTelegramExtract = new DevExpress.XtraEditors.CheckEdit();
            this.chkTelegramExtractAuto = new DevExpress.XtraEditors.CheckEdit();
            this.txtMinAutoExtract = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnMinAutoExtract = new DevExpress.XtraEditors.SimpleButton();
            this.lblMinAutoExtract = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeepSeek.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtToken.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChannel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTelegramExtract.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTelegramExtractAuto.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMinAutoExtract.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDeepSeek
            // 
            this.lblDeepSeek.Location = new System.Drawing.Point(16, 21);
            this.lblDeepSeek.Name = "lblDeepSeek";
            this.lblDeepSeek.Size = new System.Drawing.Size(105, 13);
            this.lblDeepSeek.TabIndex = 0;
            this.lblDeepSeek.Text = "DeepSeek API 키";
            // 
            // txtDeepSeek
            // 
            this.txtDeepSeek.Location = new System.Drawing.Point(146, 18);
            this.txtDeepSeek.Name = "txtDeepSeek";
            this.txtDeepSeek.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtDeepSeek.Properties.Appearance.Options.UseFont = true;
            this.txtDeepSeek.Size = new System.Drawing.Size(238, 22);
            this.txtDeepSeek.TabIndex = 1;
            // 
            // btnSaveDeep
            // 
            this.btnSaveDeep.Location = new System.Drawing.Point(391, 16);
            this.btnSaveDeep.Name = "btnSaveDeep";
            this.btnSaveDeep.Size = new System.Drawing.Size(112, 24);
            this.btnSaveDeep.TabIndex = 2;
            this.btnSaveDeep.Text = "딥시크 저장";
            // 
            // lblToken
            // 
            this.lblToken.Location = new System.Drawing.Point(16, 60);
            this.lblToken.Name = "lblToken";
            this.lblToken.Size = new System.Drawing.Size(99, 13);
            this.lblToken.TabIndex = 3;
            this.lblToken.Text = "텔레그램 봇 토큰";
            // 
            // txtToken
            // 
            this.txtToken.Location = new System.Drawing.Point(146, 57);
            this.txtToken.Name = "txtToken";
            this.txtToken.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtToken.Properties.Appearance.Options.UseFont = true;
            this.txtToken.Size = new System.Drawing.Size(357, 22);
            this.txtToken.TabIndex = 4;
            // 
            // lblChannel
            // 
            this.lblChannel.Location = new System.Drawing.Point(16, 96);
            this.lblChannel.Name = "lblChannel";
            this.lblChannel.Size = new System.Drawing.Size(95, 13);
            this.lblChannel.TabIndex = 5;
            this.lblChannel.Text = "텔레그램 채널명";
            // 
            // txtChannel
            // 
            this.txtChannel.Location = new System.Drawing.Point(146, 93);
            this.txtChannel.Name = "txtChannel";
            this.txtChannel.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtChannel.Properties.Appearance.Options.UseFont = true;
            this.txtChannel.Size = new System.Drawing.Size(357, 22);
            this.txtChannel.TabIndex = 6;
            // 
            // lblHelp
            // 
            this.lblHelp.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblHelp.Appearance.Options.UseForeColor = true;
            this.lblHelp.Location = new System.Drawing.Point(146, 123);
            this.lblHelp.Name = "lblHelp";
            this.lblHelp.Size = new System.Drawing.Size(312, 39);
            this.lblHelp.TabIndex = 7;
            this.lblHelp.Text = "* 키/토큰을 비우면 해당 기능이 비활성화됩니다.\r\n* 채널명은 공개 채널 유저네임(@이름)을 입력하세요.\r\n* 봇을 채널 관리자로 추가해야 알림이 전송됩니다.";
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(146, 172);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(115, 28);
            this.btnTest.TabIndex = 9;
            this.btnTest.Text = "테스트 전송";
            // 
            // btnSaveTelegram
            // 
            this.btnSaveTelegram.Location = new System.Drawing.Point(269, 172);
            this.btnSaveTelegram.Name = "btnSaveTelegram";
            this.btnSaveTelegram.Size = new System.Drawing.Size(115, 28);
            this.btnSaveTelegram.TabIndex = 10;
            this.btnSaveTelegram.Text = "텔레그램 저장";
            // 
            // chkTelegramExtract
            // 
            this.chkTelegramExtract.Location = new System.Drawing.Point(16, 226);
            this.chkTelegramExtract.Name = "chkTelegramExtract";
            this.chkTelegramExtract.Properties.Caption = "텔레그램 수동 추출 전송";
            this.chkTelegramExtract.Size = new System.Drawing.Size(168, 18);
            this.chkTelegramExtract.TabIndex = 8;
            // 
            // chkTelegramExtractAuto
            // 
            this.chkTelegramExtractAuto.Location = new System.Drawing.Point(16, 297);
            this.chkTelegramExtractAuto.Name = "chkTelegramExtractAuto";
            this.chkTelegramExtractAuto.Properties.Caption = "텔레그램 추출 자동 전송";
            this.chkTelegramExtractAuto.Size = new System.Drawing.Size(168, 18);
            this.chkTelegramExtractAuto.TabIndex = 8;
            // 
            // txtMinAutoExtract
            // 
            this.txtMinAutoExtract.Location = new System.Drawing.Point(146, 258);
            this.txtMinAutoExtract.Name = "txtMinAutoExtract";
            this.txtMinAutoExtract.Properties.Appearance.Font = new System.Drawing.Font("굴림", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.txtMinAutoExtract.Properties.Appearance.Options.UseFont = true;
            this.txtMinAutoExtract.Properties.Appearance.Options.UseTextOptions = true;
            this.txtMinAutoExtract.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.txtMinAutoExtract.Size = new System.Drawing.Size(115, 22);
            this.txtMinAutoExtract.TabIndex = 1;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(16, 263);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(114, 13);
            this.labelControl1.TabIndex = 11;
            this.labelControl1.Text = "자동추출간격(min):";
            // 
            // btnMinAutoExtract
            // 
            this.btnMinAutoExtract.Location = new System.Drawing.Point(269, 252);
            this.btnMinAutoExtract.Name = "btnMinAutoExtract";
            this.btnMinAutoExtract.Size = new System.Drawing.Size(115, 28);
            this.btnMinAutoExtract.TabIndex = 9;
            this.btnMinAutoExtract.Text = "적용";
            // 
            // lblMinAutoExtract
            // 
            this.lblMinAutoExtract.Location = new System.Drawing.Point(397, 263);
            this.lblMinAutoExtract.Name = "lblMinAutoExtract";
            this.lblMinAutoExtract.Size = new System.Drawing.Size(54, 13);
            this.lblMinAutoExtract.TabIndex = 11;
            this.lblMinAutoExtract.Text = "? 분 마다";
            // 
            // FrmKeySetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(522, 336);
            this.Controls.Add(this.lblMinAutoExtract);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.chkTelegramExtractAuto);
            this.Controls.Add(this.chkTelegramExtract);
            this.Controls.Add(this.btnSaveTelegram);
            this.Controls.Add(this.btnMinAutoExtract);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.lblHelp);
            this.Controls.Add(this.txtChannel);
            this.Controls.Add(this.lblChannel);
            this.Controls.Add(this.txtToken);
            this.Controls.Add(this.lblToken);
            this.Controls.Add(this.btnSaveDeep);
            this.Controls.Add(this.txtMinAutoExtract);
            this.Controls.Add(this.txtDeepSeek);
            this.Controls.Add(this.lblDeepSeek);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmKeySetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "API / 알림 설정";
            ((System.ComponentModel.ISupportInitialize)(this.txtDeepSeek.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtToken.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChannel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTelegramExtract.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkTelegramExtractAuto.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMinAutoExtract.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
