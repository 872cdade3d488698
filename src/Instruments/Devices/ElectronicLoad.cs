/*
 * Declares a Device subclass that adds nothing to Device.
 */
using AteTest.Instruments;

namespace Instruments.Devices
{
    public class ElectronicLoad : Device
    {
    }
}
