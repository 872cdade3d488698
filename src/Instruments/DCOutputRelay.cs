/*
 * An output relay whose query is the cached output-state command plus "?", and whose write fills a
 * " {0}" placeholder.
 */
using Instruments.Devices;

namespace AteTest.Instruments
{
    public class DCOutputRelay : OutputRelay
    {
        public DCOutputRelay()
        {
            ReadCommand = DCCommandCache.GetCommand(CommandNames.OutpState) + "?";
            WriteCommand = DCCommandCache.GetCommand(CommandNames.OutpState) + " {0}";
        }
    }


}
