/*
 * Sends the candles visible on the main chart to `DeepSeekClient.AskAsync`, with the rulebook
 * file's text as the system message, and logs a one-line summary and the verdict in a read-only
 * conversation pane. The constructor loads the rulebook silently, seeds the sequence counter from
 * the highest number already used in the request folder, and fills the key box from the saved key
 * file. Three save buttons share `SaveChartPacket`, which writes memo text plus candles into one
 * of three folders under a non-colliding name and tries to add a PNG of the chart beside it.
 * Candle text is expected as a title line followed by lines whose first token is a yyyyMMdd date,
 * and the naming and summary helpers rely on that shape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace HEALER
{
    public class FrmRoleBookTest : DevExpress.XtraEditors.XtraForm
    {
        // 룰북 — 역할용 고정 위치 (직접 넣어두는 파일, 곳곳 경로 하드코딩 금지)
        private static readonly string RoleBookDir = LocalPath.Map(@"C:\Healer\RoleBook");
        private static readonly string RoleBookFile = LocalPath.Map(@"C:\Healer\RoleBook\룰북.txt");
        private static readonly string RequestDir = LocalPath.Map(@"C:\Healer\RoleBook\판정요청");   // 모델 판정 결과 저장 (후처리/재판정 대상)
        private static readonly string CorrectDir = LocalPath.Map(@"C:\Healer\RoleBook\정답지");     // 잘못 판정 → 올바른 패턴/가이드 저장
        private static readonly string BojungDir = LocalPath.Map(@"C:\Healer\RoleBook\추출보정");   // 캔들 추출이 잘못됐을 때 — 차트 다시 보기 / 수동 캡처
        private static readonly string ApiKeyPath = LocalPath.Map(@"C:\Healer\RoleBook\deepseek_apikey.txt");
        private string _roleBookText = "";   // 고정 룰북 본문 (매 요청 캐시 적중용 – 앞부분 동일 유지)
        private int _seq;   // #1·#2 일련번호

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private DevExpress.XtraEditors.TextEdit txtDeepSeekApiKey;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton btnSendDecisionRequest;
        private DevExpress.XtraRichEdit.RichEditControl rEditConversationDisplay;
        private DevExpress.XtraEditors.SimpleButton btnLoadRoleBook;
        private DevExpress.XtraEditors.MemoEdit memoEditCorrect;
        private DevExpress.XtraEditors.SimpleButton btnSaveCorrect;
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.CheckEdit chkThinkingMode;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.SimpleButton btnClear;
        private DevExpress.XtraEditors.SimpleButton btnSavePanjungRequest;
        private DevExpress.XtraEditors.SimpleButton btnSaveBojung;

        public FrmRoleBookTest()
        {
            InitializeComponent();
            ApplyConversationLayout();
            LoadRoleBook(silent: true);
            // `GetNextRequestNo` returns the highest number on disk plus one, so subtracting one
            // stores the last used number and the first `Interlocked.Increment` yields the next
            // one; with files numbered up to 12, `_seq` becomes 12 and the first request is #13.
            _seq = GetNextRequestNo() - 1;

            // 저장된 DeepSeek API Key 불러와 입력란에 채움
            try { txtDeepSeekApiKey.Text = DeepSeekClient.LoadApiKey(ApiKeyPath); } catch { }

            // Only these five handlers are wired here; `btnClear` is wired inside
            // `InitializeComponent`.
            btnLoadRoleBook.Click += (s, e) => LoadRoleBook(silent: false);
            this.btnSendDecisionRequest.Click += new System.EventHandler(this.btnSendDecisionRequest_Click);
            this.btnSaveCorrect.Click += new System.EventHandler(this.btnSaveCorrect_Click);
            this.btnSavePanjungRequest.Click += new System.EventHandler(this.btnSavePanjungRequest_Click);
            this.btnSaveBojung.Click += new System.EventHandler(this.btnSaveBojung_Click);
        }

        // 단순 보기 + 여백 제거
        private void ApplyConversationLayout()
        {
            rEditConversationDisplay.ActiveViewType = RichEditViewType.Simple;
            foreach (DevExpress.XtraRichEdit.API.Native.Section sec in rEditConversationDisplay.Document.Sections)
            {
                sec.Margins.Left = 0;
                sec.Margins.Top = 0;
                sec.Margins.Right = 0;
                sec.Margins.Bottom = 0;
            }
        }

        // =================================================================
        // 룰북 (고정 텍스트) — 파일 직접 편집 후 재로드
        // =================================================================
        private void LoadRoleBook(bool silent)
        {
            try
            {
                // A missing file or a read error leaves `_roleBookText` empty, which makes the
                // send handler refuse to send; `silent` only suppresses the message boxes, as at
                // startup.
                if (File.Exists(RoleBookFile))
                {
                    _roleBookText = File.ReadAllText(RoleBookFile, System.Text.Encoding.UTF8);
                    if (!silent)
                        XtraMessageBox.Show(this, string.Format("룰북 로드 완료 ({0:#,0}자)", _roleBookText.Length),
                            "룰북", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    _roleBookText = "";
                    if (!silent)
                        XtraMessageBox.Show(this, "룰북 파일이 없습니다:\n" + RoleBookFile,
                            "룰북", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                _roleBookText = "";
                if (!silent)
                    XtraMessageBox.Show(this, "룰북 로드 실패: " + ex.Message,
                        "룰북", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // =================================================================
        // 판정요청(채팅엔 한 줄 요약만) / 정답지(메모장 내용 + 캔들) / 추출보정(서식은 동일, 폴더만 분리)
        // =================================================================
        private ucChartNew GetChart()
        {
            // Prefers the owning `FrmMain` and falls back to the first open one; with none, null
            // propagates so callers treat it as "no candles".
            FrmMain frm = this.Owner as FrmMain ?? Application.OpenForms.OfType<FrmMain>().FirstOrDefault();
            if (frm == null) return null;
            return frm.uct;
        }

        private string GetVisibleCandleText()
        {
            // Null when no chart is found; callers check with `IsNullOrEmpty`, so null and empty
            // text are handled alike.
            return GetChart()?.GetVisibleCandleText();
        }

        private async void btnSendDecisionRequest_Click(object sender, EventArgs e)
        {
            string apiKey = txtDeepSeekApiKey.Text.Trim();
            if (string.IsNullOrEmpty(apiKey))
            {
                XtraMessageBox.Show(this, "API Key를 입력하세요.");
                txtDeepSeekApiKey.Focus();
                return;
            }

            // All three checks run before any file or network work, so a refused click changes
            // neither the counter nor the key file.
            if (string.IsNullOrEmpty(_roleBookText))
            {
                XtraMessageBox.Show(this, "룰북이 비어 있습니다. [룰북 재로드]를 누르거나 룰북 파일을 확인하세요.");
                return;
            }

            string candleData = GetVisibleCandleText();
            if (string.IsNullOrEmpty(candleData))
            {
                XtraMessageBox.Show(this, "차트에 보이는 캔들이 없습니다. 차트를 먼저 띄워주세요.");
                return;
            }

            // The key is written and the folder created before the request, and any failure here
            // is swallowed so it never blocks sending.
            try
            {
                Directory.CreateDirectory(RoleBookDir);
                DeepSeekClient.SaveApiKey(apiKey, ApiKeyPath);
            }
            catch { }

            // The number is taken before the await, so the summary, verdict, reasoning and saved
            // file of one request all carry the same number.
            int reqNo = System.Threading.Interlocked.Increment(ref _seq);
            bool thinking = chkThinkingMode.Checked;

            AppendLine($"[일련번호:{reqNo}] 요청 → " + BuildRequestSummary(candleData) + (thinking ? "  (thinking ON)" : ""));

            // The rulebook always goes first as the system message and only the candle text
            // varies, which keeps the leading part of each request identical.
            var messages = new List<object>
            {
                new { role = "system", content = _roleBookText },
                new { role = "user",   content = candleData }
            };

            try
            {
                (string answer, string reasoning) =
                    await DeepSeekClient.AskAsync(apiKey, messages, thinking, 0.0);
                AppendLine($"[일련번호:{reqNo}] 판정: " + answer + (thinking ? "  [thinking ON]" : ""));
                if (!string.IsNullOrEmpty(reasoning)) AppendLine($"[일련번호:{reqNo}]" + reasoning);
                AppendLine("----------------------------------------");
                AppendLine(string.Empty);
                // Only a successful answer is saved; after an exception no file is written, so
                // that number can be handed out again after a restart.
                SaveRequest(reqNo, candleData, answer, thinking);
            }
            catch (Exception ex)
            {
                AppendLine($"[일련번호:{reqNo}] [오류] " + ex.Message);
                AppendLine(string.Empty);
            }
        }

        // 판정요청 폴더 기준으로 다음 일련번호 계산 → 프로그램 꺼져도 재시작 시 이어서 증가
        private int GetNextRequestNo()
        {
            int max = 0;
            try
            {
                if (Directory.Exists(RequestDir))
                {
                    foreach (string fp in Directory.GetFiles(RequestDir, "*.txt"))
                    {
                        string name = Path.GetFileNameWithoutExtension(fp);       // "12_종목_yyMMddHHmmss_yyyyMMdd.txt" → "12_종목_yyMMddHHmmss_yyyyMMdd"
                        // The number is the text before the first underscore; a name with no
                        // underscore, or one starting with an underscore, is parsed whole.
                        int us = name.IndexOf('_');
                        string head = us > 0 ? name.Substring(0, us) : name;
                        int n;
                        // Heads that are not integers are skipped. Files from the request-save
                        // button are named symbol_date, so they only count when the symbol text
                        // itself is an integer.
                        if (int.TryParse(head, out n) && n > max) max = n;
                    }
                }
            }
            catch { }
            // An empty or missing folder gives 1; an I/O error keeps whatever maximum was found
            // before it.
            return max + 1;
        }

        // 보낸 캔들 + 판정결과를 판정요청 폴더에 저장
        private void SaveRequest(int reqNo, string candleData, string reply, bool thinking)
        {
            try
            {
                Directory.CreateDirectory(RequestDir);
                string title = FirstLine(candleData);
                string lastDateRaw = GetLastCandleDateRaw(candleData);
                // The name is number_title_save-time(yyMMddHHmmss)_last-candle-date; the title is
                // the whole first line of the candle text with invalid file-name characters
                // replaced.
                string name = Path.Combine(RequestDir,
                    string.Format("{0}_{1}_{2:yyMMddHHmmss}_{3}.txt", reqNo, Sanitize(title), DateTime.Now, lastDateRaw));

                var sb = new System.Text.StringBuilder();
                sb.AppendLine($"[번호] {reqNo}");
                sb.AppendLine("[추론] " + (thinking ? "ON" : "OFF"));
                sb.AppendLine("[응답]");
                sb.AppendLine(reply);
                sb.AppendLine();
                sb.AppendLine("[보낸 캔들]");
                sb.AppendLine(candleData);
                File.WriteAllText(name, sb.ToString(), System.Text.Encoding.UTF8);
                AppendLine($"[저장] 판정요청 #{reqNo} → " + name);
                AppendLine(string.Empty);
            }
            catch (Exception ex)
            {
                AppendLine("[저장오류-판정요청] " + ex.Message);
                AppendLine(string.Empty);
            }
        }

        // 정답지: 메모장 내용 + 캔들만 (채팅에는 한 줄 요약)
        private void btnSaveCorrect_Click(object sender, EventArgs e)
        {
            // Unlike the other two save buttons, an answer key needs memo text, and it uses the
            // detailed name that includes the memo's first line.
            string content = memoEditCorrect.Text?.Trim();
            if (string.IsNullOrEmpty(content))
            {
                XtraMessageBox.Show(this, "정답 내용을 입력하세요.");
                memoEditCorrect.Focus();
                return;
            }
            SaveChartPacket(CorrectDir, content, "정답지 저장", "정답지저장", false);
        }

        // 판정 요청 저장 — 메모가 비어 있으면 "판정요청"
        private void btnSavePanjungRequest_Click(object sender, EventArgs e)
        {
            string content = memoEditCorrect.Text?.Trim();
            if (string.IsNullOrEmpty(content))
            {
                content = "판정요청";
            }
            SaveChartPacket(RequestDir, content, "판정요청 저장", "판정요청저장", true);
        }

        // 추출(보정)요청 — 차트에 보이는 그대로 저장. 단순 파일명: 종목명_yyyyMMdd.txt / .png.
        private void btnSaveBojung_Click(object sender, EventArgs e)
        {
            string content = memoEditCorrect.Text?.Trim();
            if (string.IsNullOrEmpty(content))
            {
                content = "추출보정";
            }
            SaveChartPacket(BojungDir, content, "추출보정 저장", "추출보정저장", true);
        }

        // 메모 내용 + 차트에 보이는 캔들 저장 — 판정요청/정답지/추출보정 공통 (파일명 규칙이 서로 다름)
        private void SaveChartPacket(string dir, string content, string doneLabel, string caption,
            bool useSimpleName = false)
        {
            string candleData = GetVisibleCandleText();
            if (string.IsNullOrEmpty(candleData))
            {
                XtraMessageBox.Show(this, "차트에 보이는 캔들이 없습니다. 차트를 먼저 띄워주세요.");
                return;
            }
            try
            {
                Directory.CreateDirectory(dir);
                string symbol = Sanitize(FirstLine(candleData));

                string baseName;
                if (useSimpleName)
                {
                    // Simple naming is symbol_rawdate. A name that is already taken gets a numeric
                    // suffix from `UniquePacketPath` rather than being overwritten.
                    string lastDate = Sanitize(GetLastCandleDateRaw(candleData));
                    if (string.IsNullOrEmpty(lastDate)) lastDate = "nodate";
                    // Trailing spaces and dots are trimmed because Windows does not keep them at
                    // the end of a file name.
                    baseName = (symbol + "_" + lastDate).TrimEnd(' ', '.');
                }
                else
                {
                    // Detailed naming is symbol_yyMMdd_memo-head, with the memo's first line
                    // sanitized and cut to 40 characters.
                    string lastDate = LastDateYyMMdd(GetLastCandleDateRaw(candleData));
                    if (string.IsNullOrEmpty(lastDate)) lastDate = "nodate";
                    string memoHead = SafeTrunc(Sanitize(FirstLine(content)), 40);
                    baseName = (symbol + "_" + lastDate + "_" + memoHead).TrimEnd(' ', '.');
                }
                // The chosen base is free for both the .txt and the .png, so the pair written next
                // always lands on new files.
                string txtPath = UniquePacketPath(dir, baseName);

                var sb = new System.Text.StringBuilder();
                sb.AppendLine("[정답]");
                sb.AppendLine(content);
                sb.AppendLine();
                sb.AppendLine("[캔들]");
                sb.AppendLine(candleData);
                File.WriteAllText(txtPath, sb.ToString(), System.Text.Encoding.UTF8);

                string pngNote;
                string pngPath = Path.ChangeExtension(txtPath, ".png");
                // Image failure has its own catch, so the text file already written stays and the
                // problem only appears in the completion message.
                try
                {
                    ucChartNew chart = GetChart();
                    if (chart != null)
                    {
                        chart.SaveChartImage(pngPath, 2);
                        pngNote = "\n+ 차트이미지: " + Path.GetFileName(pngPath);
                    }
                    else pngNote = "\n(차트 이미지 생략: 차트를 찾지 못함)";
                }
                catch (Exception pex)
                {
                    pngNote = "\n(차트 이미지 저장 실패: " + pex.Message + ")";
                }

                XtraMessageBox.Show(this, doneLabel + " 완료:\n" + txtPath + pngNote, caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, doneLabel + " 실패: " + ex.Message, caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SetBusy(bool busy)
        {
            btnSendDecisionRequest.Enabled = !busy;
            btnLoadRoleBook.Enabled = !busy;
        }

        private void AppendLine(string text)
        {
            rEditConversationDisplay.Document.AppendText(text + Environment.NewLine);
            rEditConversationDisplay.Document.CaretPosition = rEditConversationDisplay.Document.Range.End;
        }

        // 채팅(대화창)용 한 줄 요약
        // "판정요청함 {종목명}({종목코드}), 일봉수:{개수} 최종날자:{yyyy-MM-dd}"
        private string BuildRequestSummary(string candleData)
        {
            // The title is the first non-empty line, trimmed, or "종목" when the text has no lines.
            var lines = (candleData ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string name = lines.Length > 0 ? lines[0].Trim() : "종목";

            // A candle line is any line of at least 8 characters starting with a digit, and their
            // count is reported as the bar count.
            List<string> dataLines = lines.Where(l => l.Length >= 8 && char.IsDigit(l[0])).ToList();
            int barCount = dataLines.Count;
            string last = "";
            if (barCount > 0)
            {
                // Takes the last candle line's first space-separated token; it becomes yyyy-MM-dd
                // if it parses as yyyyMMdd, otherwise it is shown as is.
                last = dataLines[barCount - 1].Split(' ')[0];
                DateTime ld;
                if (DateTime.TryParseExact(last, "yyyyMMdd",
                 System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out ld))
                    last = $"{ld:yyyy-MM-dd}";
            }
            // The code comes from `GlobalCurrent`, not from the candle text, so it shows whatever
            // code is globally current when the summary is built.
            string gcode = GlobalCurrent.현재종목코드;
            return $"판정요청함 {name}({gcode}), 일봉수:{barCount} 최종날자:{last}";
        }

        // 캔들 데이터의 마지막 캔들 날짜 (yyyyMMdd) — 판정요청 파일명 재료
        private static string GetLastCandleDateRaw(string candleData)
        {
            // Uses the same candle-line filter as `BuildRequestSummary` and returns "" when no
            // line qualifies.
            string last = (candleData ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .LastOrDefault(l => l.Length >= 8 && char.IsDigit(l[0]));
            if (last == null) return "";
            return last.Split(' ')[0];               // "20260720" (첫 줄은 "종목명 20100501 20260720" 이라 " " 기준으로 잘라야 함)
        }

        private static string FirstLine(string s)
        {
            // Only the text before the first line break is considered, so text starting with a
            // blank line also falls back to "종목".
            if (string.IsNullOrEmpty(s)) return "종목";
            int idx = s.IndexOfAny(new[] { '\r', '\n' });
            string first = (idx >= 0 ? s.Substring(0, idx) : s).Trim();
            return string.IsNullOrEmpty(first) ? "종목" : first;
        }

        private static string Sanitize(string name)
        {
            if (string.IsNullOrEmpty(name)) return "종목";
            // Each invalid file-name character becomes '_', so "A/B" becomes "A_B"; length is not
            // limited here.
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name;
        }

        // 최대 길이로 자름 (서로게이트 쌍은 쪼개지 않음)
        private static string SafeTrunc(string s, int max)
        {
            if (string.IsNullOrEmpty(s) || s.Length <= max) return s;
            int len = max;
            // A high surrogate at the cut point would be left without its low half, so the cut
            // moves back one; with max 40 and s[39] a high surrogate, 39 characters are kept.
            if (char.IsHighSurrogate(s[len - 1])) len--;
            return s.Substring(0, len);
        }

        // yyyyMMdd → yyMMdd (파싱 실패 시 8자리면 앞 2자리만 뗌)
        private static string LastDateYyMMdd(string raw)
        {
            DateTime d;
            if (DateTime.TryParseExact(raw, "yyyyMMdd",
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
                return d.ToString("yyMMdd");
            if (raw == null) return "";
            // Unparsed 8-character text loses its first two characters; any other length,
            // including "", is returned unchanged, and the caller turns "" into "nodate".
            return raw.Length == 8 ? raw.Substring(2) : raw;
        }

        // =====================================================================
        //  같은 이름이 이미 있으면 _2, _3 … 을 붙여 새 경로를 만듦
        // =====================================================================
        private static string UniquePacketPath(string dir, string baseName)
        {
            string p = Path.Combine(dir, baseName + ".txt");
            if (!CorrectPairExists(p)) return p;
            // Tries suffixes _2 through _999 in order and takes the first whose .txt and .png are
            // both absent.
            for (int i = 2; i < 1000; i++)
            {
                string p2 = Path.Combine(dir, baseName + "_" + i + ".txt");
                if (!CorrectPairExists(p2)) return p2;
            }
            // After 998 taken suffixes, a timestamp suffix is used without checking whether it
            // exists.
            return Path.Combine(dir, baseName + "_" + DateTime.Now.ToString("yyMMddHHmmss") + ".txt");
        }

        // 같은 베이스명의 txt 또는 png 가 있으면 사용 중으로 간주
        private static bool CorrectPairExists(string txtPath)
        {
            // A name counts as used when either half of the pair exists, so a lone PNG still
            // blocks reuse of its base name.
            return File.Exists(txtPath) || File.Exists(Path.ChangeExtension(txtPath, ".png"));
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            memoEditCorrect.Text = "";
        }

        /// <summary>
        /// Builds the layout: the conversation pane with the key, thinking and send controls sits
        /// on the left of the split, and the memo with its four save/clear buttons sits on the
        /// right.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtDeepSeekApiKey = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnSendDecisionRequest = new DevExpress.XtraEditors.SimpleButton();
            this.chkThinkingMode = new DevExpress.XtraEditors.CheckEdit();
            this.memoEditCorrect = new DevExpress.XtraEditors.MemoEdit();
            this.btnLoadRoleBook = new DevExpress.XtraEditors.SimpleButton();
            this.btnSaveCorrect = new DevExpress.XtraEditors.SimpleButton();
            this.rEditConversationDisplay = new DevExpress.XtraRichEdit.RichEditControl();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            this.btnSavePanjungRequest = new DevExpress.XtraEditors.SimpleButton();
            this.btnSaveBojung = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeepSeekApiKey.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkThinkingMode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditCorrect.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtDeepSeekApiKey
            // 
            this.txtDeepSeekApiKey.EditValue = "";
            this.txtDeepSeekApiKey.Location = new System.Drawing.Point(59, 12);
            this.txtDeepSeekApiKey.Name = "txtDeepSeekApiKey";
            this.txtDeepSeekApiKey.Properties.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.txtDeepSeekApiKey.Size = new System.Drawing.Size(321, 22);
            this.txtDeepSeekApiKey.TabIndex = 1;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(9, 15);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(46, 13);
            this.labelControl1.TabIndex = 3;
            this.labelControl1.Text = "ApiKey:";
            // 
            // btnSendDecisionRequest
            // 
            this.btnSendDecisionRequest.Location = new System.Drawing.Point(419, 12);
            this.btnSendDecisionRequest.Name = "btnSendDecisionRequest";
            this.btnSendDecisionRequest.Size = new System.Drawing.Size(224, 57);
            this.btnSendDecisionRequest.TabIndex = 2;
            this.btnSendDecisionRequest.Text = "현재 종목 차트 판정";
            // 
            // chkThinkingMode
            // 
            this.chkThinkingMode.Location = new System.Drawing.Point(275, 49);
            this.chkThinkingMode.Name = "chkThinkingMode";
            this.chkThinkingMode.Properties.Caption = "ThinkingMode";
            this.chkThinkingMode.Size = new System.Drawing.Size(106, 18);
            this.chkThinkingMode.TabIndex = 6;
            // 
            // memoEditCorrect
            // 
            this.memoEditCorrect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEditCorrect.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.memoEditCorrect.Location = new System.Drawing.Point(0, 0);
            this.memoEditCorrect.Name = "memoEditCorrect";
            this.memoEditCorrect.Properties.Appearance.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.memoEditCorrect.Properties.Appearance.Options.UseFont = true;
            this.memoEditCorrect.Properties.Padding = new System.Windows.Forms.Padding(1, 2, 2, 2);
            this.memoEditCorrect.Size = new System.Drawing.Size(614, 652);
            this.memoEditCorrect.TabIndex = 5;
            // 
            // btnLoadRoleBook
            // 
            this.btnLoadRoleBook.Location = new System.Drawing.Point(59, 45);
            this.btnLoadRoleBook.Name = "btnLoadRoleBook";
            this.btnLoadRoleBook.Size = new System.Drawing.Size(128, 22);
            this.btnLoadRoleBook.TabIndex = 2;
            this.btnLoadRoleBook.Text = "룰북 재로드";
            // 
            // btnSaveCorrect
            // 
            this.btnSaveCorrect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSaveCorrect.Location = new System.Drawing.Point(106, 12);
            this.btnSaveCorrect.Name = "btnSaveCorrect";
            this.btnSaveCorrect.Size = new System.Drawing.Size(141, 29);
            this.btnSaveCorrect.TabIndex = 2;
            this.btnSaveCorrect.Text = "정답지 저장";
            // 
            // rEditConversationDisplay
            // 
            this.rEditConversationDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rEditConversationDisplay.Location = new System.Drawing.Point(0, 0);
            this.rEditConversationDisplay.Name = "rEditConversationDisplay";
            this.rEditConversationDisplay.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            this.rEditConversationDisplay.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            this.rEditConversationDisplay.ReadOnly = true;
            this.rEditConversationDisplay.Size = new System.Drawing.Size(660, 652);
            this.rEditConversationDisplay.TabIndex = 0;
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.chkThinkingMode);
            this.panelControl1.Controls.Add(this.txtDeepSeekApiKey);
            this.panelControl1.Controls.Add(this.btnLoadRoleBook);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.btnSendDecisionRequest);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl1.Location = new System.Drawing.Point(0, 652);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(660, 78);
            this.panelControl1.TabIndex = 11;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.rEditConversationDisplay);
            this.splitContainer1.Panel1.Controls.Add(this.panelControl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.memoEditCorrect);
            this.splitContainer1.Panel2.Controls.Add(this.panelControl2);
            this.splitContainer1.Size = new System.Drawing.Size(1278, 730);
            this.splitContainer1.SplitterDistance = 660;
            this.splitContainer1.TabIndex = 12;
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.btnClear);
            this.panelControl2.Controls.Add(this.btnSavePanjungRequest);
            this.panelControl2.Controls.Add(this.btnSaveBojung);
            this.panelControl2.Controls.Add(this.btnSaveCorrect);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl2.Location = new System.Drawing.Point(0, 652);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(614, 78);
            this.panelControl2.TabIndex = 6;
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClear.Location = new System.Drawing.Point(10, 12);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(74, 29);
            this.btnClear.TabIndex = 2;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnSavePanjungRequest
            // 
            this.btnSavePanjungRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSavePanjungRequest.Location = new System.Drawing.Point(432, 12);
            this.btnSavePanjungRequest.Name = "btnSavePanjungRequest";
            this.btnSavePanjungRequest.Size = new System.Drawing.Size(141, 29);
            this.btnSavePanjungRequest.TabIndex = 2;
            this.btnSavePanjungRequest.Text = "판정 요청 저장";
            // 
            // btnSaveBojung
            // 
            this.btnSaveBojung.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSaveBojung.Location = new System.Drawing.Point(269, 12);
            this.btnSaveBojung.Name = "btnSaveBojung";
            this.btnSaveBojung.Size = new System.Drawing.Size(141, 29);
            this.btnSaveBojung.TabIndex = 2;
            this.btnSaveBojung.Text = "추출보정 저장";
            // 
            // FrmRoleBookTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1278, 730);
            this.Controls.Add(this.splitContainer1);
            this.Name = "FrmRoleBookTest";
            this.Text = "Role Book";
            ((System.ComponentModel.ISupportInitialize)(this.txtDeepSeekApiKey.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkThinkingMode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditCorrect.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
