/*
 * Aggregates one controller object per instrument setting (relay, mode, phases, ranges, limits,
 * clock role and so on) and wires them to the single VISA interface held by the Device base. The
 * constructor builds the parts with no interface; UpdateVisaInterface must run after Communication
 * is set and before any part is read or written, because each part sends its commands through its
 * own viscom reference. Beside the parts, the class parses the option string into OPT, resets and
 * clears the unit, records its clock role, and reports the instrument's error queue.
 */
using AteTest.Classes;
using PowerSeries.Common.Logging;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class serves as a complete controller for the Power Source in ATE setup
    /// </summary>
    public class PowerSource : Device
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerSource"/> class.
        /// </summary>
        public PowerSource()
        {
            // Parts are created without a communication link; their viscom stays unset until
            // UpdateVisaInterface copies Communication into them.
            this.OutputRelay = new OutputRelay();
            this.OutputMode = new OutputMode();
            this.PhaseMode = new PhaseMode();
            this.Frequency = new Frequency();
            // OutputPhases receives this instance so its phase items can reach the parent device.
            OutputPhases = new OutputPhaseItems(this);

            this.VoltageRange = new VoltageRange();
            this.ALC = new ALC();
            this.CVCC = new CurrentProtection();
            this.FrequencyLimit = new FrequencyLimit();
            this.SensMode = new SensMode();
            this.VoltRef = new VoltRef();
            OPT = new OptOption();
            this.FreqMode = new FreqMode();
            PonsClock = new PONSCLOCK();
            this.CalibratrionCommands = new CalibratrionCommands();
            this.CalCofficients = new CalCofficients();
        }

        public OutputMode OutputMode { get; set; }
        public PhaseMode PhaseMode { get; set; }

        /// <summary>
        /// Gets or sets the output relay.
        /// </summary>
        /// <value>
        /// The output relay.
        /// </value>

        public OutputRelay OutputRelay { get; set; }

        /// <summary>
        /// Gets or sets the frequency.
        /// </summary>
        /// <value>
        /// The frequency.
        /// </value>

        public Frequency Frequency { get; set; }

        public OutputPhaseItems OutputPhases { get; set; }

        /// <summary>
        /// Gets or sets the voltage range.
        /// </summary>
        /// <value>
        /// The voltage range.
        /// </value>
        public VoltageRange VoltageRange { get; set; }

        /// <summary>
        /// Gets or sets a ALC.
        /// </summary>
        public ALC ALC { get; set; }

        /// <summary>
        /// Gets or sets CVCC.
        /// </summary>
        public CurrentProtection CVCC { get; set; }

        /// <summary>
        /// Gets or sets the frequency limit.
        /// </summary>
        /// <value>
        /// The frequency limit.
        /// </value>
        public FrequencyLimit FrequencyLimit { get; set; }

        /// <summary>
        /// Gets or sets the sens mode.
        /// </summary>
        /// <value>
        /// The sens mode.
        /// </value>
        public SensMode SensMode { get; set; }

        /// <summary>
        /// Gets or sets the volt ref.
        /// </summary>
        public VoltRef VoltRef { get; set; }

        /// <summary>
        /// holds information about options of devie
        /// </summary>
        public OptOption OPT { get; set; }

        public FreqMode FreqMode { get; set; }

        public PONSCLOCK PonsClock { get; set; }

        /// <summary>
        /// Gets the calibratrion commands.
        /// </summary>
        /// <value>
        /// The calibratrion commands.
        /// </value>
        public CalibratrionCommands CalibratrionCommands { get; private set; }

        /// <summary>
        /// Gets the cal cofficients.
        /// </summary>
        /// <value>
        /// The cal cofficients.
        /// </value>
        public CalCofficients CalCofficients { get; private set; }

        /// <summary>
        /// Gets the cal pass command.
        /// </summary>
        /// <value>
        /// The cal pass command.
        /// </value>
        public string CalPassCommand { get; protected set; }

        /// <summary>
        /// Literal commands for coupling all phases together or none; INST_NSEL's placeholder takes
        /// a phase number, as CurrentMax builds the same command from (int)Phase.
        /// </summary>
        public string INST_COUP_ALL_COMMAND { get { return "inst:coup all"; } }

        public string INST_COUP_NONE_COMMAND { get { return "inst:coup none"; } }

        public string INST_NSEL { get { return "inst:nsel {0}"; } }

        /// <summary>
        /// Within this class only CheckMasterOrSlave sets this; it holds the last role read from
        /// PonsClock.
        /// </summary>
        public MASTAUXSTAN MASTER_AUX_SLAVE { get; protected set; }

        /// <summary>
        /// Pushes the current Communication object into every part and into each phase's
        /// measurement objects, and points the phase items and VoltageRange back at this device.
        /// Call it again whenever Communication is replaced, since parts keep the reference they
        /// were given.
        /// </summary>
        public void UpdateVisaInterface()
        {
            this.Frequency.viscom = Communication;
            this.OutputRelay.viscom = Communication;
            this.OutputMode.viscom = Communication;
            this.PhaseMode.viscom = Communication;
            OutputPhases.Device = this;
            // The three phase items are dereferenced directly below, so each must exist in
            // OutputPhases before this runs; all three end up sharing one connection.
            OuptputPhaseItem phaseA = OutputPhases.GetPhaseItem(Enums.PhaseEnum.A);
            OuptputPhaseItem phaseB = OutputPhases.GetPhaseItem(Enums.PhaseEnum.B);
            OuptputPhaseItem phaseC = OutputPhases.GetPhaseItem(Enums.PhaseEnum.C);

            phaseA.Device = this;
            phaseA.Voltage.viscom = Communication;
            phaseA.CurrentLimit.viscom = Communication;
            phaseA.CurrentMax.viscom = Communication;
            phaseA.ApparentPower.viscom = Communication;
            phaseA.RealPower.viscom = Communication;
            phaseA.PowerFactor.viscom = Communication;
            phaseA.PhaseAngle.viscom = Communication;

            phaseB.Device = this;
            phaseB.Voltage.viscom = Communication;
            phaseB.CurrentLimit.viscom = Communication;
            phaseB.CurrentMax.viscom = Communication;
            phaseB.ApparentPower.viscom = Communication;
            phaseB.RealPower.viscom = Communication;
            phaseB.PowerFactor.viscom = Communication;
            phaseB.PhaseAngle.viscom = Communication;

            phaseC.Device = this;
            phaseC.Voltage.viscom = Communication;
            phaseC.CurrentLimit.viscom = Communication;
            phaseC.CurrentMax.viscom = Communication;
            phaseC.ApparentPower.viscom = Communication;
            phaseC.RealPower.viscom = Communication;
            phaseC.PowerFactor.viscom = Communication;
            phaseC.PhaseAngle.viscom = Communication;

            // VoltageRange needs Device because its Read queries Device.OutputMode to choose
            // between the DC and AC range lists.
            this.VoltageRange.Device = this;
            this.VoltageRange.viscom = Communication;
            this.ALC.viscom = Communication;
            this.CVCC.viscom = Communication;
            this.FrequencyLimit.viscom = Communication;
            this.SensMode.viscom = Communication;
            this.VoltRef.viscom = Communication;
            this.FreqMode.viscom = Communication;
            PonsClock.viscom = Communication;
        }

        /// <summary>
        /// Queries *OPT? once and sets an OPT flag for each keyword found, logging each hit. Flags
        /// are only ever switched on here: a flag set by an earlier call stays true even if a later
        /// reply lacks the keyword.
        /// </summary>
        public OptOption ReadDeviceOptions()
        {
            string optOptions = Communication.QueryString(@"*OPT?");

            Logger.Log(Logger.LogSeverity.Information, string.Format("device options: {0}", optOptions));
            // Contains is a case-sensitive substring test, so a keyword in lower case would not be
            // seen, except for the MBAuto check below.
            if (optOptions.Contains("SCPI"))
            {
                OPT.SCPI = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("SCPI: {0} in device", this.OPT.SCPI));
            }

            if (optOptions.Contains("MODE"))
            {
                OPT.NOUT = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("NOUT: {0} in device", OPT.NOUT));
            }

            if (optOptions.Contains("ADV"))
            {
                OPT.ADV = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("ADV: {0} in device", OPT.ADV));
            }
            if (optOptions.Contains("FC"))
            {
                OPT.FC = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("FC: {0} in device", OPT.FC));
            }
            if (optOptions.Contains("DO160"))
            {
                OPT.DO160 = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("DO160: {0} in device", OPT.DO160));
            }
            if (optOptions.Contains("IEC411"))
            {
                OPT.IEC411 = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("IEC411: {0} in device", OPT.IEC411));
            }
            if (optOptions.Contains("IEC413"))
            {
                OPT.IEC413 = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("IEC413: {0} in device", OPT.IEC413));
            }
            if (optOptions.Contains("ABD"))
            {
                OPT.ABD = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("ABD: {0} in device", OPT.ABD));
            }
            // The OPT0, OPT1 and OPT2 keywords map to the A350, AMD and B787 flags respectively.
            if (optOptions.Contains("OPT0"))
            {
                OPT.A350 = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("A350: {0} in device", OPT.A350));
            }
            if (optOptions.Contains("OPT1"))
            {
                OPT.AMD = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("AMD: {0} in device", OPT.AMD));
            }

            if (optOptions.Contains("OPT2"))
            {
                OPT.B787 = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("B787: {0} in device", OPT.B787));
            }
            if (optOptions.Contains("WHM"))
            {
                OPT.WHM = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("WHM: {0} in device", OPT.WHM));
            }
            if (optOptions.Contains("MIL704"))
            {
                OPT.MIL704 = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("MIL704: {0} in device", OPT.MIL704));
            }
            if (optOptions.Contains("MS704"))
            {
                OPT.MS704 = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("MS704: {0} in device", OPT.MS704));
            }
            // The same CLK/LOC keyword also gates the master and auxiliary roles in
            // PONSCLOCK.Read.
            if (optOptions.Contains("CLK/LOC"))
            {
                OPT.CLKLOC = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("CLKLOC: {0} in device", OPT.CLKLOC));
            }
            // A reply containing MBAUTO in upper case also contains MB, so it sets both MB and
            // MBAuto; the MBAuto test alone ignores case.
            if (optOptions.Contains("MB"))
            {
                OPT.MB = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("MB: {0} in device", OPT.MB));
            }
            if (optOptions.ToLower().Contains("mbauto"))
            {
                OPT.MBAuto = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("MBAuto: {0} in device", OPT.MBAuto));
            }

            if (optOptions.Contains("SNKDC"))
            {
                OPT.SNKDC = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("SNKDC: {0} in device", OPT.SNKDC));
            }

            // Because of substring matching, a reply listing SNKDC also sets SNK, whether or not
            // SNK appears on its own.
            if (optOptions.Contains("SNK"))
            {
                OPT.SNK = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("SNK: {0} in device", OPT.SNK));
            }

            if (optOptions.Contains("ARNG"))
            {
                OPT.ARNG = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("ARNG: {0} in device", OPT.ARNG));
            }
            if (optOptions.Contains("FRNG"))
            {
                OPT.FRNG = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("FRNG: {0} in device", OPT.FRNG));
            }

            if (optOptions.Contains("LAN"))
            {
                OPT.LAN = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("LAN: {0} in device", OPT.LAN));
            }
            if (optOptions.Contains("ATE"))
            {
                OPT.ATE = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("ATE: {0}", OPT.ATE));
            }
            if (optOptions.Contains("IMP"))
            {
                OPT.IMP = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("IMP: {0} in device", OPT.IMP));
            }

            // LF is matched anywhere in the reply, including inside longer keywords that contain
            // those two letters.
            if (optOptions.Contains("LF"))
            {
                OPT.LF = true;
                Logger.Log(Logger.LogSeverity.Information, string.Format("LF: {0} in device", OPT.LF));
            }
            return OPT;
        }

        /// <summary>
        /// Always sends *CLS with error checking off; *RST follows only when tobeReset is true,
        /// with error checking on and a fixed DELAY_2SECOND pause before the method returns.
        /// </summary>
        public void Reset(bool tobeReset = true)
        {
            Communication.WriteString("*CLS", false, 1000);
            if (tobeReset)
            {
                Communication.WriteString("*RST", true, 100);
                UtilityProvider.DelayInMiliSecond(UtilityProvider.DELAY_2SECOND);
            }
        }

        /// <summary>
        /// One write with error checking on; nothing is read back to confirm the fault cleared.
        /// </summary>
        public void ClearFault()
        {
            Communication.WriteString("OUTP:PROT:CLE", true, 100);
        }

        /// <summary>
        /// Depends on UpdateVisaInterface having given PonsClock its interface; the role is copied
        /// from PonsClock.CurrentValue, which Read has just updated.
        /// </summary>
        public void CheckMasterOrSlave()
        {
            PonsClock.Read();
            this.MASTER_AUX_SLAVE = this.PonsClock.CurrentValue;
        }

        /// <summary>
        /// Reads one entry from the error queue; any reply not containing "no error" in any case,
        /// including an empty reply, is returned as an error carrying the raw text.
        /// </summary>
        public OperationResult CheckforError()
        {
            OperationResult result = new OperationResult();
            string errorResponse = this.Communication.QueryString("syst:error?");
            if (!errorResponse.ToLower().Contains("no error"))
            {
                result.IsError = true;
                result.ErrorMessage = errorResponse;
            }

            return result;
        }
    }
}
