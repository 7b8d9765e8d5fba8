using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace HEALER.Tests
{
    [Collection("WebApi")]
    public class TelegramClientTests
    {
        private readonly WebApiFixture _f;
        public TelegramClientTests(WebApiFixture f) { _f = f; }

        [Fact]
        public void 알람_메시지는_큐를_거쳐_설정된_채널로_간다()
        {
            GlobalSetting.TelegramBotToken = WebApiFixture.BotToken;
            GlobalSetting.TelegramChannel = "@healer_alarm";
            // The Guid makes the text unique, so messages from other tests cannot satisfy the
            // check.
            string text = "🔔 삼성전자 71,000 상방돌파\n현재가 71,100 " + Guid.NewGuid();
            TelegramClient.SendMessageFireAndForget(text);

            // Polls at most 100 × 50 ms, about 5 seconds, because the send is not awaited.
            for (int i = 0; i < 100 && !_f.Server.TelegramMessages.Any(m => m.Text == text); i++) Thread.Sleep(50);
            Assert.Contains(_f.Server.TelegramMessages, m => m.Text == text && m.ChatId == "@healer_alarm" && m.Token == WebApiFixture.BotToken);
        }

        [Fact]
        public async Task 잘못된_토큰은_401과_사유를_돌려주고_로그에_남는다()
        {
            TelegramSendResult res = await TelegramClient.SendDetailedAsync("123:WRONG", "@healer_alarm", "테스트");
            Assert.False(res.Ok);
            Assert.Equal(401, res.StatusCode);
            Assert.Equal("Unauthorized", res.Description);
            // The log file is named after today's date, so the detailed send writes to it
            // immediately.
            string log = File.ReadAllText(Path.Combine(_f.TempDir, "Log", "telegram_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));
            Assert.Contains("status=401", log);
        }
    }
}
