/*
 * Checks the multi-output command table in both directions. A name and a channel give the SCPI
 * string with <n> filled in, as Voltage on channel 2 gives sour2:volt, and a template gives the
 * name back. EmptyCommand gives an empty string, and a filled-in string is not found.
 */
using Instruments.Devices;
using Xunit;

namespace AteTest.Tests
{
    public class CommandCacheTests
    {
        private readonly MultiOpCommandCache commandCache = new MultiOpCommandCache();

        [Fact]
        public void LooksUpCommands()
        {
            Assert.Equal("sour2:volt", this.commandCache.GetCommand(CommandNames.Voltage, 2));
            Assert.Equal(CommandNames.Voltage, this.commandCache.GetCommandBySCPI("sour<n>:volt"));
            Assert.Equal("outp1:state", DCCommandCache.GetCommand(CommandNames.OutpState));
        }

        [Fact]
        public void UnknownNamesAndFilledInStringsAreNotFound()
        {
            Assert.Equal(string.Empty, this.commandCache.GetCommand(CommandNames.EmptyCommand));
            Assert.Equal(CommandNames.EmptyCommand, this.commandCache.GetCommandBySCPI("sour2:volt"));
        }
    }
}
