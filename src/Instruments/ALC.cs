/*
 * Holds only a settable IVisaCommunication link, with no commands of its own.
 */
namespace AteTest.Instruments
{
    public class ALC
    {
        public IVisaCommunication viscom { get; set; }
    }
}
