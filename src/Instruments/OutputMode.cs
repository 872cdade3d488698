using AteTest.Instruments.Enums;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls Output mode
    /// </summary>
    public class OutputMode
    {
        public IVisaCommunication viscom { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputMode"/> class.
        /// </summary>
        public OutputMode()
        {
            ReadCommand = "source:mode?";
            WriteCommand = "source:mode {0}";
        }

        /// <summary>
        /// Gets the read command.
        /// </summary>
        /// <value>
        /// The read command.
        /// </value>
        public string ReadCommand { get; protected set; }

        /// <summary>
        /// Gets the write command.
        /// </summary>
        /// <value>
        /// The write command.
        /// </value>
        public string WriteCommand { get; protected set; }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>
        /// The current value.
        /// </value>
        public ACDC CurrentValue { get; set; }

        /// <summary>
        /// Writes the specified mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void Write(ACDC mode, bool skipReadbeforeWrite = false)
        {
            // Unless skipped, the mode is read first and the command is sent only on a change,
            // which saves a 1-second write.
            if (!skipReadbeforeWrite)
            {
                this.Read();
                if (this.CurrentValue != mode)
                    this.viscom.WriteString(string.Format(this.WriteCommand, mode.ToString()), true, 1000);
            }
            else
            {
                this.viscom.WriteString(string.Format(this.WriteCommand, mode.ToString()), true, 1000);
            }
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public ACDC Read()
        {
            string output = this.viscom.QueryString(this.ReadCommand);

            if (output.ToLower().Contains("error"))
            {
                // While the reply contains "error", one queue entry is taken out and the query is
                // repeated, at most three times.
                for (int trial = 0; trial < 3 && output.ToLower().Contains("error"); trial++)
                {
                    this.viscom.QueryString("syst:error?");
                    output = this.viscom.QueryString(this.ReadCommand);
                }
            }

            // Enum.Parse throws if the reply is not exactly an ACDC member name.
            this.CurrentValue = (ACDC)System.Enum.Parse(typeof(ACDC), output);
            return this.CurrentValue;
        }
    }
}
