/*
 * Names the two sense modes, with Local as 0 and Remote as 1.
 */
namespace Instruments.Devices
{
    public enum OutputSense
    {
        Local = 0,
        Remote = 1
    }
}
