/*
 * Two PowerSource subclasses that only call the base constructor, adding nothing.
 */
namespace AteTest.Instruments
{
    public class CSWPowerSource : PowerSource
    {
        public CSWPowerSource()
            : base()
        {
        }
    }

    public class ASTPowerSource : PowerSource
    {

        public ASTPowerSource()
            : base()
        {
        }
    }
}
