using HEALER;
using Xunit;

namespace HEALER.Tests
{
    public class HogaSysTests
    {
        [Fact]
        public void 호가단위_구간별로_유효가격을_가른다()
        {
            Assert.True(HOGASYS.ValidateHogaCheck(1999));
            Assert.False(HOGASYS.ValidateHogaCheck(2003));
            Assert.True(HOGASYS.ValidateHogaCheck(2005));
            Assert.False(HOGASYS.ValidateHogaCheck(20010));
            Assert.True(HOGASYS.ValidateHogaCheck(20050));
        }
    }
}
