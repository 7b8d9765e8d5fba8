/*
 * Sends a chat-completion request to the DeepSeek API and returns the answer text together with
 * any reasoning text. It also stores the API key as base64 text of bytes encrypted with Windows
 * DPAPI for the current user, and reads it back. SaveApiKey writes exactly the format LoadApiKey
 * reads, and the key that comes back is what callers hand to AskAsync. One shared HttpClient with
 * a five-minute timeout serves every request. The base address is read from the environment on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HEALER
{
    /// <summary>
    /// DeepSeek chat completions 호출 + API 키 파일(DPAPI CurrentUser 암호화, base64 텍스트).
    /// 주소: 환경변수 DEEPSEEK_API_BASE (없으면 https://api.deepseek.com)
    /// </summary>
    public static class DeepSeekClient
    {
        /// <summary>
        /// Created once in the static constructor and shared by all calls. When its 5-minute
        /// Timeout elapses, HttpClient raises a TaskCanceledException, which AskAsync turns into a
        /// timeout message.
        /// </summary>
        private static readonly HttpClient _http;

        static DeepSeekClient()
        {
            // The OR adds TLS 1.2 to whatever protocols are already enabled rather than replacing
            // them, and the setting is process-wide.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            _http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };   // deepseek-reasoner 는 오래 걸린다
        }

        private static string BaseUrl
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("DEEPSEEK_API_BASE");
                // Trailing slashes are cut so that joining "/chat/completions" never yields a
                // double slash.
                return (string.IsNullOrWhiteSpace(s) ? "https://api.deepseek.com" : s.Trim()).TrimEnd('/');
            }
        }

        /// <summary>저장된 키. 파일이 없거나 비어 있으면 null</summary>
        public static string LoadApiKey(string path)
        {
            // A missing path or file gives null. Only malformed base64 or data encrypted under
            // another Windows account reaches the throwing calls below.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            string b64 = File.ReadAllText(path, Encoding.UTF8).Trim();
            // SaveApiKey writes an empty file for a blank key, so such a file reads back as null.
            if (b64.Length == 0) return null;
            // No extra entropy is used, the same as in SaveApiKey. CurrentUser scope means only
            // the same Windows account can decrypt the key.
            byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(b64), null, DataProtectionScope.CurrentUser);
            string key = Encoding.UTF8.GetString(plain).Trim();
            return key.Length == 0 ? null : key;
        }

        /// <summary>키를 암호화해 저장 (폴더 생성). 빈 키는 빈 파일</summary>
        public static void SaveApiKey(string key, string path)
        {
            // GetFullPath resolves a bare file name against the current directory, so dir is not
            // empty even for a name without folders.
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            key = (key ?? "").Trim();
            // A blank key produces an empty file instead of an encrypted empty string.
            string b64 = key.Length == 0 ? ""
                : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(key), null, DataProtectionScope.CurrentUser));
            // Base64 is pure ASCII, so writing it as ASCII reads back unchanged through the UTF-8
            // read in LoadApiKey.
            File.WriteAllText(path, b64, Encoding.ASCII);
        }

        /// <summary>
        /// messages: {role, content} 익명 객체 목록. thinking 이면 deepseek-reasoner, 아니면 deepseek-chat.
        /// 반환 (본문, 추론 과정 또는 ""). 실패(2xx 아님)는 상태코드와 API 오류 메시지를 담은 예외.
        /// </summary>
        public static async Task<(string answer, string reasoning)> AskAsync(string apiKey, List<object> messages, bool thinking, double temperature)
        {
            // messages is serialized as given, so each item must already have role and content
            // properties. stream=false asks for one complete JSON reply.
            string body = JsonConvert.SerializeObject(new
            {
                model = thinking ? "deepseek-reasoner" : "deepseek-chat",
                messages,
                temperature,
                stream = false
            });
            using (var req = new HttpRequestMessage(HttpMethod.Post, BaseUrl + "/chat/completions"))
            {
                // A null key still sends the header, with nothing after "Bearer ".
                req.Headers.TryAddWithoutValidation("Authorization", "Bearer " + (apiKey ?? "").Trim());
                req.Content = new StringContent(body, Encoding.UTF8, "application/json");
                HttpResponseMessage resp;
                // Network errors and timeouts are rewrapped as plain Exceptions with a Korean
                // message, so a caller can show ex.Message as it is.
                try { resp = await _http.SendAsync(req).ConfigureAwait(false); }
                catch (HttpRequestException ex) { throw new Exception("DeepSeek 연결 실패: " + ex.GetBaseException().Message, ex); }
                catch (TaskCanceledException ex) { throw new Exception("DeepSeek 응답 시간 초과", ex); }
                using (resp)
                {
                    string json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    JObject j = null;
                    // If parsing fails, j stays null, and a non-JSON error page still reaches the
                    // status check with its raw text as the message.
                    try { j = JObject.Parse(json); } catch { }
                    if (!resp.IsSuccessStatusCode)
                    {
                        string msg = (string)j?["error"]?["message"];
                        // With no API error message, the raw body is used, cut to 200 characters;
                        // for example, a 5000-character HTML page keeps only its first 200.
                        if (string.IsNullOrEmpty(msg)) msg = json.Length > 200 ? json.Substring(0, 200) : json;
                        throw new Exception("DeepSeek 오류 (HTTP " + (int)resp.StatusCode + "): " + msg);
                    }
                    // Only the first choice is read. A missing field and an unparsed body both end
                    // in the format exception below.
                    JToken m = j?["choices"]?[0]?["message"];
                    if (m == null) throw new Exception("DeepSeek 응답 형식 오류: choices 없음");
                    // A missing content or reasoning_content becomes "", so neither tuple item is
                    // ever null.
                    return ((string)m["content"] ?? "", (string)m["reasoning_content"] ?? "");
                }
            }
        }
    }
}
