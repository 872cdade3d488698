using AteTest.Instruments.Enums;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls frequency mode
    /// </summary>
    public class FreqMode
    {
        public IVisaCommunication viscom { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FreqMode"/> class.
        /// </summary>
        public FreqMode()
        {
            ReadCommand = "FREQ:MODE?";
            WriteCommand = "FREQ:MODE {0}";
        }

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
        /// Gets or sets the current value.
        /// </summary>
        /// <value>
        /// The current value.
        /// </value>
        public FREQMODES CurrentValue { get; set; }

        /// <summary>
        /// Writes the specified mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void Write(FREQMODES mode)
        {
            // The mode is sent only when the reading differs from the requested one.
            this.Read();
            if (this.CurrentValue != mode)
                this.viscom.WriteString(string.Format(this.WriteCommand, mode.ToString()), true, 200);
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public FREQMODES Read()
        {
            string output = this.viscom.QueryString(this.ReadCommand);

            if (output.ToLower().Contains("error"))
            {
                while (output.ToLower().Contains("error"))
                {
                    this.viscom.QueryString("syst:error?");
                    output = this.viscom.QueryString(this.ReadCommand);
                }
            }
            // A reply that does not parse is ignored, and the previous CurrentValue is returned,
            // starting from the enum default.
            try
            {
                this.CurrentValue = (FREQMODES)System.Enum.Parse(typeof(FREQMODES), output.Trim().Trim(new char[] { '\n' }));
            }
            catch (System.Exception)
            {
            }

            return this.CurrentValue;
        }
    }
}
