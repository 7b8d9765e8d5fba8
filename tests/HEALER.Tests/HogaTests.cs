/*
 * Checks the tick-size rules: which prices lie on a valid tick in each price band, rounding down
 * or up to a tick, stepping down by ticks with a floor of 1, and upper and lower price limits at
 * 30% trimmed to ticks.
 */
using HEALER;
using Xunit;

namespace HEALER.Tests
{
    public class HogaTests
    {
        [Fact]
        public void 호가단위표_가격대별()
        {
            // 2000 / 5000 / 20000 / 50000 / 200000 / 500000 경계로 1·5·10·50·100·500·1000원
            foreach (long p in new long[] { 1999, 2005, 5010, 20050, 50100, 200500, 501000 })
                Assert.True(HOGASYS.ValidateHogaCheck(p), p.ToString());
            // Each price is off-tick for its band, for example 2003 is not a multiple of 5.
            foreach (long p in new long[] { 2003, 5005, 20010, 50050, 200100, 500500 })
                Assert.False(HOGASYS.ValidateHogaCheck(p), p.ToString());

            // 4999 lies in the 5-won band: rounding down gives 4995 and rounding up gives 5000.
            Assert.Equal(4995, HOGASYS.HogaArrangeDown(4999));
            Assert.Equal(5000, HOGASYS.HogaArrangeUp(4999));
            // 123456 lies in the 100-won band, giving 123400 down and 123500 up.
            Assert.Equal(123400, HOGASYS.HogaArrangeDown(123456));
            Assert.Equal(123500, HOGASYS.HogaArrangeUp(123456));
            Assert.Equal(350000, HOGASYS.HogaArrangeUp(349501));
            Assert.Equal(1999, HOGASYS.HogaArrangeUp(1999));

            // 한 틱 아래: 경계가격은 아래 가격대의 단위로 내려가고 1원 밑으로는 가지 않는다
            Assert.Equal(1999, HOGASYS.GetDown1(2000));
            Assert.Equal(4995, HOGASYS.GetDown1(5000));
            Assert.Equal(19990, HOGASYS.GetDown1(20000));
            Assert.Equal(1, HOGASYS.GetDown1(1));
            Assert.Equal(4990, HOGASYS.GetDownN(5010, 3));   // 5010→5000→4995→4990
            // Three steps below 3 would go under 1, so the result stops at 1.
            Assert.Equal(1, HOGASYS.GetDownN(3, 5));
        }

        [Fact]
        public void 상하한가_30퍼센트_호가맞춤()
        {
            // The upper limit is 9980 + 2990 = 12970, and the lower limit below is 9980 − 2990 =
            // 6990.
            Assert.Equal(12970, HOGASYS.GetCalculSanghanga(9980));    // 폭 2994 → 2990
            Assert.Equal(6990, HOGASYS.GetCalculHahanga(9980));
            Assert.Equal(64900, HOGASYS.GetCalculSanghanga(49950));   // 64930 → 100원 단위 절사
            Assert.Equal(35000, HOGASYS.GetCalculHahanga(49950));     // 34970 → 50원 단위 절상
        }
    }
}
