/*
 * Builds, in code rather than with a designer, a card for editing one stock's price alarm slots.
 * ShowFor binds a stock code and loads any saved AlarmSetting into the rows. Save builds a new
 * AlarmSetting from the rows, hands it to AlarmOperation.알람저장 and then writes the settings file.
 * The delete button only raises 삭제Clicked with the bound code, so the host decides what removal
 * means. The X button hides the card and raises Cancelled, while Clear unbinds the code and hides
 * the card.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace HEALER
{
    /// <summary>
    /// 한 종목의 가격 알람(최대 4슬롯)을 편집하는 카드 컨트롤. 가격 입력 · 방향(이상/이하) 선택 · 저장 · 삭제 · 닫기.
    /// 저장된 알람이 있으면 채워서 열고, 가격을 모두 비우고 저장하면 알람 삭제.
    /// </summary>
    public class ucAlarmEdit : XtraUserControl/*카드 UI*/
    {
        // 폼 디자이너 없이 코드로 구성한 컨트롤
        private LabelControl lbl제목;
        private CheckEdit chk사용;
        private SpinEdit[]     spin가격;   // 슬롯 행별 가격
        private ComboBoxEdit[] cbo방향;    // "이상" | "이하"
        private SimpleButton   btn저장, btn삭제, btn닫기;

        /// <summary>저장 완료 시 발생 — 호스트가 이걸로 닫는다.</summary>
        public event EventHandler Completed;
        /// <summary>닫기(X) 시 발생</summary>
        public event EventHandler Cancelled;
        /// <summary>삭제 버튼 클릭 시 발생 — 인자 = 종목코드</summary>
        public event Action<string> 삭제Clicked;

        /// <summary>
        /// An empty value means no stock is bound, and Save then does nothing. ShowFor sets it and
        /// Clear resets it.
        /// </summary>
        private string _종목코드 = "";
        public ucAlarmEdit()
        {
            BuildUi();
        }

        private void BuildUi()
        {
            // Paired with ResumeLayout(false) at the end so layout is not recomputed for each
            // control added below.
            SuspendLayout();  
            this.BackColor = Color.FromArgb(50, 50, 50);

            // This is a provisional size; it is replaced near the end once the button row position
            // is known.
            Size = new Size(222, 240); 

            btn닫기 = new SimpleButton { Text = "X" };
            btn닫기.Appearance.ForeColor = Color.Gray;
            btn닫기.Appearance.Options.UseForeColor = true;
            btn닫기.Location = new Point(196, 3);
            btn닫기.Size = new Size(22, 20);
            btn닫기.ToolTip = "닫기";
            // X = 닫기 전용: Visible=false + Cancelled
            btn닫기.Click += (s, e) => { Visible = false; Cancelled?.Invoke(this, EventArgs.Empty); };
            Controls.Add(btn닫기);

            lbl제목 = new LabelControl();
            lbl제목.Appearance.Font = new Font("굴림", 10, FontStyle.Bold);
            lbl제목.Appearance.Options.UseFont = true;
            lbl제목.AutoSizeMode = LabelAutoSizeMode.None;
            lbl제목.Location = new Point(10, 8);
            lbl제목.Size = new Size(180, 20);
            Controls.Add(lbl제목);

            chk사용 = new CheckEdit();
            chk사용.Properties.Caption = "알람 사용";
            chk사용.Location = new Point(10, 32); 
            chk사용.Size = new Size(120, 18);
            Controls.Add(chk사용);

            var lblHdr = new LabelControl();
            lblHdr.Location = new Point(10, 56);
            lblHdr.Text = "  가격                  방향";
            lblHdr.Appearance.ForeColor = Color.Gray;
            lblHdr.Appearance.Options.UseForeColor = true;
            Controls.Add(lblHdr);

            // Both arrays are sized by AlarmSetting.MAX, so row i maps directly to slot i of 가격
            // and 이상.
            spin가격 = new SpinEdit[AlarmSetting.MAX];
            cbo방향 = new ComboBoxEdit[AlarmSetting.MAX];
            for (int i = 0; i < AlarmSetting.MAX; i++)
            {
                // Rows are 26 pixels apart: with MAX = 4 they sit at y = 74, 100, 126 and 152.
                int rowY = 74 + i * 26;

                var sp = new SpinEdit();
                sp.Properties.BeginInit();                    
                sp.Properties.DisplayFormat.FormatString = "n0";
                sp.Properties.DisplayFormat.FormatType = FormatType.Numeric;
                sp.Properties.EditFormat.FormatString = "n0";
                sp.Properties.EditFormat.FormatType = FormatType.Numeric;
                sp.Properties.Increment = 100;
                // Whole-number entry only, with a floor of 0; a value of 0 is how a row marks an
                // empty slot.
                sp.Properties.IsFloatValue = false;
                sp.Properties.Mask.EditMask = "N0";
                sp.Properties.MaxValue = 1000000000;
                sp.Properties.MinValue = 0;
                sp.Location = new Point(10, rowY);
                sp.Size = new Size(118, 22);
                sp.Enter += (s, e) => ((SpinEdit)s).SelectAll();  
                sp.Properties.EndInit();            
                Controls.Add(sp);
                spin가격[i] = sp;

                var cbo = new ComboBoxEdit();
                cbo.Properties.BeginInit();                     
                // The item order is relied on: index 0 "이상" means 이상 = true (↑) and index 1 "이하"
                // means false (↓), both in ShowFor and in Save.
                cbo.Properties.Items.AddRange(new object[] { "이상", "이하" });
                cbo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
                cbo.Location = new Point(134, rowY);
                cbo.Size = new Size(76, 22);
                cbo.SelectedIndex = 0 ;
                cbo.Properties.EndInit();             
                Controls.Add(cbo);
                cbo방향[i] = cbo;
            }

            // The buttons sit below the last row: 74 + 4 × 26 + 8 = 186 when MAX is 4.
            int btnY = 74 + AlarmSetting.MAX * 26 + 8;  

            btn저장 = new SimpleButton { Text = "저장" };
            btn저장.Location = new Point(10, btnY);
            btn저장.Size = new Size(96, 28);
            btn저장.Click += (s, e) => { Save(); };
            Controls.Add(btn저장);

            btn삭제 = new SimpleButton { Text = "삭제" };
            btn삭제.Location = new Point(114, btnY);
            btn삭제.Size = new Size(96, 28);
            // Passes the bound code, which is "" if ShowFor has not been called.
            btn삭제.Click += (s, e) => { 삭제Clicked?.Invoke(_종목코드); };
            Controls.Add(btn삭제);

            // The final height is btnY plus the button height plus a margin: 186 + 28 + 8 = 222.
            Size = new Size(222, btnY + 28 + 8);   

            ResumeLayout(false);                   
        }

        /// <summary>종목코드를 채워 카드를 띄운다.</summary>
        public void ShowFor(string 종목코드)
        {
            _종목코드 = 종목코드 ?? "";
            string name = GlobalValue.jmDic.TryGetValue(_종목코드, out var jm) ? jm.종목명 : "";
            lbl제목.Text = string.IsNullOrEmpty(name) ? _종목코드 : $"{_종목코드} {name}";

            // 기존 알람 설정이 있으면 채워서 편집
            var a = AlarmOperation.알람찾기(_종목코드);
            // With no saved alarm, the card opens checked, with every row at 0 and set to "이상".
            chk사용.Checked = a == null || a.사용;                                  
            for (int i = 0; i < AlarmSetting.MAX; i++)
            {
                double v = (a != null && a.가격[i] > 0) ? a.가격[i] : 0;
                spin가격[i].Value = (decimal)v;
                cbo방향[i].SelectedIndex = (a == null || a.이상[i]) ? 0 : 1;
            } 
            Visible = true;
            BringToFront();
            if (spin가격[0] != null) { spin가격[0].Focus(); spin가격[0].SelectAll(); }     
        }

        private void Save()
        {
            // Moves focus off any row editor before the values are read below.
            btn저장.Focus();    
            if (string.IsNullOrEmpty(_종목코드)) return;
            JM jm;                                                   
            string name = GlobalValue.jmDic.TryGetValue(_종목코드, out jm) ? jm.종목명 : ""; 
            // A fresh object is created on every save; 알람저장 copies runtime state from the previous
            // setting for slots whose price and direction are unchanged, and rearms the rest. If
            // every row is 0, 알람저장 removes the alarm instead.
            var a = new AlarmSetting(_종목코드, name);
            for (int i = 0; i < AlarmSetting.MAX; i++)
            {
                double v = (double)spin가격[i].Value;                           
                // Non-positive input is stored as 0, which marks the slot empty.
                a.가격[i] = v > 0 ? v : 0;
                // Any index other than 1, including -1 for no selection, counts as "이상".
                a.이상[i] = cbo방향[i].SelectedIndex != 1;                       
            }
            // Unchecking keeps the slots stored, but Evaluate returns null while 사용 is false.
            a.사용 = chk사용.Checked;
            AlarmOperation.알람저장(a);// 설정 반영 경로 (런타임 상태 보존 저장)
            // The file is written only after the in-memory dictionary has been updated.
            GlobalSetting.SaveAlarmSetting();   // 알람 설정 파일 저장
            Visible = false;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            // Unbinding the code makes any later Save a no-op until ShowFor is called again.
            _종목코드 = "";
            Visible = false;
        }
    } 
}
