/*
 * Checks that ParseDiscoveredInstrument.Parse picks a Device subclass by model, either from a
 * comma-separated identity string or from an IntrumentInfo already split into fields, and returns
 * null for an unknown model or format.
 */
using AteTest.Instruments;
using Xunit;

namespace AteTest.Tests
{
    public class ParseTests : IClassFixture<AcSourceFixture>
    {
        private readonly AcSourceFixture fixture;

        public ParseTests(AcSourceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RecognisesTheConnectedInstrument()
        {
            // DeviceInfo is the identity that the shared simulator connection reports, and the
            // fields below are what that reply must split into.
            Device device = ParseDiscoveredInstrument.Parse(this.fixture.Visa.DeviceInfo);

            Assert.IsType<PowerSource>(device);
            Assert.Equal("Northwind Power", device.IntrumentInfo.Vendor);
            Assert.Equal("MX45-3Pi", device.IntrumentInfo.Model);
            Assert.Equal("NW1001", device.IntrumentInfo.SerialNo);
            Assert.Equal("2.31", device.IntrumentInfo.FirmareVersion);
            Assert.Equal(IntrumentType.PowerSource, device.IntrumentInfo.IntrumentType);
        }

        [Theory]
        [InlineData("V,CSW5550,1,1.0", "CSWPowerSource")]
        [InlineData("V,AST150,1,1.0", "DcPowerSource")]
        [InlineData("V,ASA20,1,1.0", "DcPowerSource")]
        [InlineData("V,ASM30,1,1.0", "DcPowerSource")]
        [InlineData("V,MX30,1,1.0", "PowerSource")]
        [InlineData("V,3001iX,1,1.0", "PowerSource")]
        [InlineData("V,PLA300,1,1.0", "ElectronicLoad")]
        [InlineData("V,XYZ10,1,1.0", null)]
        [InlineData("not an identity", null)]
        public void PicksTheClassByModel(string identity, string className)
        {
            Device device = ParseDiscoveredInstrument.Parse(identity);

            // Comparing type names lets one theory also cover null results, such as "XYZ10" or a
            // string with no commas.
            Assert.Equal(className, device == null ? null : device.GetType().Name);
        }

        [Fact]
        public void FifthFieldIsFoldedIntoTheFirmware()
        {
            // With five fields, the fourth and fifth are expected to be rejoined with their comma
            // into the firmware version.
            Device device = ParseDiscoveredInstrument.Parse("V,MX30,SN1,1.0,2.0");

            Assert.Equal("SN1", device.IntrumentInfo.SerialNo);
            Assert.Equal("1.0,2.0", device.IntrumentInfo.FirmareVersion);
        }

        [Theory]
        [InlineData("MX30", true)]
        [InlineData("PLA300", false)]
        public void ParsesAnIdentityAlreadySplit(string model, bool recognised)
        {
            // Only Model is set here, so MX30 alone must yield a PowerSource, and PLA300 must not.
            Device device = ParseDiscoveredInstrument.Parse(new IntrumentInfo() { Model = model });

            Assert.Equal(recognised, device is PowerSource);
        }
    }
}
