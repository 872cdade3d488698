/*
 * Drives a PowerSource against the simulated source over TCP/IP and checks what reaches the
 * instrument, using raw QueryString calls on the same link. Each test builds its own PowerSource
 * from the simulator's identity, but all tests share one fixture. The constructor therefore
 * restores the simulator's state first. It then wires the link in before anything else runs. Some
 * tests push simulator state directly with WriteString(..., false, 0) to set up cases such as
 * unknown mode names, missing options or a comma decimal culture.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using AteTest.Classes;
using AteTest.Instruments;
using AteTest.Instruments.Enums;
using Xunit;

namespace AteTest.Tests
{
    public class PowerSourceTests : IClassFixture<AcSourceFixture>
    {
        private readonly NiVisaCOM visa;
        private readonly PowerSource powerSource;

        public PowerSourceTests(AcSourceFixture fixture)
        {
            // xUnit makes a new instance for every test but shares the fixture, so without this
            // reset one test's writes would leak into the next.
            fixture.Restore();
            this.visa = fixture.Visa;
            // The cast relies on the simulator identifying as a PowerSource, which ParseTests
            // checks.
            this.powerSource = (PowerSource)ParseDiscoveredInstrument.Parse(this.visa.DeviceInfo);
            this.powerSource.Communication = this.visa;
            // Communication is assigned before UpdateVisaInterface is called; after that, the
            // settings reached through powerSource talk to the simulator over this link.
            this.powerSource.UpdateVisaInterface();
        }

        [Fact]
        public void LooksAfterThePowerSource()
        {
            OptOption options = this.powerSource.ReadDeviceOptions();
            Assert.True(options.SCPI && options.ADV && options.CLKLOC && options.LAN);
            Assert.False(options.FC);

            this.powerSource.CheckMasterOrSlave();
            Assert.Equal(MASTAUXSTAN.MAST, this.powerSource.MASTER_AUX_SLAVE);

            // The range is moved off its default so Reset has something to undo: 300 before, 150
            // expected after.
            this.visa.WriteString("volt:rang 300");
            this.powerSource.Reset();
            Assert.Equal("150", this.visa.QueryString("volt:rang?"));
            this.powerSource.ClearFault();
            Assert.Equal(string.Empty, this.visa.QueryString("outp:prot:cle?"));
            Assert.False(this.powerSource.CheckforError().IsError);
        }

        [Fact]
        public void OptionsAreSubstringsAndStaySet()
        {
            Assert.True(this.powerSource.ReadDeviceOptions().SNK);
            Assert.False(this.powerSource.OPT.MB);

            // Option names are matched as substrings, so the single option MBAUTO sets both MB and
            // MBAuto. CLKLOC was read as true earlier and must still be true, even though the new
            // option string lacks it.
            this.visa.WriteString("*opt MBAUTO", false, 0);
            OptOption options = this.powerSource.ReadDeviceOptions();

            Assert.True(options.MB && options.MBAuto);
            Assert.True(options.CLKLOC);
        }

        [Fact]
        public void CheckforErrorReportsTheQueuedError()
        {
            // An unknown header queues a SCPI error, which CheckforError must report verbatim.
            this.visa.QueryString("nosuch?");

            OperationResult result = this.powerSource.CheckforError();

            Assert.True(result.IsError);
            Assert.Equal("-113,Undefined header", result.ErrorMessage);
        }

        [Fact]
        public void ReadsAndSetsThePowerSourceSettings()
        {
            PowerSource source = this.powerSource;
            source.OutputRelay.Write(OPENCLOSED.CLOSED);
            Assert.Equal(OPENCLOSED.CLOSED, source.OutputRelay.Read());
            // XgOutputRelay is built directly on the link, and CLOSED must read back from the
            // instrument as "ON".
            XgOutputRelay xgOutputRelay = new XgOutputRelay() { viscom = this.visa };
            xgOutputRelay.Write(OPENCLOSED.CLOSED);
            Assert.Equal("ON", this.visa.QueryString("outp?"));
            Assert.Equal(OPENCLOSED.CLOSED, xgOutputRelay.Read());

            source.VoltageRange.ReadnSetRanges(ACDC.AC);
            Assert.Equal(LOWHIGH.LOW, source.VoltageRange.Read().LOWHIGH);
            // Index 1 of the AC table is the high range, so the reading moves from LOW to HIGH.
            source.VoltageRange.Write(source.VoltageRange.ACRanges[1]);
            Assert.Equal(LOWHIGH.HIGH, source.VoltageRange.Read().LOWHIGH);

            source.OutputMode.Write(ACDC.DC);
            Assert.Equal(ACDC.DC, source.OutputMode.Read());
            source.PhaseMode.Write(ONETHREE.ONE);
            Assert.Equal("onep", this.visa.QueryString("syst:conf:nout?"));
            Assert.Equal(ONETHREE.ONE, source.PhaseMode.Read());
            source.FreqMode.Write(FREQMODES.SWE);
            Assert.Equal(FREQMODES.SWE, source.FreqMode.Read());
            source.SensMode.Write(INTEXT.EXT);
            Assert.Equal(INTEXT.EXT, source.SensMode.Read());
            source.VoltRef.Write(INTEXTRPV.RPV);
            Assert.Equal(INTEXTRPV.RPV, source.VoltRef.Read());
            source.PonsClock.Write(MASTAUXSTAN.AUX);
            Assert.Equal(MASTAUXSTAN.AUX, source.PonsClock.Read());

            MinMax frequencyLimit = source.FrequencyLimit.Read();
            Assert.Equal(45, frequencyLimit.Min);
            Assert.Equal(1000, frequencyLimit.Max);
            Assert.Equal(16.5, source.OutputPhases.GetPhaseItem(PhaseEnum.B).CurrentMax.Read());
            // Reading phase B's current limit leaves the instrument selection at 2.
            Assert.Equal("2", this.visa.QueryString("inst:nsel?"));
        }

        [Fact]
        public void WritesNothingWithoutAChange()
        {
            // Each value written matches what the simulator already holds, so no write may pass
            // through the counting link.
            CountingLink link = new CountingLink(this.visa);
            new OutputMode() { viscom = link }.Write(ACDC.AC);
            new FreqMode() { viscom = link }.Write(FREQMODES.FIX);
            new SensMode() { viscom = link }.Write(INTEXT.INT);
            new VoltRef() { viscom = link }.Write(INTEXTRPV.INT);
            new PONSCLOCK() { viscom = link }.Write(MASTAUXSTAN.MAST);
            // Even when nout reads back as FIX, writing ONE must send nothing and leave FIX in
            // place.
            this.visa.WriteString("syst:conf:nout FIX", false, 0);
            new PhaseMode() { viscom = link }.Write(ONETHREE.ONE);

            Assert.Equal(0, link.Writes);
            Assert.Equal("FIX", this.visa.QueryString("syst:conf:nout?"));
        }

        [Theory]
        [InlineData("SCPI", "MAST", MASTAUXSTAN.STAN)]
        [InlineData("LKM", "MAST", MASTAUXSTAN.MAST)]
        [InlineData("LKM", "AUX", MASTAUXSTAN.STAN)]
        [InlineData("LKS", "AUX", MASTAUXSTAN.AUX)]
        [InlineData("CLK/LOC", "AUX", MASTAUXSTAN.AUX)]
        public void ClockRoleNeedsTheMatchingOption(string options, string role, MASTAUXSTAN expected)
        {
            // A clock role reads back only when an option allows it: MAST needs LKM, and AUX needs
            // LKS or CLK/LOC. For example, LKM with AUX reads as STAN.
            this.visa.WriteString(string.Format("*opt {0};pons:cloc {1}", options, role), false, 0);

            Assert.Equal(expected, this.powerSource.PonsClock.Read());
        }

        [Fact]
        public void VoltageRangeTablesFollowTheOutputMode()
        {
            VoltageRange voltageRange = this.powerSource.VoltageRange;
            voltageRange.ReadnSetRanges(ACDC.AC);
            // In DC mode with this limit, the DC table gets two entries and the AC table keeps its
            // three. A range of 600 is not in the DC table, so Read returns null. Back in AC mode,
            // the same 600 reads as XV.
            this.visa.WriteString("source:mode DC;lim:volt 0,300,0.0000;volt:rang 600", false, 0);
            voltageRange.ReadnSetRanges(ACDC.DC);

            Assert.Equal(3, voltageRange.ACRanges.Count);
            Assert.Equal(2, voltageRange.DCRanges.Count);
            Assert.Null(voltageRange.Read());
            this.visa.WriteString("source:mode AC", false, 0);
            Assert.Equal(LOWHIGH.XV, voltageRange.Read().LOWHIGH);
        }

        [Fact]
        public void ModeReadsFailOnRepeatedErrorsAndUnknownNames()
        {
            PowerSource source = this.powerSource;
            this.visa.WriteString("source:mode Error;freq:mode Error;volt:sens Error;volt:ref Error;volt:rang Error", false, 0);
            Action[] reads = { () => source.OutputMode.Read(), () => source.FreqMode.Read(), () => source.SensMode.Read(),
                () => source.VoltRef.Read(), () => source.VoltageRange.Read() };
            foreach (Action read in reads)
                Assert.Throws<AggregateException>(() => Task.Run(read).Wait(5000));

            this.visa.WriteString("freq:mode SWEEP", false, 0);
            // While the mode reads back as SWEEP, writing CW must throw ArgumentException.
            Assert.Throws<ArgumentException>(() => source.FreqMode.Write(FREQMODES.CW));
        }

        [Fact]
        public void NumbersKeepTheirPointInACommaCulture()
        {
            PowerSource source = this.powerSource;
            this.visa.WriteString("volt:rang 150.0;lim:volt 0,300,600.0;lim:freq 45.5,1000", false, 0);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so any culture-dependent parse or
            // format would misread 150.0, 45.5 or 157.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                source.VoltageRange.ReadnSetRanges(ACDC.AC);
                Assert.Equal(LOWHIGH.LOW, source.VoltageRange.Read().LOWHIGH);
                Assert.Equal(600, source.VoltageRange.ACRanges[2].Range);
                Assert.Equal(45.5, source.FrequencyLimit.Read().Min);
                Assert.Equal(16.5, source.OutputPhases.GetPhaseItem(PhaseEnum.A).CurrentMax.Read());
                source.VoltageRange.Write(new VoltageRangeValue() { Range = 157.5 });
                Assert.Equal("157.5", this.visa.QueryString("volt:rang?"));
            }
            finally
            {
                // Restored in finally so that a failed assertion doesn't leave the thread in the
                // German culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SettingWritesCommandSpaceValueAndReadsItBack()
        {
            // Write sends the command, a space and the value. The test expects Read and
            // DeviceValue to return the same "120".
            SingleValueSetting voltage = this.powerSource.OutputPhases.GetPhaseItem(PhaseEnum.A).Voltage;
            voltage.Write("120");
            Assert.Equal("120", this.visa.QueryString("volt?"));
            Assert.Equal("120", voltage.Read());
            Assert.Equal("120", voltage.DeviceValue);

            new MultiValueSetting("freq?", "freq", this.visa).Write("60");
            Assert.Equal("60", this.visa.QueryString("freq?"));
        }
    }
}
