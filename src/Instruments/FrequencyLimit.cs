using AteTest.Classes;
using System.Globalization;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls Frequency Limits
    /// </summary>
    public class FrequencyLimit
    {
        public FrequencyLimit()
        {
            this.FreqCommand = "lim:freq?";
        }

        public IVisaCommunication viscom { get; set; }

        private string FreqCommand;

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>
        /// The current value.
        /// </value>
        public MinMax CurrentValue { get; set; }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public MinMax Read()
        {
            // Expects a reply of the form "min,max". A reply without a comma throws an index
            // error, and numbers that do not parse become 0.
            string[] arrLimits = this.viscom.QueryString(FreqCommand).Split(',');
            double maxFrequency, minFrequency;
            double.TryParse(arrLimits[0].Trim(), CultureInfo.InvariantCulture, out minFrequency);
            double.TryParse(arrLimits[1].Trim(), CultureInfo.InvariantCulture, out maxFrequency);
            this.CurrentValue = new MinMax() { Min = minFrequency, Max = maxFrequency };
            return this.CurrentValue;
        }
    }
}
