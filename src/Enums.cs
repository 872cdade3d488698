/*
 * Lists the VISA library kind, the line protocols and the instrument kinds.
 */
namespace AteTest
{
    public enum VisaType
    {
        NIVISA
    }

    public enum CommunicatonProtocol
    {
        SERIAL,
        GPIB,
        TCPIP,
        USB
    }

    public enum IntrumentType
    {
        PowerSource,
        ElectronicLoad
    }
}
