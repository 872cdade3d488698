using AteTest.Instruments.Enums;

namespace AteTest.Classes
{
    /// <summary>
    /// One voltage range of the instrument and the label it goes by.
    /// </summary>
    public class VoltageRangeValue
    {
        public LOWHIGH LOWHIGH { get; set; }
        public double Range { get; set; }
    }
}
