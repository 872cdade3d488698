/*
 * Reads and sets the unit's master, auxiliary or standalone role through pons:cloc, accepting a
 * role only when *opt? lists a matching option. Write calls Read first and sends a command only
 * when the stored CurrentValue differs from the request, so each Write costs two queries before
 * any write.
 */
using AteTest.Instruments.Enums;

namespace AteTest.Instruments
{
    public class PONSCLOCK
    {
        public IVisaCommunication viscom { get; set; }

        public PONSCLOCK()
        {
            ReadCommand = "pons:cloc?";
            WriteCommand = "pons:cloc {0}";
        }

        public string ReadCommand { get; private set; }

        public string WriteCommand { get; private set; }

        public MASTAUXSTAN CurrentValue { get; set; }

        public virtual void Write(MASTAUXSTAN unittype, bool isErrorCheck = true)
        {
            this.Read(isErrorCheck);
            if (this.CurrentValue != unittype)
            {
                if (unittype == MASTAUXSTAN.MAST)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "MAST"), isErrorCheck, 200);
                    // Only the MAST branch adds a pause after its write.
                    UtilityProvider.DelayInMiliSecond(UtilityProvider.DELAY_P1SECOND);
                }
                else if (unittype == MASTAUXSTAN.AUX)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "AUX"), isErrorCheck, 1000);
                }
                else if (unittype == MASTAUXSTAN.STAN)
                {
                    this.viscom.WriteString(string.Format(this.WriteCommand, "STAN"), isErrorCheck, 1000);
                }
            }
        }

        public virtual MASTAUXSTAN Read(bool isErrorCheck = true)
        {
            string optOptions = this.viscom.QueryString("*opt?", isErrorCheck);
            string PONSCLOCKResponse = this.viscom.QueryString(this.ReadCommand, isErrorCheck);
            // The reply is trimmed and upper-cased; MAST counts only with CLK/LOC or LKM in the
            // option list, AUX only with CLK/LOC or LKS. Anything else, including a MAST reply on
            // a unit without those options, becomes STAN.
            if (PONSCLOCKResponse.Trim().ToUpper() == "MAST" && (optOptions.Contains("CLK/LOC") || optOptions.Contains("LKM")))
            {
                this.CurrentValue = MASTAUXSTAN.MAST;
            }
            else if (PONSCLOCKResponse.Trim().ToUpper() == "AUX" && (optOptions.Contains("CLK/LOC") || optOptions.Contains("LKS")))
            {
                this.CurrentValue = MASTAUXSTAN.AUX;
            }
            else
            {
                this.CurrentValue = MASTAUXSTAN.STAN;
            }

            return this.CurrentValue;
        }
    }
}
