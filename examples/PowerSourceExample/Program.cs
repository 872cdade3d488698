/*
 * Connects a VISA session over TCP/IP to the host and port given as the first two arguments,
 * prints the instrument's identity reply and the device type parsed from it, then drives the
 * device according to that type. A PowerSource gets its options listed and its output relay closed
 * and read back. A DcPowerSource is set to 5 and read back. Each device is handed the session
 * through Communication before UpdateVisaInterface is called, and either kind then prints
 * CheckforError's message, or "none" when it is null. Returns 1 when the connection fails and 0
 * otherwise.
 */
using System;
using System.Linq;
using AteTest;
using AteTest.Instruments;
using AteTest.Instruments.Enums;

namespace PowerSourceExample
{
    /// <summary>
    /// Connects to a power source over TCP/IP, identifies it and reads and sets a few of its values.
    /// Usage: PowerSourceExample host port
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            NiVisaCOM visa = new NiVisaCOM();
            if (!visa.Connect(new TCPIPParam() { IpAddress = args[0], TcpPortNo = int.Parse(args[1]) }))
            {
                Console.WriteLine("Could not connect to {0}:{1}", args[0], args[1]);
                return 1;
            }
            Console.WriteLine("Identity: {0}", visa.DeviceInfo);
            Device device = ParseDiscoveredInstrument.Parse(visa.DeviceInfo);
            Console.WriteLine("Device: {0}", device == null ? "not recognised" : device.GetType().Name);
            if (device is PowerSource)
            {
                PowerSource powerSource = device as PowerSource;
                powerSource.Communication = visa;
                powerSource.UpdateVisaInterface();
                OptOption options = powerSource.ReadDeviceOptions();
                // Lists by reflection the names of the OptOption properties whose value is true,
                // casting each value to bool; every property shown is a bool, so the cast holds.
                // Options with only SCPI and LAN set print those two names.
                Console.WriteLine("Options: {0}", string.Join(", ", typeof(OptOption).GetProperties().Where(x => (bool)x.GetValue(options)).Select(x => x.Name)));
                powerSource.OutputRelay.Write(OPENCLOSED.CLOSED);
                Console.WriteLine("Output relay: {0}", powerSource.OutputRelay.Read());
                Console.WriteLine("Errors: {0}", powerSource.CheckforError().ErrorMessage ?? "none");
            }
            else if (device is DcPowerSource)
            {
                DcPowerSource dcPowerSource = device as DcPowerSource;
                dcPowerSource.Communication = visa;
                dcPowerSource.UpdateVisaInterface();
                dcPowerSource.SetVoltage("5");
                Console.WriteLine("Voltage: {0}", dcPowerSource.GetVoltage());
                Console.WriteLine("Errors: {0}", dcPowerSource.CheckforError().ErrorMessage ?? "none");
            }
            // The session is closed here whether the device was a PowerSource, a DcPowerSource or
            // not recognised at all.
            visa.DisConnect();
            return 0;
        }
    }
}
