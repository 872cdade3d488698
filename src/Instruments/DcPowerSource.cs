/*
 * Drives a DC power source over the Communication link it inherits from Device, using command
 * strings looked up in DCCommandCache. The constructor creates the output relay and setting
 * objects, and each of them keeps its own viscom reference. UpdateVisaInterface must therefore run
 * after Communication is assigned, or those objects keep a stale link. SetVoltage and SetCurrent
 * write a value, read it back and try again up to three times.
 */
using AteTest.Classes;
using System;
using System.Linq;
using PowerSeries.Common.Logging;
using Instruments.Devices;

namespace AteTest.Instruments
{
    public class DcPowerSource : Device
    {
        public DcPowerSource()
        {
            // Built inline with the same read and write commands that DCOutputRelay uses.
            OutputRelay = new OutputRelay()
            {
                ReadCommand = DCCommandCache.GetCommand(CommandNames.OutpState) + "?",
                WriteCommand = DCCommandCache.GetCommand(CommandNames.OutpState) + " {0}"
            };
            this.CVCC = new CurrentProtection();
            this.SensMode = new SensMode();
            this.VoltRef=new VoltRef();
        }

        public virtual OutputRelay OutputRelay { get; set; }
        public CurrentProtection CVCC { get; set; }
        public SensMode SensMode { get; set; }
        public VoltRef VoltRef { get; set; }
        public string CalPassCommand { get; protected set; }        
        /// <summary>
        /// Copies the current link into every helper object; run it again whenever Communication
        /// changes.
        /// </summary>
        public void UpdateVisaInterface()
        {
            OutputRelay.viscom = Communication;
            CVCC.viscom = Communication;
            SensMode.viscom = Communication;
            VoltRef.viscom=Communication;
        }
        public void Reset(bool tobeReset = true)
        {
            // Sends CLS and waits 1 s, then sends RST and waits another 1 s only if tobeReset is
            // set. That blocks for 1 or 2 s in total.
            Communication.WriteString(DCCommandCache.GetCommand(CommandNames.CLS),true,100,1);
            UtilityProvider.DelayInMiliSecond(UtilityProvider.DELAY_1SECOND);
            if (tobeReset) {
                Communication.WriteString(DCCommandCache.GetCommand(CommandNames.RST), true, 100, 1);
                UtilityProvider.DelayInMiliSecond(UtilityProvider.DELAY_1SECOND);
            }
        }
        public void ClearFault()
        {
            Communication.WriteString(DCCommandCache.GetCommand(CommandNames.SystFaultClear), true, 100, 1);
        }

        /// <summary>
        /// Any reply that lacks "no error" (case ignored) counts as an error and is stored raw as
        /// the message; otherwise the result is returned untouched.
        /// </summary>
        public OperationResult CheckforError()
        {
            OperationResult operationResult = new OperationResult();
            string errorResult = Communication.QueryString("syst:error?", true, 100, 1);
            if (!errorResult.ToLower().Contains("no error"))
            {
                operationResult.IsError = true;
                operationResult.ErrorMessage = errorResult;
            }
            return operationResult;
        }


        #region InstrumentProperties
        public double VoltageRating { get; set; }
        public double CurrentRating { get; set; }
        public double PowerRating { get; set; }
        public double OvpRating { get; set; }

        #endregion


        #region Instrument Control


        public virtual string GetSenseMode()
        {
            return Communication.QueryString(DCCommandCache.GetCommand(CommandNames.OutputSense) + "?", true, 100, 1);
        }
        public virtual void SetSenseMode(OutputSense outputSense) {
            // Sends the enum's integer value, not its name.
            Communication.WriteString($"{DCCommandCache.GetCommand(CommandNames.OutputSense)} {(int)outputSense}", true, 100, 1);
        }
        /// <summary>
        /// Get methods query the programmed setting, while the Measure methods below use the
        /// separate measurement commands.
        /// </summary>
        public virtual string GetVoltage() {
            return Communication.QueryString(DCCommandCache.GetCommand(CommandNames.Voltage) + "?", true, 100, 1);
        }
        public virtual string GetCurrent() {
            return Communication.QueryString(DCCommandCache.GetCommand(CommandNames.Current) + "?", true, 100, 1);
        }

        public virtual string MeasureVoltage() {
            return Communication.QueryString(DCCommandCache.GetCommand(CommandNames.MeasVoltage) + "?", true, 100, 1);
        }
        public virtual string MeasureCurrent() {
            return Communication.QueryString(DCCommandCache.GetCommand(CommandNames.MeasCurrent) + "?", true, 100, 1);
        }
        public virtual string MeasurePower() {
            return Communication.QueryString(DCCommandCache.GetCommand(CommandNames.MeasPower) + "?", true, 100, 1);
        }
        public virtual void SetVoltage(string voltage)
        {
            // SetVoltage("5") parses 5.0. Each trial writes the command, waits 500 ms, reads the
            // setting back and compares it with exact double equality, so a reply of "5.000"
            // matches on the first trial. If nothing matches, three writes happen and the method
            // returns without any signal. Input that fails to parse is compared as 0.
            int maxTrial = 3;
            double voltValue;
            bool matched = false;
            int trial = 1;
            double.TryParse(voltage, out voltValue);
            do
            {
                Communication.WriteString($"{DCCommandCache.GetCommand(CommandNames.Voltage)} {voltage}", true, 100, 1);
                UtilityProvider.DelayInMiliSecond(UtilityProvider.EXTRA_SMALL_DELAY_MILISECONDS);
                double setV;
                double.TryParse(GetVoltage(), out setV);
                matched = (setV == voltValue);
                
                trial++;
            } while (matched == false && trial <= maxTrial);
            
        }


        /// <summary>
        /// Same write, read-back and retry cycle as SetVoltage, applied to the current setpoint.
        /// </summary>
        public virtual void SetCurrent(string current)
        {
            int maxTrial = 3;
            double currentValue;
            bool matched = false;
            int trial = 1;
            double.TryParse(current, out currentValue);
            do
            {
                Communication.WriteString($"{DCCommandCache.GetCommand(CommandNames.Current)} {current}", true, 100, 1);
                UtilityProvider.DelayInMiliSecond(UtilityProvider.EXTRA_SMALL_DELAY_MILISECONDS);
                double setc;
                double.TryParse(GetCurrent(), out setc);
                matched = (setc == currentValue);
                
                trial++;
            } while (matched == false && trial <= maxTrial);
            
        }

        /// <summary>
        /// Power is written once, with no read-back or retry.
        /// </summary>
        public virtual void SetPower(string power) { Communication.WriteString($"{DCCommandCache.GetCommand(CommandNames.Power)} {power}", true, 100, 1); }
        #endregion

    }
}
