using AteTest.Classes;
using AteTest.Instruments.Enums;
using PowerSeries.Common.Logging;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls Voltage Range
    /// </summary>
    public class VoltageRange
    {
        public IVisaCommunication viscom { get; set; }

        public PowerSource Device { get; set; }

        /// <summary>
        /// Gets the read command.
        /// </summary>
        /// <value>
        /// The read command.
        /// </value>
        public string ReadCommand { get; private set; }

        /// <summary>
        /// Gets the write command.
        /// </summary>
        /// <value>
        /// The write command.
        /// </value>
        public string WriteCommand { get; private set; }

        /// <summary>
        /// max Volt Range Command
        /// </summary>
        public string MaxVoltRangeCommand { get; private set; }

        /// <summary>
        /// Gets the lim volt command.
        /// </summary>
        /// <value>
        /// The lim volt command.
        /// </value>
        public string LimVoltCommand { get; private set; }

        /// <summary>
        /// Gets the min volt range command.
        /// </summary>
        /// <value>
        /// The min volt range command.
        /// </value>
        public string MinVoltRangeCommand { get; private set; }

        public List<VoltageRangeValue> ACRanges { get; set; }

        public List<VoltageRangeValue> DCRanges { get; set; }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>
        /// The current value.
        /// </value>
        public VoltageRangeValue CurrentValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VoltageRange"/> class.
        /// </summary>
        public VoltageRange()
        {
            this.ACRanges = new List<VoltageRangeValue>();
            this.DCRanges = new List<VoltageRangeValue>();
            this.MaxVoltRangeCommand = "volt:rang? max";
            this.MinVoltRangeCommand = "volt:rang? min";
            this.ReadCommand = "volt:rang?";
            this.WriteCommand = "volt:rang {0}";
            this.LimVoltCommand = "lim:volt?";
            this.CurrentValue = new VoltageRangeValue();
        }

        /// <summary>
        /// Writes the specified voltage range value.
        /// </summary>
        /// <param name="voltageRangeValue">The voltage range value.</param>
        public void Write(VoltageRangeValue voltageRangeValue)
        {
            // The numeric Range value is sent, not the LOW/HIGH label.
            this.viscom.WriteString(string.Format(CultureInfo.InvariantCulture, this.WriteCommand, voltageRangeValue.Range), true, 100);
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public VoltageRangeValue Read()
        {
            string deviceResponse = this.viscom.QueryString(this.ReadCommand);

            if (deviceResponse.ToLower().Contains("error"))
            {
                for (int trial = 0; trial < 3 && deviceResponse.ToLower().Contains("error"); trial++)
                {
                    this.viscom.QueryString("syst:error?");
                    deviceResponse = this.viscom.QueryString(this.ReadCommand);
                }
            }

            // Each Read also queries the output mode, which picks the table. The tables must
            // already be filled by ReadnSetRanges, or the result is null.
            if (this.Device.OutputMode.Read() == ACDC.DC)
            {
                // The match uses exact double equality, so the reply must parse to the same value
                // that was stored, for example 300 and 300.0. Otherwise the result is null.
                this.CurrentValue = this.DCRanges.FirstOrDefault(x => x.Range == double.Parse(deviceResponse, CultureInfo.InvariantCulture));
            }
            else
            {
                this.CurrentValue = this.ACRanges.FirstOrDefault(x => x.Range == double.Parse(deviceResponse, CultureInfo.InvariantCulture));
            }

            return this.CurrentValue;
        }

        /// <summary>
        /// Fills the AC or DC table only once, while it is empty. To refresh it, clear the list
        /// first. The instrument should already be in the matching output mode, since the min and
        /// max queries report the current mode's ranges.
        /// </summary>
        public void ReadnSetRanges(ACDC outputMode)
        {
            if (outputMode == ACDC.DC)
            {
                if (this.DCRanges.Count == 0)
                {
                    string minRange = this.viscom.QueryString(this.MinVoltRangeCommand);
                    string maxRange = this.viscom.QueryString(this.MaxVoltRangeCommand);
                    //Min
                    this.DCRanges.Add(new VoltageRangeValue() { LOWHIGH = LOWHIGH.LOW, Range = double.Parse(minRange, CultureInfo.InvariantCulture) });
                    //Max
                    this.DCRanges.Add(new VoltageRangeValue() { LOWHIGH = LOWHIGH.HIGH, Range = double.Parse(maxRange, CultureInfo.InvariantCulture) });
                    //Volt Min, Volt Max and Volt Max for Volt range XM; if XM is not available, last value is 0.0000
                    string[] xmLimits = this.viscom.QueryString(this.LimVoltCommand).Trim().Split(',');
                    // An XV entry is added only when lim:volt? returns three fields and the third
                    // is above 0. For example, "0,300,0.0000" adds nothing, while "0,300,600" adds
                    // XV at 600.
                    if (xmLimits.Count() == 3)
                    {
                        double xmLimit;
                        double.TryParse(xmLimits[2], CultureInfo.InvariantCulture, out xmLimit);
                        if (xmLimit > 0)
                        {
                            this.DCRanges.Add(new VoltageRangeValue() { LOWHIGH = LOWHIGH.XV, Range = xmLimit });
                            Logger.Log(Logger.LogSeverity.Information, string.Format("XV Range: {0}", xmLimit));
                        }
                    }
                }
            }
            else
            {
                if (this.ACRanges.Count == 0)
                {
                    string minRange = this.viscom.QueryString(this.MinVoltRangeCommand);
                    string maxRange = this.viscom.QueryString(this.MaxVoltRangeCommand);
                    //Min
                    this.ACRanges.Add(new VoltageRangeValue() { LOWHIGH = LOWHIGH.LOW, Range = double.Parse(minRange, CultureInfo.InvariantCulture) });
                    //Max
                    this.ACRanges.Add(new VoltageRangeValue() { LOWHIGH = LOWHIGH.HIGH, Range = double.Parse(maxRange, CultureInfo.InvariantCulture) });
                    //Volt Min, Volt Max and Volt Max for Volt range XM; if XM is not available, last value is 0.0000
                    string[] xmLimits = this.viscom.QueryString(this.LimVoltCommand).Trim().Split(',');
                    // An XV entry is added only when lim:volt? returns three fields and the third
                    // is above 0. For example, "0,300,0.0000" adds nothing, while "0,300,600" adds
                    // XV at 600.
                    if (xmLimits.Count() == 3)
                    {
                        double xmLimit;
                        double.TryParse(xmLimits[2], CultureInfo.InvariantCulture, out xmLimit);
                        if (xmLimit > 0)
                        {
                            this.ACRanges.Add(new VoltageRangeValue() { LOWHIGH = LOWHIGH.XV, Range = xmLimit });
                            Logger.Log(Logger.LogSeverity.Information, string.Format("XV Range: {0}", xmLimit));
                        }
                    }
                }
            }
        }
    }
}
