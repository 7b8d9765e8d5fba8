/*
 * Produces a short summary of why a stock moved today. It fetches the stock's news list, keeps
 * only headlines dated today, and asks DeepSeekClient (non-reasoning model, temperature 0.3) to
 * summarise them in Korean. A successful answer is cached per stock code together with the day it
 * was fetched. GetCachedTodayReason returns an entry only while that day is still today. Every
 * failure stage of FetchTodayAsync returns false with a Korean message meant for display.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace HEALER
{
    /// <summary>
    /// 오늘 등락사유: 네이버 종목 뉴스에서 오늘자 헤드라인을 모아 DeepSeek(deepseek-chat)에 요약을 묻는다.
    /// 결과는 종목코드별로 오늘 날짜와 함께 캐시. 주소: 환경변수 NEWS_API_BASE (없으면 https://m.stock.naver.com)
    /// </summary>
    public static class TodayReasonService
    {
        /// <summary>
        /// A 15-second timeout and a browser-like User-Agent are set once for every news request.
        /// </summary>
        private static readonly HttpClient _http;
        // 키: 종목코드, 값: (yyyyMMdd, 사유)
        private static readonly ConcurrentDictionary<string, (string Day, string Text)> _cache
            = new ConcurrentDictionary<string, (string Day, string Text)>();

        static TodayReasonService()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
            _http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (HEALER)");
        }

        private static string BaseUrl
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("NEWS_API_BASE");
                return (string.IsNullOrWhiteSpace(s) ? "https://m.stock.naver.com" : s.Trim()).TrimEnd('/');
            }
        }

        /// <summary>
        /// Today's local date as yyyyMMdd. It is compared as a string against cache entries and
        /// against the start of each news datetime.
        /// </summary>
        private static string Today => DateTime.Now.ToString("yyyyMMdd");

        /// <summary>오늘 캐시된 사유, 없으면 null</summary>
        public static string GetCachedTodayReason(string code)
        {
            (string Day, string Text) v;
            // A stale entry is not removed, only ignored, until a later successful fetch
            // overwrites it.
            return code != null && _cache.TryGetValue(code, out v) && v.Day == Today ? v.Text : null;
        }

        /// <summary>네이버 뉴스 + DeepSeek 로 오늘 등락사유. 실패는 (false, 안내 문구), 예외를 던지지 않는다.</summary>
        public static async Task<(bool ok, string txt)> FetchTodayAsync(string code, string name, string apiKey)
        {
            if (string.IsNullOrEmpty(code)) return (false, "종목코드 없음");
            if (string.IsNullOrEmpty(apiKey)) return (false, "DeepSeek API 키 없음");
            // A blank name falls back to the code, so the prompts show the code both inside and
            // before the parentheses.
            name = string.IsNullOrEmpty(name) ? code : name;
            string today = Today;

            // 1) 네이버 종목 뉴스 — [{"total":N,"items":[{"title","officeName","datetime":"yyyyMMddHHmm"}]}]
            var lines = new List<string>();
            try
            {
                // The code is URL-escaped, and only the first page of 20 items is requested, so
                // headlines beyond that page are not considered.
                using (var resp = await _http.GetAsync(BaseUrl + "/api/news/stock/" + Uri.EscapeDataString(code) + "?pageSize=20&page=1").ConfigureAwait(false))
                {
                    string json = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The body is read before the status check and is dropped on failure.
                    if (!resp.IsSuccessStatusCode) return (false, "네이버 뉴스 조회 실패: HTTP " + (int)resp.StatusCode);
                    // The reply is an array of groups. Items from every group are flattened into
                    // one sequence, and a group without "items" contributes nothing.
                    foreach (JToken item in JArray.Parse(json).SelectMany(g => g["items"] ?? new JArray()))
                    {
                        string dt = (string)item["datetime"] ?? "";
                        string title = WebUtility.HtmlDecode((string)item["title"] ?? "").Trim();
                        // Keeps only items whose datetime starts with today's date and whose title
                        // is not empty after HTML decoding.
                        if (!dt.StartsWith(today) || title.Length == 0) continue;
                        // Characters 8–11 are the hour and minute; for example, a value ending in
                        // 1030 is shown as 10:30. A shorter value gives an empty time.
                        string hm = dt.Length >= 12 ? dt.Substring(8, 2) + ":" + dt.Substring(10, 2) : "";
                        lines.Add("- [" + hm + "] " + title + " (" + (string)item["officeName"] + ")");
                    }
                }
            }
            catch (Exception ex)
            {
                // HTTP failures, timeouts and JSON parse errors in the news step all end here.
                return (false, "네이버 뉴스 조회 실패: " + (ex is TaskCanceledException ? "시간 초과" : ex.GetBaseException().Message));
            }
            if (lines.Count == 0) return (false, "오늘 뉴스 없음 — " + name + "(" + code + ")의 오늘자 뉴스 헤드라인이 없습니다.");

            // 2) DeepSeek 요약
            var messages = new List<object>
            {
                new { role = "system", content = "너는 한국 주식 시황 분석가다. 주어진 오늘 뉴스 헤드라인만 근거로 "
                    + name + "(" + code + ")의 오늘 주가 상승/하락 사유를 한국어 3줄 이내로 요약하라. 근거가 없으면 '뚜렷한 사유 없음'이라고 답하라." },
                new { role = "user", content = "종목: " + name + "(" + code + ")\n오늘(" + DateTime.Now.ToString("yyyy-MM-dd")
                    + ") 뉴스 헤드라인 " + lines.Count + "건:\n" + string.Join("\n", lines) }
            };
            try
            {
                // Non-reasoning model at temperature 0.3; the reasoning part of the returned tuple
                // is discarded.
                var (answer, _) = await DeepSeekClient.AskAsync(apiKey, messages, false, 0.3).ConfigureAwait(false);
                answer = (answer ?? "").Trim();
                if (answer.Length == 0) return (false, "DeepSeek 응답이 비어 있습니다.");
                // Only non-empty answers are cached, under the date captured at the start. A fetch
                // that runs past midnight is therefore stored under the earlier day and is already
                // stale.
                _cache[code] = (today, answer);
                return (true, answer);
            }
            catch (Exception ex)
            {
                // Exceptions from DeepSeekClient already carry a Korean message, so only Message
                // is shown.
                return (false, "DeepSeek 요청 실패: " + ex.Message);
            }
        }
    }
}
