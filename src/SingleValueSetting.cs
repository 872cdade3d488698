/*
 * Pairs a query command with a write command over an assigned link. Write sends the command, a
 * space and the value. Read queries the device and caches the reply in DeviceValue. viscom must be
 * set before either is called.
 */
namespace AteTest
{
    public class SingleValueSetting
    {
        public string ReadCommnad { get; set; }
        public string WriteCommnad { get; set; }
        public IVisaCommunication viscom { get; set; }
        public SingleValueSetting(string readCommand, string writeCommand)
        {
            ReadCommnad = readCommand;
            WriteCommnad = writeCommand;
        }
        public string DeviceValue { get; set; }

        public void Write(string value)
        {
            //Send this value to the device.

            viscom.WriteString(WriteCommnad + " " + value, true, 100, 1);
        }

        public string Read()
        {
            
            DeviceValue = viscom.QueryString(ReadCommnad, true, 100, 1);
            return DeviceValue;
        }
    }
}
