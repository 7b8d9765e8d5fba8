using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using WebApiStandIn;
using Xunit;

namespace HEALER.Tests
{
    // 대역(stubs/WebApi)을 빈 루프백 포트에 한 번 띄우고 세 서비스 주소를 그쪽으로 돌린다
    public sealed class WebApiFixture : IDisposable
    {
        public const string BotToken = "7000000001:AAStandInHealerAlarmBotToken";   // stubs/WebApi/data/webapi.json
        public const string DeepSeekKey = "sk-standin-healer-0001";
        public readonly WebApiServer Server = new WebApiServer();
        public readonly string TempDir = TestEnv.Dir;

        public WebApiFixture()
        {
            // Port 0 lets the operating system choose a free port. Stopping the listener releases
            // the port so the server can bind to it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string url = "http://127.0.0.1:" + port;
            foreach (var name in new[] { "TELEGRAM_API_BASE", "DEEPSEEK_API_BASE", "NEWS_API_BASE" })
                Environment.SetEnvironmentVariable(name, url);
            Server.Start(port);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("WebApi")]
    public class WebApiCollection : ICollectionFixture<WebApiFixture> { }

    [Collection("WebApi")]
    public class WebApiClientTests
    {
        private readonly WebApiFixture _f;
        public WebApiClientTests(WebApiFixture f) { _f = f; }

        [Fact]
        public async Task 딥시크_답은_보낸_메시지로_만들어지고_틀린_키는_예외()
        {
            var messages = new List<object>
            {
                new { role = "system", content = "룰북: 추세 판정" },
                new { role = "user", content = "캔들 20개 판정 요청\n09:00 71000\n09:01 71100" }
            };
            var (answer, reasoning) = await DeepSeekClient.AskAsync(WebApiFixture.DeepSeekKey, messages, true, 0.0);
            Assert.Contains("캔들 20개 판정 요청", answer);
            Assert.Contains("deepseek-reasoner", answer);
            Assert.Contains("룰북: 추세 판정", reasoning);

            // A wrong key makes the call throw, and the message carries both the status and the
            // reason.
            var ex = await Assert.ThrowsAnyAsync<Exception>(() => DeepSeekClient.AskAsync("sk-wrong", messages, false, 0.0));
            Assert.Contains("401", ex.Message);
            Assert.Contains("api key is invalid", ex.Message);
        }

        [Fact]
        public void API_키는_암호화_저장되고_다시_읽힌다()
        {
            string path = Path.Combine(_f.TempDir, "RoleBook", "deepseek_apikey.txt");
            DeepSeekClient.SaveApiKey("sk-round-trip-42", path);
            // The plain key must not appear in the file, yet loading returns it. A missing file
            // gives null.
            Assert.DoesNotContain("sk-round-trip-42", File.ReadAllText(path));
            Assert.Equal("sk-round-trip-42", DeepSeekClient.LoadApiKey(path));
            Assert.Null(DeepSeekClient.LoadApiKey(Path.Combine(_f.TempDir, "없음.txt")));
        }

        [Fact]
        public async Task 오늘_등락사유는_한번_묻고_캐시에서_다시_준다()
        {
            int before = _f.Server.ChatCompletionRequests;
            var (ok, txt) = await TodayReasonService.FetchTodayAsync("005930", "삼성전자", WebApiFixture.DeepSeekKey);
            Assert.True(ok, txt);
            Assert.Contains("HBM3E", txt);   // 오늘 헤드라인이 DeepSeek 에 전달됐다
            // Only today's headlines are passed on; a headline from two days earlier is dropped.
            Assert.DoesNotContain("실적 전망", txt);   // 이틀 전 헤드라인은 빠진다
            Assert.Equal(txt, TodayReasonService.GetCachedTodayReason("005930"));
            Assert.Equal(before + 1, _f.Server.ChatCompletionRequests);

            // With no news today the call fails, nothing is cached and no chat request is made, so
            // the count stays at before + 1.
            var (ok2, txt2) = await TodayReasonService.FetchTodayAsync("000660", "SK하이닉스", WebApiFixture.DeepSeekKey);
            Assert.False(ok2);
            Assert.Contains("오늘 뉴스 없음", txt2);
            Assert.Null(TodayReasonService.GetCachedTodayReason("000660"));
            Assert.Equal(before + 1, _f.Server.ChatCompletionRequests);
        }
    }
}
