/*
 * Maps each CommandNames value to a SCPI command template, held in one static table that the
 * static constructor fills once before the class is first used. GetCommand looks up a template and
 * replaces every "<n>" in it with a channel number. GetCommandBySCPI does the reverse lookup by
 * exact string match against the stored templates, so it only recognises the raw template text.
 * Neither method changes the shared table, and neither throws for an unknown input: they return
 * string.Empty or CommandNames.EmptyCommand instead.
 */
using System.Collections.Generic;
using System.Linq;

namespace Instruments.Devices
{
    /// <summary>
    /// Concrete command cache whose templates put the channel placeholder "&lt;n&gt;" right after
    /// the first header keyword, for example "sour&lt;n&gt;:volt" or "cal&lt;n&gt;:init:curr".
    /// </summary>
    public class MultiOpCommandCache : DeviceCommandCache
    {
        /// <summary>
        /// Shared by every instance. Only the static constructor writes to it, so after type
        /// initialization it is only read, and GetCommand and GetCommandBySCPI see the same
        /// contents on every call.
        /// </summary>
        private static Dictionary<CommandNames, string> commandSet;


        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so each CommandNames value
        /// may be added only once. A repeated key would make type initialization fail, and every
        /// later use of the class would then throw TypeInitializationException. Repeated values are
        /// allowed.
        /// </summary>
        static MultiOpCommandCache()
        {
            // Static Constructor, creates the command set.
            commandSet = new Dictionary<CommandNames, string>();

            // Basic Commands and Queries
            commandSet.Add(CommandNames.RST, "*RST");
            commandSet.Add(CommandNames.CLS, "*CLS");

            // Configuration Commands
            commandSet.Add(CommandNames.Current, "sour<n>:curr");
            commandSet.Add(CommandNames.Voltage, "sour<n>:volt");
            commandSet.Add(CommandNames.Power, "sour<n>:pow");

            commandSet.Add(CommandNames.VoltSoftLimit, "sour<n>:volt:lim");
            commandSet.Add(CommandNames.CurrSoftLimit, "sour<n>:curr:lim");
            commandSet.Add(CommandNames.PowerSoftLimit, "sour<n>:pow:lim");
            commandSet.Add(CommandNames.PowerHardLim, "sour<n>:pow:max");
            commandSet.Add(CommandNames.VoltHardLim, "sour<n>:volt:max");
            commandSet.Add(CommandNames.CurrHardLim, "sour<n>:curr:max");

            commandSet.Add(CommandNames.MeasCurrent, "meas<n>:curr");
            commandSet.Add(CommandNames.MeasVoltage, "meas<n>:volt");
            commandSet.Add(CommandNames.MeasPower, "meas<n>:pow");
            commandSet.Add(CommandNames.OVP, "sour<n>:volt:prot");
            // Like most entries here, this is only the command header, with no "?" and no
            // argument. GetCommand returns exactly this text with the channel substituted.
            commandSet.Add(CommandNames.CCCV, "OUTP<n>:PROT:FOLD");
            commandSet.Add(CommandNames.OutpState, "outp<n>:state");
            commandSet.Add(CommandNames.OutputSense, "OUTP<n>:SENS");
            commandSet.Add(CommandNames.PonsOutputSense, "OUTP<n>:SENS:DEF");
            commandSet.Add(CommandNames.CurrMeasAvg, "meas<n>:curr:average");
            commandSet.Add(CommandNames.VoltMeasAvg, "meas<n>:volt:average");

            commandSet.Add(CommandNames.CommLANMAC, "syst:net:mac");
            commandSet.Add(CommandNames.CommLANPort, "syst:net:port");
            commandSet.Add(CommandNames.CommLANHost, "syst:net:host");
            commandSet.Add(CommandNames.CommLANAddr, "syst:net:ip");
            commandSet.Add(CommandNames.CommLANMask, "syst:net:mask");
            commandSet.Add(CommandNames.CommLANGW, "syst:net:gate");
            commandSet.Add(CommandNames.CommLANDef, "syst:net:netbutton");
            commandSet.Add(CommandNames.CommLANDhcp, "syst:net:dhcpmode");
            commandSet.Add(CommandNames.CommLANmdns, "syst:net:dns");
            commandSet.Add(CommandNames.CommLANDesc, "syst:net:desc");
            commandSet.Add(CommandNames.CommLANBlink, "syst:net:lanled");
            commandSet.Add(CommandNames.CommLANlloc, "syst:net:autoip");
            commandSet.Add(CommandNames.CommLANApply, "syst:net:apply");
            commandSet.Add(CommandNames.CommLANStaticAddr, "syst:net:static:ip");
            commandSet.Add(CommandNames.CommLANStaticMask, "syst:net:static:mask");
            commandSet.Add(CommandNames.CommLANStaticGW, "syst:net:static:gate");
            
            
            commandSet.Add(CommandNames.SystFault, "STAT<n>:MOD:COMPL:STATUS");
            // This is separate from the CLS entry above. With ChNo 2 it becomes "*cls2", while CLS
            // stays "*CLS" because it has no placeholder.
            commandSet.Add(CommandNames.SystFaultClear, "*cls<n>");
            commandSet.Add(CommandNames.SystLocal, "syst:local");

            //Ramp commands:
            commandSet.Add(CommandNames.VoltRamp, "SOUR<n>:VOLT:RAMP");
            commandSet.Add(CommandNames.CurrRamp, "SOUR<n>:CURR:RAMP");
            commandSet.Add(CommandNames.VoltRampSwTrig, "SOUR<n>:VOLT:RAMP:TRIG");
            commandSet.Add(CommandNames.CurrRampSwTrig, "SOUR<n>:CURR:RAMP:TRIG");
            commandSet.Add(CommandNames.StartRampSwTrig, "TRIG<n>:RAMP");
            commandSet.Add(CommandNames.StartRampHwTrig, "HTRIG<n>:RAMP");
            commandSet.Add(CommandNames.VoltRampHwTrig, "SOUR<n>:VOLT:RAMP:HTRIG");
            commandSet.Add(CommandNames.CurrRampHwTrig, "SOUR<n>:CURR:RAMP:HTRIG");
            // VoltRampState reuses the VoltRamp template, and CurrRampState reuses CurrRamp.
            // GetCommand therefore returns the same string for each pair. GetCommandBySCPI on
            // "SOUR<n>:VOLT:RAMP" can return only one of the two keys: the first one found while
            // enumerating the dictionary.
            commandSet.Add(CommandNames.VoltRampState, "SOUR<n>:VOLT:RAMP");
            commandSet.Add(CommandNames.CurrRampState, "SOUR<n>:CURR:RAMP");
            commandSet.Add(CommandNames.AbortRampSwTrig, "TRIG<n>:ABORT");
            commandSet.Add(CommandNames.AbortRampHwTrig, "HTRIG<n>:ABORT");

            // The entries from here to lockFP have no "<n>", so GetCommand returns them unchanged
            // whatever ChNo is passed.
            commandSet.Add(CommandNames.CommGPIB, "SYST:GPIBADDR");
            commandSet.Add(CommandNames.CommSerBaud, "SYST:SERBAUD");
            commandSet.Add(CommandNames.IDN, "*IDN");
            commandSet.Add(CommandNames.UnlockFP, "syst:local:unlock");
            commandSet.Add(CommandNames.lockFP, "syst:local:lock");
            // Program commands are per channel. For example, ProgArm with ChNo 4 gives
            // "prog4:arm".
            commandSet.Add(CommandNames.ProgInit, "prog<n>:init");
            commandSet.Add(CommandNames.ProgCat, "prog<n>:cat");
            commandSet.Add(CommandNames.ProgState, "prog<n>:stat");
            commandSet.Add(CommandNames.ProgName, "prog<n>:name");
            commandSet.Add(CommandNames.ProgDef, "prog<n>:def");
            commandSet.Add(CommandNames.ProgDelSel, "prog<n>:del:sel");
            commandSet.Add(CommandNames.ProgDelAll, "prog<n>:del:all");
            commandSet.Add(CommandNames.ProgSavSel, "prog<n>:sav:sel");
            commandSet.Add(CommandNames.ProgSavAll, "prog<n>:sav:all");
            commandSet.Add(CommandNames.ProgMall, "prog<n>:mall");
            commandSet.Add(CommandNames.ProgArm, "prog<n>:arm");
            commandSet.Add(CommandNames.ProtDelay, "OUTP<n>:PROT:DELAY");

            // PowerOn commands:
            commandSet.Add(CommandNames.PonsCurrSoftLimit, "cal<n>:init:curr:lim");
            // The power-on entries follow the runtime ones with "cal<n>:init" in place of
            // "sour<n>". For example, PonsVoltage on channel 1 gives "cal1:init:volt", while
            // Voltage gives "sour1:volt".
            commandSet.Add(CommandNames.PonsVoltSoftLimit, "cal<n>:init:volt:lim");
            commandSet.Add(CommandNames.PonsPowerSoftLimit, "cal<n>:init:pow:lim");
            commandSet.Add(CommandNames.PonsPower, "cal<n>:init:pow");
            commandSet.Add(CommandNames.PonsVoltage, "cal<n>:init:volt");
            commandSet.Add(CommandNames.PonsCurrent, "cal<n>:init:curr");
            commandSet.Add(CommandNames.PonsOVP, "cal<n>:init:volt:prot");
            // This one does not follow the "cal<n>:init" pattern, so it cannot be built from the
            // OutpState template.
            commandSet.Add(CommandNames.PonsOutpState, "cal<n>:mod:poweron");
            commandSet.Add(CommandNames.PonsCCCV, "cal<n>:init:outp:prot:fold");

            commandSet.Add(CommandNames.PonsCurrMeasAvg, "cal<n>:init:meas:curr:average");
            commandSet.Add(CommandNames.PonsVoltMeasAvg, "cal<n>:init:meas:volt:average");
            commandSet.Add(CommandNames.PonsExtVoltRefMode, "cal<n>:init:volt:prog");
            commandSet.Add(CommandNames.PonsExtCurrRefMode, "cal<n>:init:curr:prog");
            commandSet.Add(CommandNames.PonsExtPowerRefMode, "cal<n>:init:pow:prog");
            // The reverse lookup is case-sensitive, so this entry is found only with the capital
            // "P" in "Prot", exactly as written here.
            commandSet.Add(CommandNames.PonsExtOvpRefMode, "cal<n>:init:volt:Prot:prog");

            commandSet.Add(CommandNames.PonsExtRefSource, "cal<n>:init:volt:prog:sour");
            commandSet.Add(CommandNames.PonsExtVoltRefFSC, "cal<n>:init:volt:prog:fsc");
            commandSet.Add(CommandNames.PonsExtCurrRefFSC, "cal<n>:init:curr:prog:fsc");
            commandSet.Add(CommandNames.PonsExtPowerRefFSC, "cal<n>:init:pow:prog:fsc");
            commandSet.Add(CommandNames.PonsExtVoltRefFSCR, "cal<n>:init:volt:prog:fscr");
            commandSet.Add(CommandNames.PonsExtCurrRefFSCR, "cal<n>:init:curr:prog:fscr");
            commandSet.Add(CommandNames.PonsExtPowerRefFSCR, "cal<n>:init:pow:prog:fscr");
            commandSet.Add(CommandNames.PonsExtOvpRefFSCR, "cal<n>:init:volt:prot:fscr");
            commandSet.Add(CommandNames.PonsExtOvpRefFSC, "cal<n>:init:volt:prot:fsc");

            // EXT ref
            commandSet.Add(CommandNames.ExtVoltRefMode, "sour<n>:volt:prog");
            commandSet.Add(CommandNames.ExtVoltRefSource, "sour<n>:volt:prog:sour");
            // The runtime FSC/FSCR suffixes are upper case, while the power-on ones above are
            // lower case. GetCommandBySCPI needs the exact casing of the entry it is looking for.
            commandSet.Add(CommandNames.ExtVoltRefFSC, "sour<n>:volt:prog:FSC");

            commandSet.Add(CommandNames.ExtCurrRefMode, "sour<n>:curr:prog");
            commandSet.Add(CommandNames.ExtCurrRefSource, "sour<n>:curr:prog:sour");
            commandSet.Add(CommandNames.ExtCurrRefFSC, "sour<n>:curr:prog:FSC");

            commandSet.Add(CommandNames.ExtPowerRefMode, "sour<n>:pow:prog");
            commandSet.Add(CommandNames.ExtPowRefSource, "sour<n>:pow:prog:sour");
            commandSet.Add(CommandNames.ExtPowerRefFSC, "sour<n>:pow:prog:FSC");

            commandSet.Add(CommandNames.ExtOvpRefMode, "sour<n>:volt:prot:prog");
            commandSet.Add(CommandNames.ExtOvpRefFSC, "sour<n>:volt:prot:prog:FSC");

            commandSet.Add(CommandNames.ExtVoltRefFSCR, "sour<n>:volt:prog:FSCR");

            commandSet.Add(CommandNames.ExtPowerRefFSCR, "sour<n>:pow:prog:FSCR");

            commandSet.Add(CommandNames.ExtCurrRefFSCR, "sour<n>:curr:prog:FSCR");

            commandSet.Add(CommandNames.DispLED, "disp:led");

            // multiop commands:
            commandSet.Add(CommandNames.VoltAll, "sour:volt:all");
            // The "all" commands carry no placeholder, so ChNo has no effect on them.
            commandSet.Add(CommandNames.CurrAll, "sour:curr:all");
            commandSet.Add(CommandNames.MeasCurrAll, "meas:curr:all");
            commandSet.Add(CommandNames.MeasVoltAll, "meas:volt:all");

            // CALIBRATION
            commandSet.Add(CommandNames.CalVoltProtDac, "cal<n>:outp:volt:prot:dac");
            commandSet.Add(CommandNames.CalVoltDac, "cal<n>:outp:volt:dac");

            // fivepoint voltage calibration
            commandSet.Add(CommandNames.CalVoltFivePoint1, "cal<n>:outp:volt:fivepoint 1");
            // Each five-point template has its point index after a space. Replace only touches
            // "<n>", so CalVoltFivePoint2 with ChNo 3 gives "cal3:outp:volt:fivepoint 2" and the
            // point digit stays as written.
            commandSet.Add(CommandNames.CalVoltFivePoint2, "cal<n>:outp:volt:fivepoint 2");
            commandSet.Add(CommandNames.CalVoltFivePoint3, "cal<n>:outp:volt:fivepoint 3");
            commandSet.Add(CommandNames.CalVoltFivePoint4, "cal<n>:outp:volt:fivepoint 4");
            commandSet.Add(CommandNames.CalVoltFivePoint5, "cal<n>:outp:volt:fivepoint 5");
            commandSet.Add(CommandNames.CalVoltCalculate, "cal<n>:outp:volt:CALC");

            // current calibration
            commandSet.Add(CommandNames.CalCurrDac, "cal<n>:outp:curr:dac");

            // fivepoint current calibration
            commandSet.Add(CommandNames.CalCurrFivePoint1, "cal<n>:outp:curr:fivepoint 1");
            commandSet.Add(CommandNames.CalCurrFivePoint2, "cal<n>:outp:curr:fivepoint 2");
            commandSet.Add(CommandNames.CalCurrFivePoint3, "cal<n>:outp:curr:fivepoint 3");
            commandSet.Add(CommandNames.CalCurrFivePoint4, "cal<n>:outp:curr:fivepoint 4");
            commandSet.Add(CommandNames.CalCurrFivePoint5, "cal<n>:outp:curr:fivepoint 5");
            commandSet.Add(CommandNames.CalCurrCalculate, "cal<n>:outp:curr:CALC");

            // voltage ext ref calibration
            commandSet.Add(CommandNames.CalExtVoltSrcVoltOffset, "cal<n>:outp:volt:extv:offs");
            // The ext-ref calibration names pair a target (volt, curr, pow, overvolt) with a
            // source kind (extv, exti, ext420ma) and an offs or fsc step, each under
            // "cal<n>:outp".
            commandSet.Add(CommandNames.CalExtVoltSrcVoltFsc, "cal<n>:outp:volt:extv:fsc");
            commandSet.Add(CommandNames.CalExtVoltSrcCurrOffset, "cal<n>:outp:volt:exti:offs");
            commandSet.Add(CommandNames.CalExtVoltSrcCurrFsc, "cal<n>:outp:volt:exti:fsc");
            commandSet.Add(CommandNames.CalExtVoltSrc420maOffset, "cal<n>:outp:volt:ext420ma:offs");
            commandSet.Add(CommandNames.CalExtVoltSrc420maFsc, "cal<n>:outp:volt:ext420ma:fsc");

            // current ext ref calibration
            commandSet.Add(CommandNames.CalExtCurrSrcVoltOffset, "cal<n>:outp:curr:extv:offs");
            commandSet.Add(CommandNames.CalExtCurrSrcVoltFsc, "cal<n>:outp:curr:extv:fsc");
            commandSet.Add(CommandNames.CalExtCurrSrcCurrOffset, "cal<n>:outp:curr:exti:offs");
            commandSet.Add(CommandNames.CalExtCurrSrcCurrFsc, "cal<n>:outp:curr:exti:fsc");
            commandSet.Add(CommandNames.CalExtCurrSrc420maOffset, "cal<n>:outp:curr:ext420ma:offs");
            commandSet.Add(CommandNames.CalExtCurrSrc420maFsc, "cal<n>:outp:curr:ext420ma:fsc");

            // power ext ref calibration
            commandSet.Add(CommandNames.CalExtPowerSrcVoltOffset, "cal<n>:outp:pow:extv:offs");
            commandSet.Add(CommandNames.CalExtPowerSrcVoltFsc, "cal<n>:outp:pow:extv:fsc");
            commandSet.Add(CommandNames.CalExtPowerSrcCurrOffset, "cal<n>:outp:pow:exti:offs");
            commandSet.Add(CommandNames.CalExtPowerSrcCurrFsc, "cal<n>:outp:pow:exti:fsc");
            commandSet.Add(CommandNames.CalExtPowerSrc420maOffset, "cal<n>:outp:pow:ext420ma:offs");
            commandSet.Add(CommandNames.CalExtPowerSrc420maFsc, "cal<n>:outp:pow:ext420ma:fsc");

            // ovp ext ref calibration
            commandSet.Add(CommandNames.CalExtOVPSrcVoltOffset, "cal<n>:outp:overvolt:extv:offs");
            commandSet.Add(CommandNames.CalExtOVPSrcVoltFsc, "cal<n>:outp:overvolt:extv:fsc");

            // Voltage monitor calibration
            commandSet.Add(CommandNames.CalVMonInit, "CAL<n>:INIT:VOLT:MON");
            // These headers are upper case, including "CAL<n>". The placeholder itself is still
            // lower case "<n>", which is what GetCommand replaces.
            commandSet.Add(CommandNames.CalVMonOff, "CAL<n>:OUTP:VOLT:MON:OFFS");
            commandSet.Add(CommandNames.CalVMonFsc, "CAL<n>:OUTP:VOLT:MON:FSC");

            // Current monitor calibration
            commandSet.Add(CommandNames.CalIMonInit, "CAL<n>:INIT:CURR:MON");
            commandSet.Add(CommandNames.CalIMonOff, "CAL<n>:OUTP:CURR:MON:OFFS");
            commandSet.Add(CommandNames.CalIMonFsc, "CAL<n>:OUTP:CURR:MON:FSC");

            // Power monitor calibration
            commandSet.Add(CommandNames.CalPMonInit, "CAL<n>:INIT:POW:MON");
            commandSet.Add(CommandNames.CalPMonOff, "CAL<n>:OUTP:POW:MON:OFFS");
            commandSet.Add(CommandNames.CalPMonFsc, "CAL<n>:OUTP:POW:MON:FSC");

            //query calibration status
            commandSet.Add(CommandNames.CalStatus, "stat1:mod:status");

            //Calibration commands to lock/unlock calibration:
            commandSet.Add(CommandNames.CalibLock, "cal<n>:lock");
            // Lock, unlock, next, last and store all take the channel through "<n>". For example,
            // CalibStore with ChNo 2 gives "cal2:store".
            commandSet.Add(CommandNames.CalibUnLock, "cal<n>:unlock");
            commandSet.Add(CommandNames.CalibNext, "cal<n>:mod:next");
            commandSet.Add(CommandNames.CalibLast, "cal<n>:mod:last");
            commandSet.Add(CommandNames.CalibStore, "cal<n>:store");


        }

