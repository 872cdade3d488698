/*
 * VoltRef reads and sets the voltage reference through volt:ref, writing only when the value read
 * back differs; CurrentMax selects one phase and queries that phase's maximum current.
 */
using AteTest.Instruments.Enums;
using System.Globalization;

namespace AteTest.Instruments
{
    /// <summary>
    /// This class controls voltage reference
    /// </summary>
    public class VoltRef
    {
        public IVisaCommunication viscom { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VoltRef"/> class.
        /// </summary>
        public VoltRef()
        {
            this.ReadCommand = "volt:ref?";
            this.WriteCommand = "volt:ref {0}";
        }
        public string ReadCommand { get; private set; }
        public string WriteCommand { get; private set; }
        public INTEXTRPV CurrentValue { get; set; }

        public void Write(INTEXTRPV mode)
        {
            this.Read();
            // The write is sent with error checking off.
            if (this.CurrentValue != mode)
                this.viscom.WriteString(string.Format(this.WriteCommand, mode.ToString()), false, 500);
        }

        public INTEXTRPV Read()
        {
            string output = this.viscom.QueryString(this.ReadCommand);

            // On a reply containing error, one syst:error? entry is taken and the query repeated,
            // at most three times; if every retry still reports an error, that last reply goes on
            // to Enum.Parse.
            if (output.ToLower().Contains("error"))
            {
                for (int trial = 0; trial < 3 && output.ToLower().Contains("error"); trial++)
                {
                    this.viscom.QueryString("syst:error?");
                    output = this.viscom.QueryString(this.ReadCommand);
                }
            }

            // Enum.Parse throws unless the reply names an INTEXTRPV member.
            this.CurrentValue = (INTEXTRPV)System.Enum.Parse(typeof(INTEXTRPV), output);
            return this.CurrentValue;
        }

    }

    public class CurrentMax
    {
        public IVisaCommunication viscom
        {
            get; set;
        }

        public CurrentMax(PhaseEnum phase)
        {
            this.ReadCommand = "curr? max";
            this.Phase = phase;
        }

        public string ReadCommand { get; set; }

        public double CurrentValue { get; set; }
        public PhaseEnum Phase { get; private set; }

        public double Read()
        {
            // Coupling is switched off so inst:nsel selects only this phase; it stays off after
            // the read.
            this.viscom.WriteString(@"inst:coup none", true, 100);
            this.viscom.WriteString(@"inst:nsel " + ((int)Phase).ToString(), true, 100);
            double currentmax;
            // If the reply does not parse, TryParse leaves 0, which is stored and returned as the
            // maximum.
            double.TryParse(this.viscom.QueryString(this.ReadCommand), CultureInfo.InvariantCulture, out currentmax);
            this.CurrentValue = currentmax;
            return this.CurrentValue;
        }
    }
}
