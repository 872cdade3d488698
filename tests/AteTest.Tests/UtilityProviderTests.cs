/*
 * Checks UtilityProvider's string helpers: reply trimming, SCPI channel lists, slot prefixes,
 * decimal counts and truncation.
 */
using Xunit;

namespace AteTest.Tests
{
    public class UtilityProviderTests
    {
        [Fact]
        public void ShapesChannelsRepliesAndNumbers()
        {
            Assert.Equal("5.0,OK", UtilityProvider.TrimResponse("\"5.0,OK\"\r\n"));
            Assert.Equal("(@1),(@2)", UtilityProvider.ParseChannelsToSCPICommand("1, 2"));
            Assert.Equal("(@3)", UtilityProvider.ParseChannelsToSCPICommand("3"));
            Assert.Equal("2005,2006", UtilityProvider.AppendSlotNoToChannels("5,6", 2));
            Assert.Equal(3, UtilityProvider.GetDecimalLength("12.345"));
            Assert.Equal(0, UtilityProvider.GetDecimalLength("12"));
            Assert.Equal(1.23, UtilityProvider.TruncateDecimal(1.239, 2));
        }

        [Theory]
        [InlineData("5,1033", "2005,1033")]
        [InlineData("1033", "1033")]
        [InlineData("32", "2032")]
        public void ChannelsAbove32KeepTheirNumber(string channels, string expected)
        {
            // With slot 2, channels up to 32 get 2000 added (32 becomes 2032), while 1033 stays as
            // it is.
            Assert.Equal(expected, UtilityProvider.AppendSlotNoToChannels(channels, 2));
        }
    }
}
