/*
 * Drives a DcPowerSource against a simulated DC source run by the class fixture, which the
 * constructor restores first. The device is parsed from the session's identity reply and is given
 * the session before UpdateVisaInterface is called. The tests cover setting and reading values,
 * the output relay, fault clearing, the error check, and how many times SetVoltage writes.
 */
using AteTest.Instruments;
using AteTest.Instruments.Enums;
using Instruments.Devices;
using Xunit;

namespace AteTest.Tests
{
    public class DcPowerSourceTests : IClassFixture<DcSourceFixture>
    {
        private readonly NiVisaCOM visa;
        private readonly DcPowerSource dcPowerSource;

        public DcPowerSourceTests(DcSourceFixture fixture)
        {
            fixture.Restore();
            this.visa = fixture.Visa;
            this.dcPowerSource = (DcPowerSource)ParseDiscoveredInstrument.Parse(this.visa.DeviceInfo);
            this.dcPowerSource.Communication = this.visa;
            this.dcPowerSource.UpdateVisaInterface();
        }

        [Fact]
        public void DrivesTheDcPowerSource()
        {
            DcPowerSource source = this.dcPowerSource;
            source.SetVoltage("5");
            Assert.Equal("5", source.GetVoltage());
            // Reset leads the simulator to reload its state file, so the voltage goes back to the
            // "0" stored there.
            source.Reset();
            Assert.Equal("0", source.GetVoltage());

            source.SetCurrent("2.5");
            Assert.Equal("2.5", source.GetCurrent());
            source.SetPower("50");
            Assert.Equal("50", this.visa.QueryString("sour1:pow?"));
            // The measured values come from the simulator's table for the measure queries, so the
            // settings made above leave them unchanged.
            Assert.Equal("0.002", source.MeasureVoltage());
            Assert.Equal("0.001", source.MeasureCurrent());
            Assert.Equal("0", source.MeasurePower());
            source.SetSenseMode(OutputSense.Remote);
            Assert.Equal("1", source.GetSenseMode());
            source.OutputRelay.Write(OPENCLOSED.CLOSED);
            // A fresh DCOutputRelay on the same link reads CLOSED, which shows the relay state
            // lives in the instrument and not in the object.
            Assert.Equal(OPENCLOSED.CLOSED, new DCOutputRelay() { viscom = this.visa }.Read());

            source.ClearFault();
            // An empty reply with no error queued means the simulator now holds a *cls1 header. An
            // unknown header would also answer empty but would queue -113, which would make the
            // next check fail.
            Assert.Equal(string.Empty, this.visa.QueryString("*cls1?"));
            Assert.False(source.CheckforError().IsError);
        }

        [Theory]
        [InlineData("5", 1)]
        [InlineData("NaN", 3)]
        public void SetVoltageWritesUntilTheReadbackMatches(string voltage, int writes)
        {
            // With "5", the readback is expected to match after one write. With "NaN", the value
            // is expected to be written three times.
            CountingLink link = new CountingLink(this.visa);

            new DcPowerSource() { Communication = link }.SetVoltage(voltage);

            Assert.Equal(writes, link.Writes);
        }

        [Fact]
        public void CheckforErrorReportsTheQueuedError()
        {
            // This queues -113 in the simulator, and CheckforError has to report it.
            this.visa.QueryString("nosuch?");

            Assert.True(this.dcPowerSource.CheckforError().IsError);
        }
    }
}
