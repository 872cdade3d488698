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
                for (int trial = 0; trial < 3 && output.ToLower().Contains("error"); trial++)
                {
                    this.viscom.QueryString("syst:error?");
                    output = this.viscom.QueryString(this.ReadCommand);
                }
            }
            // Enum.Parse throws if the reply is not a FREQMODES member name.
            this.CurrentValue = (FREQMODES)System.Enum.Parse(typeof(FREQMODES), output.Trim().Trim(new char[] { '\n' }));

            return this.CurrentValue;
        }
    }
}