        /// <summary>
        /// Looks up the template and fills in the channel. CalStatus is stored as
        /// "stat1:mod:status" with a fixed 1 and no "&lt;n&gt;", so it comes back the same for
        /// every ChNo. ChNo is not range-checked: 0 gives "sour0:volt" for Voltage.
        /// </summary>
        public override string GetCommand(CommandNames commandName, int ChNo = 1)
        {
            // The key is checked before indexing, so an unknown name, including EmptyCommand
            // (which is never added), returns string.Empty instead of throwing
            // KeyNotFoundException.
            if(commandSet.ContainsKey(commandName))
            {
                // Replace swaps every "<n>" by exact, case-sensitive match. Voltage with ChNo 2
                // gives "sour2:volt". "*RST" has no placeholder and is returned as stored.
                return commandSet[commandName].Replace("<n>", ChNo.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches against the stored templates, not against GetCommand output. "*IDN" maps to IDN
        /// and "sour&lt;n&gt;:curr" maps to Current, but "sour1:curr" matches nothing and gives
        /// EmptyCommand.
        /// </summary>
        public override CommandNames GetCommandBySCPI(string scpiCmd)
        {
            // EmptyCommand is the result for any string that matches no stored template.
            var result = CommandNames.EmptyCommand;
            try
            {
                // ContainsValue and FirstOrDefault each scan the entries one by one with ordinal,
                // case-sensitive equality. A null scpiCmd matches no entry here, because every
                // stored value is non-null.
                if (commandSet.ContainsValue(scpiCmd))
                {
                    // When several keys share this template, the key returned is the first one met
                    // during dictionary enumeration.
                    result = commandSet.FirstOrDefault(x => x.Value == scpiCmd).Key;
                }

            }
            catch (System.Exception)
            {

            }
            
            // Any exception raised during the lookup is swallowed by the empty catch, so callers
            // get EmptyCommand in that case as well.
            return result;
        }

        
    }
}
