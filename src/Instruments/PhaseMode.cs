using AteTest.Instruments.Enums;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls the number of output phases
    /// </summary>
    public class PhaseMode
    {
        public IVisaCommunication viscom { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhaseMode"/> class.
        /// </summary>
        public PhaseMode()
        {
            ReadCommand = "syst:conf:nout?";
            WriteCommand = "syst:conf:nout {0}";
            ONE = "1";
            THREE = "3";
        }

        /// <summary>
        /// For instruments that report their phase count as words: ONE and THREE replace 1 and 3.
        /// </summary>
        public PhaseMode(string readCommand, string writeCommand)
        {
            ReadCommand = readCommand;
            WriteCommand = writeCommand;
            ONE = "ONE";
            THREE = "THREE";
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

        public string ONE { get; private set; }

        public string THREE { get; private set; }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>
        /// The current value.
        /// </value>
        public ONETHREE CurrentValue { get; set; }

        /// <summary>
        /// Writes the specified mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void Write(ONETHREE mode)
        {
            // Nothing is written when the phase count reads FIX, because the phase count is fixed
            // on that unit.
            if (this.Read() != ONETHREE.FIX)
            {
                if (mode == ONETHREE.ONE)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "onep"), true, 300);
                }
                else if (mode == ONETHREE.THREE)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "thr"), true, 300);
                }
            }
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public ONETHREE Read()
        {
            string output = viscom.QueryString(this.ReadCommand);
            // If the reply matches no known form, CurrentValue keeps its previous value.
            if (output.ToLower() == "fix")
                this.CurrentValue = ONETHREE.FIX;
            else if (output.ToLower() == "1" || output.ToLower() == "onep" || output.ToLower() == "one")
                this.CurrentValue = ONETHREE.ONE;
            else if (output.ToLower() == "3" || output.ToLower() == "three" || output.ToLower() == "thr")
                this.CurrentValue = ONETHREE.THREE;

            return this.CurrentValue;
        }
    }
}
