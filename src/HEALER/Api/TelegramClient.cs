/*
 * Posts text to a Telegram chat through the Bot API, either directly with a detailed result or
 * through an in-process queue. SendMessageFireAndForget takes the token and channel from global
 * settings when it enqueues. The single Drain thread, started in the static constructor, takes
 * items in insertion order and sends each one through SendDetailedAsync, one at a time. Every send
 * attempt, whether it succeeds or fails, is logged with a shortened text preview and only the part
 * of the token before the colon.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HEALER
{
    /// <summary>텔레그램 전송 결과 (설정창 [테스트] 버튼이 상태코드/사유를 보여준다)</summary>
    public sealed class TelegramSendResult
    {
        /// <summary>
        /// True only when the status is 2xx and the parsed body has ok set to true.
        /// </summary>
        public bool Ok;
        public int StatusCode;        // HTTP 상태코드, 네트워크 오류면 0
        public string Description;    // API 의 description, 네트워크 오류면 예외 메시지
    }

    /// <summary>
    /// 텔레그램 Bot API sendMessage 전송.
    /// 알람은 큐에 넣고(SendMessageFireAndForget) 백그라운드 작업 하나가 순서대로 보낸다.
    /// 주소: 환경변수 TELEGRAM_API_BASE (없으면 https://api.telegram.org), 로그: C:\Healer\Log\telegram_yyyyMMdd.log
    /// </summary>
    public static class TelegramClient
    {
        private static readonly HttpClient _http;
        /// <summary>
        /// An unbounded queue of snapshots, so settings changed after enqueueing do not affect
        /// messages already waiting.
        /// </summary>
        private static readonly BlockingCollection<(string Token, string Chat, string Text)> _queue
            = new BlockingCollection<(string Token, string Chat, string Text)>();

        static TelegramClient()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
            // Because the thread is a background thread, it does not keep the process alive at
            // exit. Nothing here calls CompleteAdding, so its loop runs until the process ends.
            var worker = new Thread(Drain) { IsBackground = true, Name = "TelegramSender" };
            worker.Start();
        }

        private static string BaseUrl
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("TELEGRAM_API_BASE");
                return (string.IsNullOrWhiteSpace(s) ? "https://api.telegram.org" : s.Trim()).TrimEnd('/');
            }
        }

        /// <summary>봇 토큰과 채널이 모두 설정됐는지</summary>
        public static bool HasConfig => GlobalSetting.HasTelegram;

        /// <summary>전역 설정의 토큰/채널로 보낼 메시지를 큐에 넣기만 한다. 예외를 던지지 않는다.</summary>
        public static void SendMessageFireAndForget(string text)
        {
            try
            {
                // Without settings the message is logged and dropped, not kept for later.
                if (!HasConfig)
                {
                    MyLog.Write("telegram", "설정 없음 — 전송 생략: " + Preview(text));
                    return;
                }
                // Token and channel are read at this moment, and a null text becomes "".
                _queue.Add((GlobalSetting.TelegramBotToken, GlobalSetting.TelegramChannel, text ?? ""));
            }
            catch (Exception ex)
            {
                MyLog.Write("telegram", "큐 등록 실패: " + ex.Message);
            }
        }

        // 백그라운드 작업: 큐를 순서대로 비운다 (SendDetailedAsync 는 예외를 던지지 않는다)
        private static void Drain()
        {
            // Blocks while the queue is empty and yields items in the order they were added.
            foreach (var m in _queue.GetConsumingEnumerable())
            {
                // Waiting synchronously on each send keeps messages strictly in order on this one
                // thread. The catch is a safety net only, since SendDetailedAsync catches its own
                // errors.
                try { SendDetailedAsync(m.Token, m.Chat, m.Text).GetAwaiter().GetResult(); }
                catch (Exception ex) { MyLog.Write("telegram", "전송 작업 오류: " + ex.Message); }
            }
        }

        /// <summary>sendMessage 1회 전송 후 결과(성공/상태코드/사유). 예외를 던지지 않는다.</summary>
        public static async Task<TelegramSendResult> SendDetailedAsync(string token, string channel, string text)
        {
            var res = new TelegramSendResult();
            try
            {
                // chat_id and text travel in the JSON body and need no URL escaping; only the
                // token goes into the URL path.
                string body = JsonConvert.SerializeObject(new { chat_id = channel ?? "", text = text ?? "" });
                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                using (var resp = await _http.PostAsync(BaseUrl + "/bot" + (token ?? "").Trim() + "/sendMessage", content).ConfigureAwait(false))
                {
                    string json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    res.StatusCode = (int)resp.StatusCode;
                    JObject j = null;
                    try { j = JObject.Parse(json); } catch { }
                    // A 2xx reply whose body does not parse or lacks ok:true still counts as a
                    // failure.
                    res.Ok = resp.IsSuccessStatusCode && j != null && (bool?)j["ok"] == true;
                    // The API's description is used when present. Otherwise a failure reads like
                    // "HTTP 502" followed by the reason phrase, and a success reads "OK".
                    res.Description = (string)j?["description"]
                        ?? (res.Ok ? "OK" : "HTTP " + res.StatusCode + " " + resp.ReasonPhrase);
                }
            }
            catch (Exception ex)
            {
                res.Ok = false;
                res.StatusCode = 0;
                // HttpClient reports its 30-second timeout as a TaskCanceledException, shown as a
                // timeout text. Other errors report the innermost exception's message.
                res.Description = ex is TaskCanceledException ? "시간 초과" : ex.GetBaseException().Message;
            }
            // 토큰은 봇 번호(콜론 앞)만 남긴다
            string bot = (token ?? "").Split(':')[0];
            // For example, the token "123:ABC" is logged as bot=123.
            MyLog.Write("telegram", "bot=" + bot + " chat=" + channel + " ok=" + res.Ok + " status=" + res.StatusCode
                + " desc=" + res.Description + " text=" + Preview(text));
            return res;
        }

        private static string Preview(string text)
        {
            // Line breaks are flattened so the preview stays on one log line: "a\r\nb" becomes "a
            // / b".
            string s = (text ?? "").Replace("\r", " ").Replace("\n", " / ");
            // Text longer than 80 characters is cut to 80 characters plus an ellipsis.
            return s.Length > 80 ? s.Substring(0, 80) + "…" : s;
        }
    }
}
