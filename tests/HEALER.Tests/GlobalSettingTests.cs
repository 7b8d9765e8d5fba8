/*
 * Round-trips three kinds of settings through their files under ProfileDir. Each test sets values
 * in memory, saves, clears or removes them, then loads and checks that the same values come back.
 * Trade settings need the stock master loaded, so the class sits in the shared session collection.
 */
using System.IO;
using Xunit;

namespace HEALER.Tests
{
    // 설정 파일 저장 → 불러오기 (계좌 · 매매 · 알람). 매매설정은 종목 마스터가 있어야 불러오므로 LS 컬렉션에서.
    [Collection("LS")]
    public class GlobalSettingTests
    {
        /// <summary>
        /// Taking the fixture makes xUnit create the shared session, and with it the stock master,
        /// before these tests run.
        /// </summary>
        public GlobalSettingTests(LsSessionFixture f) { }

        [Fact]
        public void 계좌_설정은_암호화되어_저장되고_다시_읽힌다()
        {
            Boyoo.운용자금 = 12340000;
            GlobalSetting.MsChoice0 = 7777;
            GlobalSetting.SaveAccountSetting();
            string file = Path.Combine(GlobalSetting.ProfileDir, "setting_account.ini");
            // The saved file must not contain the plain field name, so the content is not written
            // as readable key/value text.
            Assert.DoesNotContain("운용자금", File.ReadAllText(file));

            // Zeroing both values means only LoadAccountSetting can bring them back.
            Boyoo.운용자금 = 0;
            GlobalSetting.MsChoice0 = 0;
            GlobalSetting.LoadAccountSetting();
            Assert.Equal(12340000, Boyoo.운용자금);
            Assert.Equal(7777, GlobalSetting.MsChoice0);
        }

        [Fact]
        public void 매매설정은_종목별로_저장되고_다시_읽힌다()
        {
            // A reservation-buy setting for one stock, with its switch, amount and price all set
            // so that each can be checked after reload.
            var m = new 매매설정(GlobalValue.jmDic["068270"]) { 예약매수스위치 = true, 예약매수금액 = 3000000, 예약매수호가 = 150000 };
            TradingOperation.매매설정추가(m);
            GlobalSetting.SaveTradeSetting();
            string file = Path.Combine(GlobalSetting.ProfileDir, "setting_trade.ini");
            byte[] saved = File.ReadAllBytes(file);
            TradingOperation.매매설정제거("068270");             // 제거는 곧바로 파일에서도 지운다
            Assert.Null(TradingOperation.매매설정찾기("068270"));

            // Writing back the bytes captured before removal simulates a restart that finds the
            // saved file.
            File.WriteAllBytes(file, saved);                      // 재시작: 저장돼 있던 파일을 불러온다

            GlobalSetting.LoadTradeSetting();
            매매설정 back = TradingOperation.매매설정찾기("068270");
            Assert.True(back.예약매수스위치);
            Assert.Equal(3000000, back.예약매수금액);
            Assert.Equal(150000, back.예약매수호가);
        }

        [Fact]
        public void 알람은_가격슬롯별로_저장되고_불러오면_같은_알람이_된다()
        {
            GlobalSetting.LoadAlarmSetting();                 // 불러오기 전에는 저장하지 않는다
            var a = new AlarmSetting("105560", "KB금융");
            a.가격[0] = 90000; a.이상[0] = true;
            a.가격[2] = 70000; a.이상[2] = false;
            AlarmOperation.알람저장(a);
            GlobalSetting.SaveAlarmSetting();
            AlarmOperation.알람제거("105560");

            GlobalSetting.LoadAlarmSetting();
            AlarmSetting back = AlarmOperation.알람찾기("105560");
            // Only slots 0 and 2 were set; slots 1 and 3 must come back as 0 and false, so all
            // four slots round-trip.
            Assert.Equal(new double[] { 90000, 70000, 0, 0 }, back.가격);
            Assert.Equal(new[] { true, false, false, false }, back.이상);
        }
    }
}
