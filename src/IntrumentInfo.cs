namespace AteTest
{
    /// <summary>
    /// Identity of an instrument as read from its *IDN? reply.
    /// </summary>
    public class IntrumentInfo
    {
        public IntrumentInfo()
        {
            this.Vendor = string.Empty;
            this.Model = string.Empty;
            this.SerialNo = string.Empty;
            this.FirmareVersion = string.Empty;
        }

        public string Vendor { get; set; }
        public string Model { get; set; }
        public string SerialNo { get; set; }
        public string FirmareVersion { get; set; }
        public IntrumentType IntrumentType { get; set; }
    }
}
