/*
 * Holds the program's settings as static state and moves them between memory and files under
 * HEALER_DIR. Settings tied to a login and account live under ProfileDir, whose folder name is
 * built from GlobalValue and Boyoo on every access, so the same load or save call reads or writes
 * a different file once those values change. Account, trade, alarm and Telegram data go through
 * WriteEncryptedText and ReadEncryptedLines. These write a header-tagged DPAPI blob and can read
 * that, an older headerless AES form, or plain text; the UI, custom MA and chart colour files stay
 * plain text. Alarm saving waits until LoadAlarmSetting has run once, the static constructor links
 * current-code changes to the HTS link, and the grid helpers trim DevExpress column menus.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;

namespace HEALER
{
    public static class GlobalSetting
    {
        /// <summary>
        /// Runs once, before the first use of any member of this class, so code changes are only
        /// forwarded to HTS after something has touched GlobalSetting; the handler is never
        /// detached.
        /// </summary>
        static GlobalSetting()
        {
            GlobalCurrent.CurrentJmcodeChanged += GlobalCurrent_CurrentJmcodeChanged;
        }

        /// <summary>
        /// When true, GlobalCurrent_CurrentJmcodeChanged pushes each new current code to the HTS
        /// link; set it through Set_isToHts so the current code is also sent at once.
        /// </summary>
        public static bool isToHts { get; set; }
        /// <summary>
        /// Only records the last value given to Set_isFromHts; the advise or unadvise call made
        /// there is what changes the link.
        /// </summary>
        public static bool isFromHts { get; set; }

        /// <summary>
        /// Neither LoadChartColors nor SaveChartColors raises this, so code that changes the Color
        /// properties must call RaiseColorsChanged itself for listeners to react.
        /// </summary>
        public static event Action ColorsChanged;
        public static void RaiseColorsChanged() { ColorsChanged?.Invoke(); }
        /// <summary>
        /// Reads only the cached DeepSeekApiKey, so it is false until LoadDeepSeekApiKey or
        /// SaveDeepSeekApiKey has set a non-empty value.
        /// </summary>
        public static bool HasDeepSeekApiKey => !string.IsNullOrEmpty(DeepSeekApiKey);

        /// <summary>
        /// Sits in the shared RoleBook folder rather than ProfileDir, so one key serves every login
        /// and account.
        /// </summary>
        private static string DeepSeekApiKeyPath { get { return System.IO.Path.Combine(RoleBookDir, "deepseek_apikey.txt"); } }

        /// <summary>
        /// A null result or any exception from the loader leaves the key as an empty string, never
        /// null, so HasDeepSeekApiKey becomes false.
        /// </summary>
        public static void LoadDeepSeekApiKey()
        {
            try { DeepSeekApiKey = DeepSeekClient.LoadApiKey(DeepSeekApiKeyPath) ?? ""; }
            catch { DeepSeekApiKey = ""; }
        }

        /// <summary>
        /// The trimmed key is cached before the write, so a failed save still changes the in-memory
        /// value for this run while the file keeps what it had; a null key becomes an empty string.
        /// </summary>
        public static void SaveDeepSeekApiKey(string key)
        {
            DeepSeekApiKey = (key ?? "").Trim();
            try { DeepSeekClient.SaveApiKey(DeepSeekApiKey, DeepSeekApiKeyPath); }
            catch { }
        }

        // 텔레그램 설정(DPAPI 암호화 파일), 공통 보관(프로필 폴더 밖)
        public static bool HasTelegram => !string.IsNullOrWhiteSpace(TelegramBotToken) && !string.IsNullOrWhiteSpace(TelegramChannel);
        /// <summary>
        /// Shared by the Telegram and API key files; WriteTelegramFile creates it before writing.
        /// </summary>
        private static string RoleBookDir { get { return System.IO.Path.Combine(HEALER_DIR, "RoleBook"); } }
        private static string TelegramFilePath { get { return System.IO.Path.Combine(RoleBookDir, "telegram.txt"); } }
        /// <summary>
        /// Resolved through ProfileDir on each access, so alarms are kept per server, broker, login
        /// and account, and fall back to the root folder while the login or account number is
        /// empty.
        /// </summary>
        private static string AlarmFilePath { get { return System.IO.Path.Combine(ProfileDir, "setting_alarm.ini"); } }
        /// <summary>
        /// Reads the five-line file written by WriteTelegramFile: token, channel, send flag, auto
        /// flag, minutes. A missing line falls back to its default, and a flag is true only for
        /// exactly "1". The minutes must parse to at least 1, so "0", "-5" or "abc" give 30 while
        /// "15" gives 15. Any exception resets all five values.
        /// </summary>
        public static void LoadTelegramSetting()
        {
            try
            {
                var lines = ReadEncryptedLines(TelegramFilePath);
                TelegramBotToken = lines.Length > 0 ? (lines[0] ?? "").Trim() : "";
                TelegramChannel = lines.Length > 1 ? (lines[1] ?? "").Trim() : "";
                TelegramExtractSend = lines.Length > 2 && (lines[2] ?? "").Trim() == "1";
                TelegramExtractAuto = lines.Length > 3 && (lines[3] ?? "").Trim() == "1";
                int mins;
                TelegramExtractAutoMinutes = (lines.Length > 4 && int.TryParse((lines[4] ?? "").Trim(), out mins) && mins >= 1) ? mins : 30;
            }
            catch { TelegramBotToken = ""; TelegramChannel = ""; TelegramExtractSend = false; TelegramExtractAuto = false; TelegramExtractAutoMinutes = 30; }
        }
        /// <summary>
        /// The channel's carriage returns and line feeds become spaces because each value takes one
        /// line of the file; a line break inside it would push the flags and minutes down a line on
        /// the next load.
        /// </summary>
        public static void SaveTelegramSetting(string token, string channel)
        {
            TelegramBotToken = (token ?? "").Trim();
            TelegramChannel = (channel ?? "").Replace("\r", " ").Replace("\n", " ").Trim();
            WriteTelegramFile();
        }
        /// <summary>
        /// Each of these setters rewrites the whole file from all five cached values, so changing
        /// one flag also persists the current token and channel.
        /// </summary>
        public static void SaveTelegramExtractSend(bool on) { TelegramExtractSend = on; WriteTelegramFile(); }
        public static void SaveTelegramExtractAuto(bool on) { TelegramExtractAuto = on; WriteTelegramFile(); }
        /// <summary>
        /// The value is stored as given; only LoadTelegramSetting enforces the minimum of 1, so a
        /// saved 0 comes back as 30 on the next load.
        /// </summary>
        public static void SaveTelegramExtractAutoMinutes(int minutes) { TelegramExtractAutoMinutes = minutes; WriteTelegramFile(); }
        /// <summary>
        /// No trailing newline is written, so SplitTextLines returns exactly five entries. Errors
        /// from creating the folder or writing are swallowed, leaving the cached values changed and
        /// the file as before.
        /// </summary>
        private static void WriteTelegramFile()
        {
            try
            {
                Directory.CreateDirectory(RoleBookDir);
                WriteEncryptedText(TelegramFilePath,
                    TelegramBotToken + "\n" + TelegramChannel + "\n" + (TelegramExtractSend ? "1" : "0") + "\n" +
                    (TelegramExtractAuto ? "1" : "0") + "\n" + TelegramExtractAutoMinutes);
            }
            catch { }
        }

        /// <summary>
        /// Kept in the root folder, so this UI choice is shared by all profiles.
        /// </summary>
        private static string UiFilePath => Path.Combine(HEALER_DIR, "setting_ui.ini");

        /// <summary>
        /// Only the ChoochoolLine key is read. Lines without '=' or starting with '=' are skipped,
        /// and a missing file leaves ChoochoolLineChecked at its current value.
        /// </summary>
        public static void LoadUiSetting()
        {
            try
            {
                if (!File.Exists(UiFilePath)) return;
                var lines = File.ReadAllLines(UiFilePath);
                foreach (var line in lines)
                {
                    int idx = line.IndexOf('=');
                    if (idx <= 0) continue;
                    string key = line.Substring(0, idx).Trim();
                    string val = line.Substring(idx + 1).Trim();
                    if (key == "ChoochoolLine")
                        ChoochoolLineChecked = val == "1";
                }
            }
            catch { }
        }
        /// <summary>
        /// Rewrites the whole file with this single key, which is all LoadUiSetting reads; any
        /// other line placed in the file is not kept.
        /// </summary>
        public static void SaveChoochoolLineChecked(bool on)
        {
            ChoochoolLineChecked = on;
            try
            {
                if (!Directory.Exists(HEALER_DIR)) Directory.CreateDirectory(HEALER_DIR);
                File.WriteAllText(UiFilePath, "ChoochoolLine=" + (on ? "1" : "0") + Environment.NewLine);
            }
            catch { }
        }

        /// <summary>
        /// Without the _alarmLoaded check, a save before LoadAlarmSetting would write the
        /// still-empty alarm list and wipe the stored alarms.
        /// </summary>
        public static void SaveAlarmSetting()
        {
            if (!_alarmLoaded) return;
            try
            {
                var sb = new System.Text.StringBuilder();
                // The first line holds the global flag as ENABLED|1 or ENABLED|0; LoadAlarmSetting
                // recognises it by its first field.
                sb.Append("ENABLED|").Append(AlarmEnabled ? "1" : "0").Append('\n');
                foreach (var a in HEALER.AlarmOperation.Snapshot())
                {
                    if (a == null) continue;
                    // One line per filled price slot, where a slot at or below zero counts as
                    // empty. Prices 70000, 0 and 72500 give two lines, code|name|70000|이상|사용 and
                    // code|name|72500|이상|사용. An alarm with no filled slot writes nothing and so is
                    // not kept.
                    for (int i = 0; i < AlarmSetting.MAX; i++)
                    {
                        if (a.가격[i] <= 0) continue;
                        // The name has '|', CR and LF replaced by spaces so it cannot add fields
                        // or lines; the price uses format "0", so 70000.6 is saved as 70001.
                        sb.Append(a.종목코드).Append('|')
                          .Append((a.종목명 ?? "").Replace("|", " ").Replace("\n", " ").Replace("\r", " ")).Append('|')
                          .Append(a.가격[i].ToString("0")).Append('|')
                          .Append(a.이상[i] ? "1" : "0").Append('|')
                          .Append(a.사용 ? "1" : "0").Append('\n');
                    }
                }
                // AlarmFilePath follows ProfileDir, whose folder may not exist yet for a new login
                // or account.
                string dir = Path.GetDirectoryName(AlarmFilePath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                WriteEncryptedText(AlarmFilePath, sb.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Replaces the alarm list rather than merging into it. Every existing alarm is removed and
        /// AlarmEnabled is reset before the file is read, so a missing or unreadable file leaves no
        /// alarms and the flag off.
        /// </summary>
        public static void LoadAlarmSetting()
        {
            try
            {
                foreach (var existing in HEALER.AlarmOperation.Snapshot())
                {
                    if (existing != null) HEALER.AlarmOperation.알람제거(existing.종목코드);
                }
                AlarmEnabled = false;

                if (!File.Exists(AlarmFilePath)) return;
                string[] lines = ReadEncryptedLines(AlarmFilePath);
                var groups = new Dictionary<string, AlarmSetting>();
                foreach (var line in lines)
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    var p = line.Split('|');
                    // A line whose first field is ENABLED sets the flag and is never taken as an
                    // alarm, so no stock code can use that text.
                    if (p.Length >= 2 && p[0].Trim() == "ENABLED") { AlarmEnabled = p[1].Trim() == "1"; continue; }
                    // Alarm lines need code, name, price and 이상 flag. The 사용 field is optional and
                    // counts as on unless it is exactly "0", so a four-field line gives an enabled
                    // alarm.
                    if (p.Length < 4) continue;
                    string code = p[0].Trim();
                    if (code.Length == 0) continue;
                    double price;
                    // Prices that fail to parse or are not above zero are dropped, matching the
                    // save side, where such a slot is empty.
                    if (!double.TryParse(p[2], out price) || price <= 0) continue;
                    bool isAbove = p[3].Trim() == "1";
                    bool use = p.Length >= 5 ? p[4].Trim() != "0" : true;

                    AlarmSetting s;
                    // Lines are grouped by code. The first line for a code creates the
                    // AlarmSetting with that line's name, and later lines only add prices; 사용 ends
                    // up as the value on the last line read for the code.
                    if (!groups.TryGetValue(code, out s))
                    {
                        s = new AlarmSetting(code, p[1]);
                        groups[code] = s;
                    }
                    s.사용 = use;
                    // Each price goes into the first empty slot, so slots fill in file order; once
                    // all AlarmSetting.MAX slots are taken, further prices for that code are
                    // dropped.
                    for (int i = 0; i < AlarmSetting.MAX; i++)
                    {
                        if (s.가격[i] <= 0)
                        {
                            s.가격[i] = price;
                            s.이상[i] = isAbove;
                            break;
                        }
                    }
                }
                // Alarms are registered only after the whole file is parsed, so each code is
                // stored once with all its prices.
                foreach (var s in groups.Values) HEALER.AlarmOperation.알람저장(s);
            }
            catch { }
            finally { _alarmLoaded = true; }
        }
        public static double 수수료율 { get; set; } = 0.180;

        /// <summary>
        /// The four MsChoice values are saved and restored with the account settings, so each
        /// profile keeps its own.
        /// </summary>
        public static long MsChoice0 { get; set; } = 10000;
        public static long MsChoice1 { get; set; } = 5000;
        public static long MsChoice2 { get; set; } = 3000;
        public static long MsChoice3 { get; set; } = 1000;

        /// <summary>
        /// HogaTopMost and HogaSinyoung are also stored in the account file.
        /// </summary>
        public static bool HogaTopMost { get; set; } = true;
        public static bool HogaSinyoung { get; set; } = false;

        /// <summary>
        /// Set in the finally block of LoadAlarmSetting, so it becomes true even when that load
        /// fails or finds no file; SaveAlarmSetting is allowed from then on.
        /// </summary>
        private static bool _alarmLoaded = false;

        public static string DeepSeekApiKey { get; set; } = "";
        /// <summary>
        /// The Telegram values are filled by LoadTelegramSetting and the save methods, and
        /// WriteTelegramFile always writes all five together.
        /// </summary>
        public static string TelegramBotToken { get; set; } = "";
        public static string TelegramChannel { get; set; } = "";
        public static bool TelegramExtractSend { get; set; } = false;
        public static bool TelegramExtractAuto { get; set; } = false;
        public static int TelegramExtractAutoMinutes { get; set; } = 30;

        /// <summary>
        /// Persisted alone in setting_ui.ini by SaveChoochoolLineChecked.
        /// </summary>
        public static bool ChoochoolLineChecked { get; set; } = false;

        public static bool AlarmEnabled { get; set; } = false;

        /// <summary>
        /// These defaults stay in force for any key missing from chart_colors.ini, because
        /// LoadChartColors only replaces a colour whose key it finds.
        /// </summary>
        public static Color ColorMA5 { get; set; } = Color.Black;
        public static Color ColorMA20 { get; set; } = Color.Black;
        public static Color ColorMA60 { get; set; } = Color.Black;
        public static Color ColorMA120 { get; set; } = Color.Black;
        public static Color ColorMA240 { get; set; } = Color.Black;
        public static Color ColorMA330 { get; set; } = Color.Black;

        public static Color ColorMACustom { get; set; } = Color.Black;
        public static Color ColorMACustom2 { get; set; } = Color.DarkOrange;
        public static Color ColorMACustom3 { get; set; } = Color.Purple;

        public static Color ColorBollingerBorder { get; set; } = Color.Black;
        public static Color ColorBollingerFill { get; set; } = Color.Black;
        public static Color ColorLine { get; set; } = Color.Blue;
        public static Color ColorDiagonal { get; set; } = Color.Black;
        public static Color ColorUpperLine { get; set; } = Color.Red;
        public static Color ColorJisu { get; set; } = Color.Gray;
        public static Color ColorChoochoolLine { get; set; } = Color.DarkOrange;
        public static Color ColorChartFigureBg { get; set; } = Color.FromArgb(240, 240, 240);
        public static Color ColorChartDataBg { get; set; } = Color.White;
        public static Color ColorCandleRising { get; set; } = Color.FromArgb(206, 41, 8);
        public static Color ColorCandleFalling { get; set; } = Color.FromArgb(16, 99, 189);
        public static Color ColorChartText { get; set; } = Color.Black;
        public static Color ColorChartGrid { get; set; } = Color.FromArgb(220, 220, 220);
        public static Color ColorChartFrame { get; set; } = Color.FromArgb(180, 180, 180);

        /// <summary>
        /// Maps a stock code to trimmed text. An entry never holds an empty value, since
        /// SetCustomMa removes the key instead and LoadCustomMa skips such lines, and all access
        /// goes through _customMaLock.
        /// </summary>
        private static readonly Dictionary<string, string> _customMaDict = new Dictionary<string, string>();
        private static readonly object _customMaLock = new object();

        /// <summary>
        /// A null or empty code, or a code with no entry, gives an empty string, so callers never
        /// get null.
        /// </summary>
        public static string GetCustomMa(string shcode)
        {
            if (string.IsNullOrEmpty(shcode)) return "";
            lock (_customMaLock)
            {
                string val;
                return _customMaDict.TryGetValue(shcode, out val) ? val : "";
            }
        }
        /// <summary>
        /// Null or whitespace text removes the entry instead of storing it. This changes memory
        /// only; SaveCustomMa must be called to write the file.
        /// </summary>
        public static void SetCustomMa(string shcode, string text)
        {
            if (string.IsNullOrEmpty(shcode)) return;
            lock (_customMaLock)
            {
                string trimmed = (text ?? "").Trim();
                if (string.IsNullOrEmpty(trimmed)) _customMaDict.Remove(shcode);
                else _customMaDict[shcode] = trimmed;
            }
        }

        private static string CustomMaFilePath => Path.Combine(HEALER_DIR, "custom_ma.ini");
        /// <summary>
        /// A missing file keeps the current entries, and an existing one replaces them all. Lines
        /// with no key, no '=' or nothing after it are skipped, so "X=" is ignored while "X=5,20"
        /// is kept with the value "5,20".
        /// </summary>
        public static void LoadCustomMa()
        {
            try
            {
                if (!File.Exists(CustomMaFilePath)) return;
                lock (_customMaLock)
                {
                    _customMaDict.Clear();
                    foreach (var line in File.ReadAllLines(CustomMaFilePath))
                    {
                        if (string.IsNullOrWhiteSpace(line)) continue;
                        int idx = line.IndexOf('=');
                        if (idx <= 0 || idx >= line.Length - 1) continue;
                        string key = line.Substring(0, idx).Trim();
                        string val = line.Substring(idx + 1).Trim();
                        if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
                            _customMaDict[key] = val;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The text is built under the lock and written after the lock is released, so the file
        /// gets one consistent copy even if entries change meanwhile; failures are swallowed.
        /// </summary>
        public static void SaveCustomMa()
        {
            try
            {
                if (!Directory.Exists(HEALER_DIR)) Directory.CreateDirectory(HEALER_DIR);
                var sb = new System.Text.StringBuilder();
                lock (_customMaLock)
                {
                    foreach (var kv in _customMaDict)
                        sb.Append(kv.Key).Append('=').AppendLine(kv.Value);
                }
                File.WriteAllText(CustomMaFilePath, sb.ToString());
            }
            catch { }
        }

        private static string ChartColorsFilePath => Path.Combine(HEALER_DIR, "chart_colors.ini");

        /// <summary>
        /// Writes each colour as a signed ARGB integer; Color.White, for example, becomes -1. This
        /// method has no try block, unlike the other save methods, so a failed write reaches the
        /// caller.
        /// </summary>
        public static void SaveChartColors()
        {
            if (!Directory.Exists(HEALER_DIR)) Directory.CreateDirectory(HEALER_DIR);
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"MA5={ColorMA5.ToArgb()}");
            sb.AppendLine($"MA20={ColorMA20.ToArgb()}");
            sb.AppendLine($"MA60={ColorMA60.ToArgb()}");
            sb.AppendLine($"MA120={ColorMA120.ToArgb()}");
            sb.AppendLine($"MA240={ColorMA240.ToArgb()}");
            sb.AppendLine($"MA330={ColorMA330.ToArgb()}");
            sb.AppendLine($"MACustom={ColorMACustom.ToArgb()}");
            sb.AppendLine($"MACustom2={ColorMACustom2.ToArgb()}");
            sb.AppendLine($"MACustom3={ColorMACustom3.ToArgb()}");
            sb.AppendLine($"BolBorder={ColorBollingerBorder.ToArgb()}");
            sb.AppendLine($"BolFill={ColorBollingerFill.ToArgb()}");
            sb.AppendLine($"Line={ColorLine.ToArgb()}");
            sb.AppendLine($"Diagonal={ColorDiagonal.ToArgb()}");
            sb.AppendLine($"UpperLine={ColorUpperLine.ToArgb()}");
            sb.AppendLine($"Jisu={ColorJisu.ToArgb()}");
            sb.AppendLine($"ChoochoolLine={ColorChoochoolLine.ToArgb()}");
            sb.AppendLine($"ChartFigureBg={ColorChartFigureBg.ToArgb()}");
            sb.AppendLine($"ChartDataBg={ColorChartDataBg.ToArgb()}");
            sb.AppendLine($"CandleRising={ColorCandleRising.ToArgb()}");
            sb.AppendLine($"CandleFalling={ColorCandleFalling.ToArgb()}");
            sb.AppendLine($"ChartText={ColorChartText.ToArgb()}");
            sb.AppendLine($"ChartGrid={ColorChartGrid.ToArgb()}");
            sb.AppendLine($"ChartFrame={ColorChartFrame.ToArgb()}");
            File.WriteAllText(ChartColorsFilePath, sb.ToString());
        }

        /// <summary>
        /// A missing file returns before the try, and keys are matched exactly as written, without
        /// trimming. Values that fail int parsing are skipped, so a partial file changes only the
        /// colours it names.
        /// </summary>
        public static void LoadChartColors()
        {
            if (!File.Exists(ChartColorsFilePath)) return;
            try
            {
                var argb = new Dictionary<string, int>();
                foreach (var line in File.ReadAllLines(ChartColorsFilePath))
                {
                    var parts = line.Split(new[] { '=' }, 2);
                    if (parts.Length == 2 && int.TryParse(parts[1], out int value))
                        argb[parts[0]] = value;
                }

                // Color.FromArgb(int) restores alpha as well, so a colour saved with transparency
                // comes back the same.
                Color Pick(string key, Color current) => argb.TryGetValue(key, out int v) ? Color.FromArgb(v) : current;

                ColorMA5 = Pick("MA5", ColorMA5);
                ColorMA20 = Pick("MA20", ColorMA20);
                ColorMA60 = Pick("MA60", ColorMA60);
                ColorMA120 = Pick("MA120", ColorMA120);
                ColorMA240 = Pick("MA240", ColorMA240);
                ColorMA330 = Pick("MA330", ColorMA330);
                ColorMACustom = Pick("MACustom", ColorMACustom);
                ColorMACustom2 = Pick("MACustom2", ColorMACustom2);
                ColorMACustom3 = Pick("MACustom3", ColorMACustom3);
                ColorBollingerBorder = Pick("BolBorder", ColorBollingerBorder);
                ColorBollingerFill = Pick("BolFill", ColorBollingerFill);
                ColorLine = Pick("Line", ColorLine);
                ColorDiagonal = Pick("Diagonal", ColorDiagonal);
                ColorUpperLine = Pick("UpperLine", ColorUpperLine);
                ColorJisu = Pick("Jisu", ColorJisu);
                ColorChoochoolLine = Pick("ChoochoolLine", ColorChoochoolLine);
                ColorChartFigureBg = Pick("ChartFigureBg", ColorChartFigureBg);
                ColorChartDataBg = Pick("ChartDataBg", ColorChartDataBg);
                ColorCandleRising = Pick("CandleRising", ColorCandleRising);
                ColorCandleFalling = Pick("CandleFalling", ColorCandleFalling);
                ColorChartText = Pick("ChartText", ColorChartText);
                ColorChartGrid = Pick("ChartGrid", ColorChartGrid);
                ColorChartFrame = Pick("ChartFrame", ColorChartFrame);
            }
            catch { }
        }

        /// <summary>
        /// Filled by LoadAllBrokerCreds and keyed by 증권사번호, with one entry per broker taken from
        /// that broker's newest account file.
        /// </summary>
        public static readonly Dictionary<int, BrokerCred> BrokerCreds = new Dictionary<int, BrokerCred>();

        /// <summary>
        /// One broker's login data as read from an account file; IsSaveLogin stays true when the
        /// file lacks that key.
        /// </summary>
        public sealed class BrokerCred
        {
            public string LoginId = "";
            public string LoginPw = "";
            public string CertPw = "";
            public bool 실서버여부 = false;
            public bool IsSaveLogin = true;
        }

        /// <summary>
        /// Turning the link on sends GlobalCurrent.현재종목코드 at once, so HTS matches without waiting
        /// for the next code change; turning it off sends nothing. Nothing is sent while
        /// ClassEbest.client is null.
        /// </summary>
        public static void Set_isToHts(bool _isToHts)
        {
            isToHts = _isToHts;

            if (isToHts && ClassEbest.client != null)
            {
                ClassEbest.client.RequestLinkToHTS("&STOCK_CODE", GlobalCurrent.현재종목코드, null);
            }
        }

        /// <summary>
        /// Handler for every current-code change. It forwards only when isToHts is on, the client
        /// exists and the new value has a non-empty 종목코드.
        /// </summary>
        private static void GlobalCurrent_CurrentJmcodeChanged(JM _jm)
        {
            if (_jm != null && !string.IsNullOrEmpty(_jm.종목코드))
            {
                if (isToHts && ClassEbest.client != null)
                {
                    ClassEbest.client.RequestLinkToHTS("&STOCK_CODE", _jm.종목코드, null);
                }
            }
        }

        /// <summary>
        /// The flag is stored in every case; the advise or unadvise call is made only when
        /// ClassEbest.client exists.
        /// </summary>
        public static void Set_isFromHts(bool _isFromHts)
        {
            isFromHts = _isFromHts;

            if (ClassEbest.client != null)
            {
                if (_isFromHts) ClassEbest.client.AdviseLinkFromHTS();
                else ClassEbest.client.UnAdviseLinkFromHTS();
            }
        }

        /// <summary>
        /// Every other path in this class is built from this base, either directly or through
        /// ProfileDir.
        /// </summary>
        private static readonly string HEALER_DIR = LocalPath.Map(@"C:\Healer");

        /// <summary>
        /// The folder name is {R or D}_{증권사번호}_{LoginId}_{현재계좌번호}: 실서버여부 true, broker 3, login
        /// "abc" and account "12345" give R_3_abc_12345 under HEALER_DIR. While the login or
        /// account number is empty, the root folder itself is returned, so profile files land
        /// beside the shared ones. It is recomputed on every access.
        /// </summary>
        public static string ProfileDir
        {
            get
            {
                string _loginId = GlobalValue.LoginId ?? "";
                string _acno = Boyoo.현재계좌번호 ?? "";
                if (string.IsNullOrEmpty(_loginId) || string.IsNullOrEmpty(_acno))
                    return HEALER_DIR;
                string _svrCode = GlobalValue.실서버여부 ? "R" : "D";
                string _folderName = $"{_svrCode}_{GlobalValue.증권사번호}_{_loginId}_{_acno}";
                return Path.Combine(HEALER_DIR, _folderName);
            }
        }

        private static string AccountFilePath => Path.Combine(ProfileDir, "setting_account.ini");

        /// <summary>
        /// Writes the profile file and then the same text to the root folder; LoadAllBrokerCreds
        /// later scans both. When the login or account is empty, ProfileDir is the root and both
        /// writes hit the same file.
        /// </summary>
        public static void SaveAccountSetting()
        {
            try
            {
                if (!Directory.Exists(ProfileDir)) Directory.CreateDirectory(ProfileDir);
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("현재계좌번호=" + Boyoo.현재계좌번호);
                sb.AppendLine("현재계좌비밀번호=" + Boyoo.현재계좌비밀번호);
                // The last-used account and password fall back to the stored 마지막 values when there
                // is no current account, so they survive an empty current account; the password
                // also falls back when only it is empty.
                sb.AppendLine("마지막계좌번호=" + (string.IsNullOrEmpty(Boyoo.현재계좌번호) ? (Boyoo.마지막계좌번호 ?? "") : Boyoo.현재계좌번호));
                sb.AppendLine("마지막계좌비밀번호=" + (string.IsNullOrEmpty(Boyoo.현재계좌번호) || string.IsNullOrEmpty(Boyoo.현재계좌비밀번호) ? (Boyoo.마지막계좌비밀번호 ?? "") : Boyoo.현재계좌비밀번호));
                sb.AppendLine($"운용자금={Boyoo.운용자금}");
                // This unit marker tells LoadAccountSetting that 운용자금 is already in 원; without it
                // the loader multiplies the value by 10000.
                sb.AppendLine("운용자금단위=원");
                sb.AppendLine($"증권사번호={GlobalValue.증권사번호}");
                sb.AppendLine($"실서버여부={GlobalValue.실서버여부}");
                sb.AppendLine("LoginId=" + GlobalValue.LoginId);
                // With IsSaveLogin false both passwords are written as empty strings, so a later
                // load sets them to empty.
                sb.AppendLine("LoginPw=" + (GlobalValue.IsSaveLogin ? (GlobalValue.LoginPw ?? "") : ""));
                sb.AppendLine("CertPw=" + (GlobalValue.IsSaveLogin ? (GlobalValue.CertPw ?? "") : ""));
                sb.AppendLine($"IsSaveLogin={GlobalValue.IsSaveLogin}");
                sb.AppendLine($"MsChoice0={MsChoice0}");
                sb.AppendLine($"MsChoice1={MsChoice1}");
                sb.AppendLine($"MsChoice2={MsChoice2}");
                sb.AppendLine($"MsChoice3={MsChoice3}");
                sb.AppendLine($"HogaTopMost={HogaTopMost}");
                sb.AppendLine($"HogaSinyoung={HogaSinyoung}");
                WriteEncryptedText(AccountFilePath, sb.ToString());

                // backup to root for reference
                if (!Directory.Exists(HEALER_DIR)) Directory.CreateDirectory(HEALER_DIR);
                WriteEncryptedText(Path.Combine(HEALER_DIR, "setting_account.ini"), sb.ToString());
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The file is chosen by ProfileDir at call time, so with no login or account set yet it
        /// reads the root copy. Absent or unparsable keys leave current values alone. The account
        /// number and its password also overwrite the matching 마지막 value, and a 마지막 key read
        /// afterwards takes precedence.
        /// </summary>
        public static void LoadAccountSetting()
        {
            if (!File.Exists(AccountFilePath)) return;
            try
            {
                var dict = ParseIniFile(AccountFilePath);

                if (dict.TryGetValue("현재계좌번호", out string acNo) && !string.IsNullOrEmpty(acNo))
                {
                    Boyoo.현재계좌번호 = acNo;
                    Boyoo.마지막계좌번호 = acNo;
                }

                if (dict.TryGetValue("현재계좌비밀번호", out string acPw) && !string.IsNullOrEmpty(acPw))
                {
                    Boyoo.현재계좌비밀번호 = acPw;
                    Boyoo.마지막계좌비밀번호 = acPw;
                }

                if (dict.TryGetValue("마지막계좌번호", out string lastAcNo) && !string.IsNullOrEmpty(lastAcNo))
                    Boyoo.마지막계좌번호 = lastAcNo;

                if (dict.TryGetValue("마지막계좌비밀번호", out string lastAcPw) && !string.IsNullOrEmpty(lastAcPw))
                    Boyoo.마지막계좌비밀번호 = lastAcPw;                

                // 운용자금=500 with no unit line loads as 5,000,000, while the same value with
                // 운용자금단위=원 stays 500; zero or negative values are never multiplied.
                if (dict.TryGetValue("운용자금", out string fund) && long.TryParse(fund, out long parsedFund))
                {
                    bool _wonUnit = dict.TryGetValue("운용자금단위", out string _ufund) && _ufund == "원";
                    if (!_wonUnit && parsedFund > 0) parsedFund *= 10000; // 하위호환: 기존 만원 단위값을 원으로 변환
                    Boyoo.운용자금 = parsedFund;
                }

                if (dict.TryGetValue("증권사번호", out string broker) && int.TryParse(broker, out int intBroker))
                    GlobalValue.증권사번호 = intBroker;

                if (dict.TryGetValue("실서버여부", out string server) && bool.TryParse(server, out bool boolServer))
                    GlobalValue.실서버여부 = boolServer;

                if (dict.TryGetValue("LoginId", out string login) && !string.IsNullOrEmpty(login))
                    GlobalValue.LoginId = login;

                // LoginPw and CertPw are applied even when empty, so a file saved with IsSaveLogin
                // off clears them in memory.
                if (dict.TryGetValue("LoginPw", out string lw)) GlobalValue.LoginPw = lw ?? "";
                if (dict.TryGetValue("CertPw", out string cw)) GlobalValue.CertPw = cw ?? "";
                if (dict.TryGetValue("IsSaveLogin", out string sl) && bool.TryParse(sl, out bool bsl))
                    GlobalValue.IsSaveLogin = bsl;

                if (dict.TryGetValue("MsChoice0", out string m0) && long.TryParse(m0, out long lm0)) MsChoice0 = lm0;
                if (dict.TryGetValue("MsChoice1", out string m1) && long.TryParse(m1, out long lm1)) MsChoice1 = lm1;
                if (dict.TryGetValue("MsChoice2", out string m2) && long.TryParse(m2, out long lm2)) MsChoice2 = lm2;
                if (dict.TryGetValue("MsChoice3", out string m3) && long.TryParse(m3, out long lm3)) MsChoice3 = lm3;

                if (dict.TryGetValue("HogaTopMost", out string htm) && bool.TryParse(htm, out bool bhtm)) HogaTopMost = bhtm;
                if (dict.TryGetValue("HogaSinyoung", out string hsy) && bool.TryParse(hsy, out bool bhsy)) HogaSinyoung = bhsy;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Clears the dictionary first, so an error or a missing folder leaves it empty. Every
        /// setting_account.ini under HEALER_DIR is parsed, in any subfolder and including the root
        /// copy, and files without a positive 증권사번호 are skipped. Per broker the file with the
        /// latest write time wins, and on equal times a file met later replaces the earlier one.
        /// </summary>
        public static void LoadAllBrokerCreds()
        {
            BrokerCreds.Clear();
            try
            {
                if (!Directory.Exists(HEALER_DIR)) return;
                var best = new Dictionary<int, DateTime>();
                foreach (var file in Directory.GetFiles(HEALER_DIR, "setting_account.ini", SearchOption.AllDirectories))
                {
                    DateTime lastWrite;
                    try { lastWrite = File.GetLastWriteTimeUtc(file); } catch { continue; }
                    Dictionary<string, string> dict;
                    try { dict = ParseIniFile(file); } catch { continue; }
                    if (dict == null) continue;
                    if (!dict.TryGetValue("증권사번호", out string broker) || !int.TryParse(broker, out int intBroker) || intBroker <= 0)
                        continue;
                    DateTime cur;
                    if (best.TryGetValue(intBroker, out cur) && lastWrite < cur) continue; // keep newer/equal
                    best[intBroker] = lastWrite;
                    // A fresh BrokerCred is built for each winning file, so a field missing from
                    // the newer file takes the class default rather than a value from an older
                    // file.
                    var cred = new BrokerCred();
                    if (dict.TryGetValue("LoginId", out string l)) cred.LoginId = l ?? "";
                    if (dict.TryGetValue("LoginPw", out string p)) cred.LoginPw = p ?? "";
                    if (dict.TryGetValue("CertPw", out string c)) cred.CertPw = c ?? "";
                    if (dict.TryGetValue("실서버여부", out string sv) && bool.TryParse(sv, out bool b)) cred.실서버여부 = b;
                    if (dict.TryGetValue("IsSaveLogin", out string sl) && bool.TryParse(sl, out bool bs)) cred.IsSaveLogin = bs;
                    BrokerCreds[intBroker] = cred;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Per profile like the account file, so each login and account keeps its own trade
        /// settings.
        /// </summary>
        private static string TradeFilePath => Path.Combine(ProfileDir, "setting_trade.ini");

        /// <summary>
        /// Writes the three global switches first, then one [code] section per setting;
        /// LoadTradeSetting treats lines before the first section as global. The catch rethrows, so
        /// a failed snapshot or write reaches the caller, unlike the other save methods.
        /// </summary>
        public static void SaveTradeSetting()
        {
            try
            {
                if (!Directory.Exists(ProfileDir)) Directory.CreateDirectory(ProfileDir);

                var sb = new System.Text.StringBuilder();
                // 전체 ON/OFF 상태
                sb.AppendLine($"매수가능={TradingOperation.매수가능}");
                sb.AppendLine($"익절가능={TradingOperation.익절가능}");
                sb.AppendLine($"손절가능={TradingOperation.손절가능}");

                // 종목별 매매설정 저장
                var snap = TradingOperation.Snapshot매매설정();
                // Entries with no setting or no jm are skipped and so are left out of the file.
                foreach (var setting in snap)
                {
                    if (setting == null || setting.jm == null) continue;

                    string code = setting.jm.종목코드;
                    sb.AppendLine($"[{code}]");
                    sb.AppendLine($"기초매수단가={setting.기초매수단가}");
                    sb.AppendLine($"기초보유수량={setting.기초보유수량}");

                    // 매수설정
                    sb.AppendLine($"예약매수스위치={setting.예약매수스위치}");
                    sb.AppendLine($"예약매수금액={setting.예약매수금액}");
                    sb.AppendLine($"예약매수호가={setting.예약매수호가}");
                    sb.AppendLine($"신용매수스위치={setting.신용매수스위치}");

                    // 익절설정
                    sb.AppendLine($"익절스위치={setting.익절스위치}");
                    sb.AppendLine($"익절1_여부수익률이상시매일매도={setting.익절1_여부수익률이상시매일매도}");
                    sb.AppendLine($"익절1_기준수익률={setting.익절1_기준수익률}");
                    sb.AppendLine($"익절2_전고점에닿으면익절={setting.익절2_전고점에닿으면익절}");
                    sb.AppendLine($"익절2_매도비율={setting.익절2_매도비율}");
                    sb.AppendLine($"익절실행수익률1={setting.익절실행수익률1}");
                    sb.AppendLine($"익절실행수익률2={setting.익절실행수익률2}");
                    sb.AppendLine($"익절실행수익률3={setting.익절실행수익률3}");
                    sb.AppendLine($"익절실행수익률4={setting.익절실행수익률4}");
                    sb.AppendLine($"익절실행수익률5={setting.익절실행수익률5}");
                    sb.AppendLine($"익절실행비율1={setting.익절실행비율1}");
                    sb.AppendLine($"익절실행비율2={setting.익절실행비율2}");
                    sb.AppendLine($"익절실행비율3={setting.익절실행비율3}");
                    sb.AppendLine($"익절실행비율4={setting.익절실행비율4}");
                    sb.AppendLine($"익절실행비율5={setting.익절실행비율5}");
                    sb.AppendLine($"익절실행여부1={setting.익절실행여부1}");
                    sb.AppendLine($"익절실행여부2={setting.익절실행여부2}");
                    sb.AppendLine($"익절실행여부3={setting.익절실행여부3}");
                    sb.AppendLine($"익절실행여부4={setting.익절실행여부4}");
                    sb.AppendLine($"익절실행여부5={setting.익절실행여부5}");

                    // 익절완료일자 저장
                    sb.AppendLine($"익절완료일1={setting.익절완료일1}");
                    sb.AppendLine($"익절완료일2={setting.익절완료일2}");
                    sb.AppendLine($"익절완료일3={setting.익절완료일3}");
                    sb.AppendLine($"익절완료일4={setting.익절완료일4}");
                    sb.AppendLine($"익절완료일5={setting.익절완료일5}");

                    // 수익률이상시 매일매도 일자리스트
                    if (setting.익절_수익률이상시매일매도일자리스트 != null && setting.익절_수익률이상시매일매도일자리스트.Count > 0)
                    {
                        // Each date uses format yyyy-MM-dd HH:mm:ss and the list is joined with
                        // '|'. The key is omitted for an empty list, and the loader then leaves
                        // the list as the constructor made it.
                        var dates = new List<string>();
                        foreach (var d in setting.익절_수익률이상시매일매도일자리스트)
                            dates.Add(d.ToString("yyyy-MM-dd HH:mm:ss"));
                        sb.AppendLine($"익절매일매도일자리스트=" + string.Join("|", dates));
                    }

                    // 손절설정
                    sb.AppendLine($"손절스위치={setting.손절스위치}");
                    sb.AppendLine($"손절_호가={setting.손절_호가}");
                    sb.AppendLine($"손절_손실률={setting.손절_손실률}");
                    sb.AppendLine($"손절_5일선하락율={setting.손절_5일선하락율}");
                    sb.AppendLine($"손절_일간하락율={setting.손절_일간하락율}");
                }

                // The file is replaced as a whole, so a code missing from the snapshot disappears
                // from the file.
                WriteEncryptedText(TradeFilePath, sb.ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Splits each line on its first '=' and trims only the whole line, so keys must match the
        /// saved form exactly. A failure anywhere is swallowed, keeping the settings restored
        /// before it.
        /// </summary>
        public static void LoadTradeSetting()
        {
            if (!File.Exists(TradeFilePath)) return;
            try
            {
                var lines = ReadEncryptedLines(TradeFilePath);

                // 종목별 섹션 파싱
                string currentCode = null;
                Dictionary<string, string> currentDict = null;
                var sections = new List<KeyValuePair<string, Dictionary<string, string>>>();
                var globalDict = new Dictionary<string, string>();

                foreach (var line in lines)
                {
                    string t = line.Trim();
                    if (string.IsNullOrEmpty(t)) continue;

                    // 새 종목 섹션 시작
                    if (t.StartsWith("[") && t.EndsWith("]"))
                    {
                        // The code is taken exactly as it stands between the brackets.
                        currentCode = t.Substring(1, t.Length - 2);
                        currentDict = new Dictionary<string, string>();
                        sections.Add(new KeyValuePair<string, Dictionary<string, string>>(currentCode, currentDict));
                        continue;
                    }

                    int idx = t.IndexOf('=');
                    if (idx < 0) continue;

                    string key = t.Substring(0, idx);
                    string val = t.Substring(idx + 1);

                    // Lines before the first section header go to globalDict; after that, every
                    // key belongs to the most recent section.
                    if (currentDict != null)
                    {
                        currentDict[key] = val;
                    }
                    else
                    {
                        globalDict[key] = val;
                    }
                }

                // 전체 상태 복원
                if (globalDict.TryGetValue("매수가능", out string v1) && bool.TryParse(v1, out bool b1)) TradingOperation.매수가능 = b1;
                if (globalDict.TryGetValue("익절가능", out string v2) && bool.TryParse(v2, out bool b2)) TradingOperation.익절가능 = b2;
                if (globalDict.TryGetValue("손절가능", out string v3) && bool.TryParse(v3, out bool b3)) TradingOperation.손절가능 = b3;

                // 종목별 매매설정 복원
                foreach (var section in sections)
                {
                    string code = section.Key;
                    var dict = section.Value;

                    // GlobalValue에서 JM 조회
                    JM jm = null;
                    // Codes not present in GlobalValue.jmDic are skipped and not restored.
                    if (!GlobalValue.jmDic.TryGetValue(code, out jm))
                        continue;

                    // 매매설정 생성
                    if (TradingOperation.매매설정찾기(code) != null)
                        continue;

                    // A code that already has a 매매설정 was skipped above, so loading never
                    // overwrites settings made earlier in this run. Missing or unparsable values
                    // keep whatever the 매매설정 constructor gave them.
                    var setting = new 매매설정(jm);

                    // 기초값 복원
                    if (dict.TryGetValue("기초매수단가", out string v4) && long.TryParse(v4, out long l1)) setting.기초매수단가 = l1;
                    if (dict.TryGetValue("기초보유수량", out string v5) && long.TryParse(v5, out long l2)) setting.기초보유수량 = l2;

                    // 매수설정 복원
                    if (dict.TryGetValue("예약매수스위치", out string v6) && bool.TryParse(v6, out bool b4)) setting.예약매수스위치 = b4;
                    if (dict.TryGetValue("예약매수금액", out string v7) && long.TryParse(v7, out long l3)) setting.예약매수금액 = l3;
                    if (dict.TryGetValue("예약매수호가", out string v8) && long.TryParse(v8, out long l4)) setting.예약매수호가 = l4;
                    if (dict.TryGetValue("신용매수스위치", out string v9) && bool.TryParse(v9, out bool b5)) setting.신용매수스위치 = b5;

                    // 익절설정 복원
                    if (dict.TryGetValue("익절스위치", out string v10) && bool.TryParse(v10, out bool b6)) setting.익절스위치 = b6;
                    if (dict.TryGetValue("익절1_여부수익률이상시매일매도", out string v11) && bool.TryParse(v11, out bool b7)) setting.익절1_여부수익률이상시매일매도 = b7;
                    if (dict.TryGetValue("익절1_기준수익률", out string v12) && double.TryParse(v12, out double d1)) setting.익절1_기준수익률 = d1;
                    if (dict.TryGetValue("익절2_전고점에닿으면익절", out string v13) && bool.TryParse(v13, out bool b8)) setting.익절2_전고점에닿으면익절 = b8;
                    if (dict.TryGetValue("익절2_매도비율", out string v14) && double.TryParse(v14, out double d2)) setting.익절2_매도비율 = d2;
                    if (dict.TryGetValue("익절실행수익률1", out string v15) && double.TryParse(v15, out double d3)) setting.익절실행수익률1 = d3;
                    if (dict.TryGetValue("익절실행수익률2", out string v16) && double.TryParse(v16, out double d4)) setting.익절실행수익률2 = d4;
                    if (dict.TryGetValue("익절실행수익률3", out string v17) && double.TryParse(v17, out double d5)) setting.익절실행수익률3 = d5;
                    if (dict.TryGetValue("익절실행수익률4", out string v18) && double.TryParse(v18, out double d6)) setting.익절실행수익률4 = d6;
                    if (dict.TryGetValue("익절실행수익률5", out string v19) && double.TryParse(v19, out double d7)) setting.익절실행수익률5 = d7;
                    if (dict.TryGetValue("익절실행비율1", out string v20) && double.TryParse(v20, out double d8)) setting.익절실행비율1 = d8;
                    if (dict.TryGetValue("익절실행비율2", out string v21) && double.TryParse(v21, out double d9)) setting.익절실행비율2 = d9;
                    if (dict.TryGetValue("익절실행비율3", out string v22) && double.TryParse(v22, out double d10)) setting.익절실행비율3 = d10;
                    if (dict.TryGetValue("익절실행비율4", out string v23) && double.TryParse(v23, out double d11)) setting.익절실행비율4 = d11;
                    if (dict.TryGetValue("익절실행비율5", out string v24) && double.TryParse(v24, out double d12)) setting.익절실행비율5 = d12;
                    if (dict.TryGetValue("익절실행여부1", out string v25) && bool.TryParse(v25, out bool b9)) setting.익절실행여부1 = b9;
                    if (dict.TryGetValue("익절실행여부2", out string v26) && bool.TryParse(v26, out bool b10)) setting.익절실행여부2 = b10;
                    if (dict.TryGetValue("익절실행여부3", out string v27) && bool.TryParse(v27, out bool b11)) setting.익절실행여부3 = b11;
                    if (dict.TryGetValue("익절실행여부4", out string v28) && bool.TryParse(v28, out bool b12)) setting.익절실행여부4 = b12;
                    if (dict.TryGetValue("익절실행여부5", out string v29) && bool.TryParse(v29, out bool b13)) setting.익절실행여부5 = b13;

                    // 익절완료일자 복원
                    if (dict.TryGetValue("익절완료일1", out string v59) && !string.IsNullOrEmpty(v59)) setting.익절완료일1 = v59;
                    if (dict.TryGetValue("익절완료일2", out string v60) && !string.IsNullOrEmpty(v60)) setting.익절완료일2 = v60;
                    if (dict.TryGetValue("익절완료일3", out string v61) && !string.IsNullOrEmpty(v61)) setting.익절완료일3 = v61;
                    if (dict.TryGetValue("익절완료일4", out string v62) && !string.IsNullOrEmpty(v62)) setting.익절완료일4 = v62;
                    if (dict.TryGetValue("익절완료일5", out string v63) && !string.IsNullOrEmpty(v63)) setting.익절완료일5 = v63;

                    // 수익률이상시 매일매도 일자리스트 복원
                    if (dict.TryGetValue("익절매일매도일자리스트", out string v64) && !string.IsNullOrEmpty(v64))
                    {
                        // Dates that fail to parse are skipped one by one, and parsed ones are
                        // appended to the existing list.
                        var dateStrs = v64.Split('|');
                        foreach (var ds in dateStrs)
                        {
                            if (DateTime.TryParse(ds, out DateTime parsed))
                                setting.익절_수익률이상시매일매도일자리스트.Add(parsed);
                        }
                    }

                    // 손절설정 복원
                    if (dict.TryGetValue("손절스위치", out string v1_m) && bool.TryParse(v1_m, out bool b1_m)) setting.손절스위치 = b1_m;
                    // Each loss-cut value prefers its current key and reads the older key only
                    // when the current one is absent or unparsable.
                    if (dict.TryGetValue("손절_호가", out string v30) && long.TryParse(v30, out long l30)) setting.손절_호가 = l30;
                    else if (dict.TryGetValue("손절1_기준호가", out string v30b) && long.TryParse(v30b, out long l30b)) setting.손절_호가 = l30b; // 구버전 호환
                    if (dict.TryGetValue("손절_손실률", out string v35) && double.TryParse(v35, out double d35)) setting.손절_손실률 = d35;
                    else if (dict.TryGetValue("손절2_손실률", out string v35b) && double.TryParse(v35b, out double d35b)) setting.손절_손실률 = d35b; // 구버전 호환
                    if (dict.TryGetValue("손절_5일선하락율", out string v32) && double.TryParse(v32, out double d32)) setting.손절_5일선하락율 = d32;
                    else if (dict.TryGetValue("손절3_5일선하락율", out string v32b) && double.TryParse(v32b, out double d32b)) setting.손절_5일선하락율 = d32b; // 구버전 호환
                    if (dict.TryGetValue("손절_일간하락율", out string v33) && double.TryParse(v33, out double d33)) setting.손절_일간하락율 = d33;
                    else if (dict.TryGetValue("손절4_일간하락율", out string v33b) && double.TryParse(v33b, out double d33b)) setting.손절_일간하락율 = d33b; // 구버전 호환

                    TradingOperation.매매설정추가(setting);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks files written by WriteEncryptedText; ReadEncryptedLines picks the format by
        /// checking for these bytes at the start.
        /// </summary>
        private static readonly byte[] _dpapiMagic = System.Text.Encoding.ASCII.GetBytes("HLRDP1\n");
        /// <summary>
        /// Used only to read files that lack the header; nothing in this class writes with this
        /// key.
        /// </summary>
        private static readonly byte[] _aesKey = System.Text.Encoding.UTF8.GetBytes("LEGACY_AES_KEY!!");
        private static readonly byte[] _aesIV = System.Text.Encoding.UTF8.GetBytes("LEGACY_AES_IV!!!");

        /// <summary>
        /// Splits each line on the first '=' only, so a value may itself contain '='. Keys and
        /// values are trimmed, lines without '=' are skipped, a repeated key keeps its last value,
        /// and an unreadable file gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> ParseIniFile(string path)
        {
            var dict = new Dictionary<string, string>();
            string[] lines = ReadEncryptedLines(path);
            foreach (var line in lines)
            {
                var parts = line.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                    dict[parts[0].Trim()] = parts[1].Trim();
            }
            return dict;
        }

        /// <summary>
        /// Serialises the temporary-file write and replace within this process, so two saves of one
        /// path cannot interleave on the same .tmp file.
        /// </summary>
        private static readonly object _fileWriteLock = new object();

        /// <summary>
        /// Protects the UTF-8 text with DPAPI in CurrentUser scope, so only the same Windows user
        /// can read it back, and prefixes _dpapiMagic. Errors are not caught here; each caller
        /// decides whether to swallow them.
        /// </summary>
        private static void WriteEncryptedText(string path, string content)
        {
            byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(content ?? "");
            byte[] protectedBytes = System.Security.Cryptography.ProtectedData.Protect(
                plainBytes, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);

            byte[] fileBytes = new byte[_dpapiMagic.Length + protectedBytes.Length];
            Buffer.BlockCopy(_dpapiMagic, 0, fileBytes, 0, _dpapiMagic.Length);
            Buffer.BlockCopy(protectedBytes, 0, fileBytes, _dpapiMagic.Length, protectedBytes.Length);

            lock (_fileWriteLock)
            {
                // 쓰기 도중 강제 종료되어도 기존 파일이 손상되지 않도록 임시 파일에 쓴 뒤 교체
                string tmp = path + ".tmp";
                File.WriteAllBytes(tmp, fileBytes);
                // File.Replace needs an existing target, so the first write of a path moves the
                // temporary file into place instead.
                if (File.Exists(path)) File.Replace(tmp, path, null);
                else File.Move(tmp, path);
            }
        }

        /// <summary>
        /// Tries three forms in order: header plus DPAPI blob, then the headerless AES form, then
        /// plain UTF-8 text. A missing or unreadable file gives an empty array, as does a tagged
        /// file whose blob fails to unprotect; such a file never falls back to the other forms.
        /// </summary>
        private static string[] ReadEncryptedLines(string path)
        {
            if (!File.Exists(path)) return new string[0];

            byte[] fileBytes;
            try { fileBytes = File.ReadAllBytes(path); }
            catch { return new string[0]; }

            // DPAPI magic header present → decrypt
            if (StartsWith(fileBytes, _dpapiMagic))
            {
                try
                {
                    // The blob is everything after the header bytes.
                    byte[] dataBytes = new byte[fileBytes.Length - _dpapiMagic.Length];
                    Buffer.BlockCopy(fileBytes, _dpapiMagic.Length, dataBytes, 0, dataBytes.Length);
                    byte[] plainBytes = System.Security.Cryptography.ProtectedData.Unprotect(
                        dataBytes, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                    return SplitTextLines(System.Text.Encoding.UTF8.GetString(plainBytes));
                }
                catch { return new string[0]; }
            }

            // Legacy AES-encrypted (no magic): decrypt (+ upgrade to DPAPI on next save)
            try
            {
                using (var aes = System.Security.Cryptography.Aes.Create())
                {
                    aes.Key = _aesKey;
                    aes.IV = _aesIV;
                    aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        // Any decryption failure, such as bad padding or a length that is not a
                        // whole number of 16-byte blocks, drops to the plain-text read below.
                        byte[] plainBytes = decryptor.TransformFinalBlock(fileBytes, 0, fileBytes.Length);
                        return SplitTextLines(System.Text.Encoding.UTF8.GetString(plainBytes));
                    }
                }
            }
            catch
            {
                // fallback: plain text (legacy migration)
                try { return File.ReadAllLines(path, System.Text.Encoding.UTF8); }
                catch { return new string[0]; }
            }
        }

        /// <summary>
        /// Compares byte by byte; null data or data shorter than the prefix gives false rather than
        /// an index error.
        /// </summary>
        private static bool StartsWith(byte[] data, byte[] prefix)
        {
            if (data == null || data.Length < prefix.Length) return false;
            for (int i = 0; i < prefix.Length; i++)
                if (data[i] != prefix[i]) return false;
            return true;
        }

        /// <summary>
        /// Splits on CRLF or LF and keeps empty entries, so "a\nb\n" gives a, b and a trailing
        /// empty string; the INI, alarm and trade readers skip such blank lines.
        /// </summary>
        private static string[] SplitTextLines(string text)
        {
            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        /// <summary>
        /// Walks the whole control tree depth-first and hooks every GridView it finds, both in each
        /// grid's ViewCollection and as its MainView. Each call subscribes again, so calling it
        /// twice on one form runs the filter twice per menu, and the second run finds nothing more
        /// to remove.
        /// </summary>
        public static void ApplyGridColumnMenuAll(Control root)
        {
            foreach (Control c in root.Controls)
            {
                if (c is DevExpress.XtraGrid.GridControl gridControl)
                {
                    foreach (DevExpress.XtraGrid.Views.Base.BaseView bv in gridControl.ViewCollection)
                    {
                        if (bv is GridView gridView) ApplyGridColumnMenu(gridView);
                    }
                    if (gridControl.MainView is GridView mainView) ApplyGridColumnMenu(mainView);
                }
                if (c.Controls.Count > 0) ApplyGridColumnMenuAll(c);
            }
        }

        private static void ApplyGridColumnMenu(GridView gv)
        {
            gv.PopupMenuShowing += GridView_PopupMenuShowing;
        }

        /// <summary>
        /// For column header menus only, removes every item whose caption contains neither of the
        /// two sorting-clear captions, leaving just that command. The loop runs from the end so
        /// RemoveAt does not shift items not yet checked.
        /// </summary>
        private static void GridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.MenuType != GridMenuType.Column || e.Menu == null) return;
            for (int i = e.Menu.Items.Count - 1; i >= 0; i--)
            {
                string cap = e.Menu.Items[i].Caption ?? "";
                if (!cap.Contains("Clear All Sorting") && !cap.Contains("모든 정렬 지우기"))
                    e.Menu.Items.RemoveAt(i);
            }
        }
    }
}
