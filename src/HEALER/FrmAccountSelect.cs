/*
 * The dialog is filled in the constructor. AcceptButton sends Enter to BtnOk_Click, and cancelling
 * closes the dialog without touching Boyoo's fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace HEALER
{
    // 계좌 선택 (FrmHaveNone 의 계좌 라벨에서 모달로 연다): 증권사 계좌목록 중 하나와 비밀번호 → Boyoo.현재계좌번호/현재계좌비밀번호
    public class FrmAccountSelect : XtraForm
    {
        private ComboBoxEdit cboAcc;
        private TextEdit txtPw;
        private SimpleButton btnOk;
        private SimpleButton btnCancel;

        public FrmAccountSelect()
        {
            Text = "계좌 선택";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(300, 120);

            cboAcc = new ComboBoxEdit { Location = new Point(90, 12), Size = new Size(196, 22) };
            txtPw = new TextEdit { Location = new Point(90, 44), Size = new Size(196, 22) };
            txtPw.Properties.PasswordChar = '*';
            btnOk = new SimpleButton { Text = "확인", Location = new Point(110, 80), Size = new Size(84, 28) };
            btnCancel = new SimpleButton { Text = "취소", Location = new Point(202, 80), Size = new Size(84, 28), DialogResult = DialogResult.Cancel };
            Controls.Add(new LabelControl { Text = "계좌번호", Location = new Point(12, 16), AutoSize = true });
            Controls.Add(new LabelControl { Text = "비밀번호", Location = new Point(12, 48), AutoSize = true });
            Controls.AddRange(new Control[] { cboAcc, txtPw, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;

            // Boyoo.계좌리스트 is used when there is no current broker or when the broker's list is
            // null.
            foreach (string acc in Broker.Current?.GetAccountList() ?? Boyoo.계좌리스트) cboAcc.Properties.Items.Add(acc);
            int sel = cboAcc.Properties.Items.IndexOf(Boyoo.현재계좌번호 ?? Boyoo.마지막계좌번호);
            // The current account is preselected, else the last one, else the first item; the
            // index is -1 when the list is empty.
            cboAcc.SelectedIndex = sel >= 0 ? sel : (cboAcc.Properties.Items.Count > 0 ? 0 : -1);
            // The saved password is prefilled only when the selected account is the current one,
            // so any other account starts blank.
            if (cboAcc.Text == Boyoo.현재계좌번호) txtPw.Text = Boyoo.현재계좌비밀번호 ?? "";

            btnOk.Click += BtnOk_Click;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            if (cboAcc.SelectedIndex < 0) { XtraMessageBox.Show("계좌를 선택해주세요."); return; }
            if (txtPw.Text.Length == 0) { XtraMessageBox.Show("계좌 비밀번호를 입력해주세요."); return; }
            Boyoo.현재계좌번호 = cboAcc.Text;
            Boyoo.현재계좌비밀번호 = txtPw.Text;
            DialogResult = DialogResult.OK;
        }
    }
}
