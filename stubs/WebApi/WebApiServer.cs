// 대역(stand-in): Telegram Bot API(sendMessage), DeepSeek chat completions, 네이버 증권 종목 뉴스 API.
// 진짜 서비스는 여기서 닿을 수 없어 HttpListener 로 http://127.0.0.1:{port}/ 에 같은 모양의 응답을 낸다.
// 토큰/채팅방/API 키/뉴스는 data/webapi.json. 실행: mono WebApiStandIn.exe [port] (기본 18080)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApiStandIn
{
    public sealed class WebApiServer
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly List<(string Token, string ChatId, string Text)> _sent = new List<(string, string, string)>();
        private HttpListener _listener;
        private JObject _data;
        private int _chatRequests;

        /// <summary>받은 텔레그램 메시지 (스냅샷)</summary>
        public List<(string Token, string ChatId, string Text)> TelegramMessages { get { lock (_sent) return _sent.ToList(); } }

        /// <summary>받은 /chat/completions 요청 수</summary>
        public int ChatCompletionRequests => Volatile.Read(ref _chatRequests);

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            new WebApiServer().Start(port);
            Console.WriteLine("WebApi stand-in: http://127.0.0.1:" + port + "/ (Ctrl+C 로 종료)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            _data = JObject.Parse(File.ReadAllText(Path.Combine(Dir, "data", "webapi.json"), Encoding.UTF8));
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await _listener.GetContextAsync(); } catch { break; }
                    _ = Task.Run(() => Handle(ctx));
                }
            });
        }

        public void Stop()
        {
            try { _listener?.Stop(); _listener?.Close(); } catch { }
        }

        private void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            object reply;
            try
            {
                string path = ctx.Request.Url.AbsolutePath, body;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                if (ctx.Request.HttpMethod == "POST" && path.StartsWith("/bot") && path.EndsWith("/sendMessage"))
                    reply = Telegram(path.Substring(4, path.Length - 4 - "/sendMessage".Length), ctx.Request.ContentType, body, ref status);
                else if (ctx.Request.HttpMethod == "POST" && path == "/chat/completions")
                    reply = Chat(ctx.Request.Headers["Authorization"], body, ref status);
                else if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/api/news/stock/"))
                    reply = News(path.Substring("/api/news/stock/".Length), ctx.Request.QueryString);
                else { status = 404; reply = new { error = "not found: " + path }; }
            }
            catch (Exception ex) { status = 500; reply = new { error = ex.Message }; }
            byte[] bytes = new UTF8Encoding(false).GetBytes(JsonConvert.SerializeObject(reply));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        // POST /bot{token}/sendMessage — form 또는 JSON 의 chat_id, text
        private object Telegram(string token, string contentType, string body, ref int status)
        {
            // Parameters are read only from a JSON or url-encoded form body in this stub. The
            // Telegram Bot API also takes them from the URL query string or a multipart form, and
            // neither of those is parsed here.
            Dictionary<string, string> f = (contentType ?? "").Contains("json")
                ? JObject.Parse(body).Properties().ToDictionary(p => p.Name, p => (string)p.Value)
                : body.Split('&').Select(kv => kv.Split(new[] { '=' }, 2)).Where(kv => kv.Length == 2)
                      .ToDictionary(kv => kv[0], kv => Uri.UnescapeDataString(kv[1].Replace('+', ' ')));
            f.TryGetValue("chat_id", out string chatId);
            f.TryGetValue("text", out string text);
            JToken bot = _data["telegram"]["bots"].FirstOrDefault(b => (string)b["token"] == token);
            if (bot == null) return Fail(ref status, 401, "Unauthorized");
            if (string.IsNullOrEmpty(chatId)) return Fail(ref status, 400, "Bad Request: chat_id is empty");
            JToken chat = bot["chats"].FirstOrDefault(c => (string)c["id"] == chatId || "@" + (string)c["username"] == chatId);
            if (chat == null) return Fail(ref status, 400, "Bad Request: chat not found");
            if (string.IsNullOrWhiteSpace(text)) return Fail(ref status, 400, "Bad Request: message text is empty");
            if (text.Length > 4096) return Fail(ref status, 400, "Bad Request: message is too long");
            int id;
            lock (_sent)
            {
                _sent.Add((token, chatId, text));
                // Here message_id is one running count shared by every bot and chat, whereas
                // Telegram numbers messages separately within each chat.
                id = _sent.Count;
                File.AppendAllText(Path.Combine(Dir, "telegram_sent.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + chatId + " " + text.Replace("\n", "\\n") + Environment.NewLine, Encoding.UTF8);
            }
            return new { ok = true, result = new { message_id = id, chat, date = DateTimeOffset.Now.ToUnixTimeSeconds(), text } };
        }

        private static object Fail(ref int status, int code, string description)
        {
            status = code;
            return new { ok = false, error_code = code, description };
        }

        // POST /chat/completions — 답은 받은 메시지로 계산한다 (고정 답 없음)
        private object Chat(string auth, string body, ref int status)
        {
            Interlocked.Increment(ref _chatRequests);
            string key = (auth ?? "").StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
            if (!_data["deepseek"]["keys"].Any(k => (string)k == key))
            {
                status = 401;
                return new { error = new { message = "Authentication Fails, Your api key is invalid", type = "authentication_error", param = (string)null, code = "invalid_request_error" } };
            }
            JObject req = JObject.Parse(body);
            string model = (string)req["model"];
            if (model != "deepseek-chat" && model != "deepseek-reasoner")
            {
                status = 400;
                return new { error = new { message = "Model Not Exist", type = "invalid_request_error" } };
            }
            var msgs = (req["messages"] as JArray ?? new JArray()).ToList();
            string Last(string role) => (string)msgs.LastOrDefault(m => (string)m["role"] == role)?["content"] ?? "";
            string[] lines = Last("user").Split('\n');
            var heads = lines.Where(l => l.TrimStart().StartsWith("- ")).Select(l => l.Trim().Substring(2)).ToList();
            string content = "[" + model + " 대역 답변] 메시지 " + msgs.Count + "개를 받았습니다. 마지막 질문은 \"" + lines[0].Trim()
                + "\"로 시작하는 " + lines.Length + "줄입니다."
                + (heads.Count > 0 ? "\n헤드라인 " + heads.Count + "건 기준 요약:\n" + string.Join("\n", heads.Select(h => "· " + h)) : "");
            string sys = Last("system");
            string reasoning = model == "deepseek-reasoner"
                ? "시스템 지시 " + sys.Length + "자(첫 줄 \"" + sys.Split('\n')[0].Trim() + "\")에 따라 사용자 메시지 " + lines.Length + "줄을 검토했습니다."
                : null;
            // In this stub the answer is built from the incoming message text rather than produced
            // by a model, it has no usage block, and a stream flag in the request is ignored, so
            // one JSON object always comes back where the real chat completions service would send
            // streamed events.
            return new
            {
                id = "chatcmpl-standin-" + ChatCompletionRequests,
                @object = "chat.completion",
                created = DateTimeOffset.Now.ToUnixTimeSeconds(),
                model,
                choices = new[] { new { index = 0, message = new { role = "assistant", content, reasoning_content = reasoning }, finish_reason = "stop" } }
            };
        }

        // GET /api/news/stock/{code}?pageSize=N&page=P — datetime = (오늘 - daysAgo) yyyyMMdd + time
        private object News(string code, System.Collections.Specialized.NameValueCollection q)
        {
            int size = int.TryParse(q["pageSize"], out int s) && s > 0 ? s : 20;
            int page = int.TryParse(q["page"], out int p) && p > 0 ? p : 1;
            var all = (_data["news"][code] ?? new JArray())
                .Select((n, i) => new
                {
                    id = code + "-" + i,
                    officeName = (string)n["officeName"],
                    datetime = DateTime.Today.AddDays(-(int)n["daysAgo"]).ToString("yyyyMMdd") + (string)n["time"],
                    title = (string)n["title"],
                    body = ""
                })
                .OrderByDescending(n => n.datetime).ToList();
            return new[] { new { total = all.Count, items = all.Skip((page - 1) * size).Take(size).ToList() } };
        }
    }
}
