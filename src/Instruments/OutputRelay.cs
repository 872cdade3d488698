using AteTest.Instruments.Enums;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls Outputrelay
    /// </summary>
    public class OutputRelay
    {
        public IVisaCommunication viscom { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputRelay"/> class.
        /// </summary>
        public OutputRelay()
        {
            ReadCommand = "outp?";
            WriteCommand = "outp {0}";
        }

        /// <summary>
        /// Gets or sets the read command.
        /// </summary>
        /// <value>
        /// The read command.
        /// </value>
        public virtual string ReadCommand { get; set; }

        /// <summary>
        /// Gets or sets the write command.
        /// </summary>
        /// <value>
        /// The write command.
        /// </value>
        public virtual string WriteCommand { get; set; }

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        /// <value>
        /// The current value.
        /// </value>
        public OPENCLOSED CurrentValue { get; set; }

        /// <summary>
        /// Writes the specified open or close.
        /// </summary>
        /// <param name="openOrClose">The open or close.</param>
        public virtual void Write(OPENCLOSED openOrClose, bool isErrorCheck = false)
        {
            if (openOrClose == OPENCLOSED.OPEN)
            {
                this.viscom.WriteString(string.Format(this.WriteCommand, "0"), isErrorCheck, 800);
                // This readback uses the default error check, not isErrorCheck.
                string relayOpenResponse = this.viscom.QueryString(this.ReadCommand);
                // The relay counts as closed when the reply is exactly "1" or, once trimmed, "ON";
                // every other reply counts as open.
                int result = relayOpenResponse == "1" || relayOpenResponse.Trim().Trim(new char[] { '\n' }) == "ON" ? 1 : 0;
                if (result == 1)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "0"), isErrorCheck, 800);
                }
            }
            else if (openOrClose == OPENCLOSED.CLOSED)
            {
                this.viscom.WriteString(string.Format(this.WriteCommand, "1"), isErrorCheck, 1000);
                string relayCloseResponse = this.viscom.QueryString(this.ReadCommand);
                int result = relayCloseResponse == "1" || relayCloseResponse.Trim().Trim(new char[] { '\n' }) == "ON" ? 1 : 0;
                if (result == 0)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "1"), isErrorCheck, 800);
                }
            }
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public virtual OPENCLOSED Read(bool isErrorCheck = false)
        {
            string relayResponse = this.viscom.QueryString(this.ReadCommand, isErrorCheck);
            int result = relayResponse == "1" || relayResponse.Trim().Trim(new char[] { '\n' }) == "ON" ? 1 : 0;
            // The cast relies on OPENCLOSED mapping 0 to open and 1 to closed.
            this.CurrentValue = (OPENCLOSED)result;
            return this.CurrentValue;
        }
    }

    /// <summary>
    /// This variant sends ON and OFF instead of 1 and 0, and skips the error check on its readback.
    /// </summary>
    public class XgOutputRelay : OutputRelay
    {
        public XgOutputRelay()
        {
            ReadCommand = "outp?";
            WriteCommand = "outp {0}";
        }

        /// <summary>
        /// Writes the specified open or close.
        /// </summary>
        /// <param name="openOrClose">The open or close.</param>
        public override void Write(OPENCLOSED openOrClose, bool isErrorCheck = false)
        {
            if (openOrClose == OPENCLOSED.OPEN)
            {
                this.viscom.WriteString(string.Format(this.WriteCommand, "OFF"), isErrorCheck, 800);
                string relayOpenResponse = this.viscom.QueryString(this.ReadCommand, false);
                int result = relayOpenResponse == "1" || relayOpenResponse.Trim().Trim(new char[] { '\n' }) == "ON" ? 1 : 0;
                if (result == 1)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "OFF"), isErrorCheck, 800);
                }
            }
            else if (openOrClose == OPENCLOSED.CLOSED)
            {
                this.viscom.WriteString(string.Format(this.WriteCommand, "ON"), isErrorCheck, 1000);
                string relayCloseResponse = this.viscom.QueryString(this.ReadCommand, false);
                int result = relayCloseResponse == "1" || relayCloseResponse.Trim().Trim(new char[] { '\n' }) == "ON" ? 1 : 0;
                if (result == 0)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "ON"), isErrorCheck, 800);
                }
            }
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        /// <returns></returns>
        public override OPENCLOSED Read(bool isErrorCheck = false)
        {
            string relayResponse = this.viscom.QueryString(this.ReadCommand, isErrorCheck);
            int result = relayResponse == "1" || relayResponse.Trim().Trim(new char[] { '\n' }) == "ON" ? 1 : 0;
            this.CurrentValue = (OPENCLOSED)result;
            return this.CurrentValue;
        }
    }
}
