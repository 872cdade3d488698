using AteTest.Instruments.Enums;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls Sens Mode
    /// </summary>
    public class SensMode
    {
        public IVisaCommunication viscom { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SensMode"/> class.
        /// </summary>
        public SensMode()
        {
            this.ReadCommand = "volt:sens?";
            this.WriteCommand = "volt:sens {0}";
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
        public INTEXT CurrentValue { get; set; }

        /// <summary>
        /// Writes the specified mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void Write(INTEXT mode)
        {
            // The mode is sent only when the reading differs from the requested one.
            this.Read();
            if (this.CurrentValue != mode)
                this.viscom.WriteString(string.Format(this.WriteCommand, mode.ToString()), true, 100);
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public INTEXT Read()
        {
            string output = this.viscom.QueryString(this.ReadCommand);

            // The reply is trimmed before the error check. Replies from the retry loop are not
            // trimmed again before parsing.
            output = UtilityProvider.TrimResponse(output);
            if (output.ToLower().Contains("error"))
            {
                for (int trial = 0; trial < 3 && output.ToLower().Contains("error"); trial++)
                {
                    this.viscom.QueryString("syst:error?");
                    output = this.viscom.QueryString(this.ReadCommand);
                }
            }

            // Enum.Parse throws if the reply is not exactly an INTEXT member name.
            this.CurrentValue = (INTEXT)System.Enum.Parse(typeof(INTEXT), output);
            return this.CurrentValue;
        }
    }
}
