/*
 * Maps an instrument identity to a Device subclass by the start or end of the model name. The
 * string overload splits a comma-separated *IDN? reply into vendor, model, serial number and
 * firmware. It then picks a CSW, DC or general power source or an electronic load, and sets the
 * instrument type. Models that match no rule give null.
 */
using AteTest.Instruments;

namespace AteTest
{
    public class ParseDiscoveredInstrument
    {
        /// <summary>
        /// Here mx, csw and ast all map to PowerSource, unlike the string overload, and
        /// IntrumentType is left unset.
        /// </summary>
        public static Device Parse(IntrumentInfo intrumentInfo)
        {
            Device device = null;
            if (intrumentInfo.Model.ToLower().StartsWith("mx") || intrumentInfo.Model.ToLower().StartsWith("csw") ||
                intrumentInfo.Model.ToLower().StartsWith("ast"))
            {
                device = new PowerSource();
                device.IntrumentInfo = intrumentInfo;
            }
            return device;
        }
        public static Device Parse(string deviceResonse)
        {
            Device device = null;
            IntrumentInfo intrumentInfo = new IntrumentInfo();
            string[] deviceInfoParams = deviceResonse.Split(',');
            // "V,MX30,123,1.0" has 4 fields. With 5 fields, the fourth and fifth are joined back
            // with a comma as the firmware. Any other count leaves the info fields unset.
            if (deviceInfoParams.Length == 4)
            {
                intrumentInfo.Vendor = UtilityProvider.TrimResponse(deviceInfoParams[0]);
                intrumentInfo.Model = UtilityProvider.TrimResponse(deviceInfoParams[1]);
                intrumentInfo.SerialNo = UtilityProvider.TrimResponse(deviceInfoParams[2]).Trim();
                intrumentInfo.FirmareVersion = UtilityProvider.TrimResponse(deviceInfoParams[3]);
            }
            else if(deviceInfoParams.Length == 5)
            {
                intrumentInfo.Vendor = UtilityProvider.TrimResponse(deviceInfoParams[0]);
                intrumentInfo.Model = UtilityProvider.TrimResponse(deviceInfoParams[1]);
                intrumentInfo.SerialNo = UtilityProvider.TrimResponse(deviceInfoParams[2]).Trim();
                intrumentInfo.FirmareVersion = UtilityProvider.TrimResponse(deviceInfoParams[3]) + "," + UtilityProvider.TrimResponse(deviceInfoParams[4]);
            }
            // The checks run in order and the first match wins: csw, then ast/asa/asm, mx, a model
            // ending in "ix", and pla.
            if (intrumentInfo.Model.ToLower().StartsWith("csw"))
            {

                device = new CSWPowerSource();
                intrumentInfo.IntrumentType = IntrumentType.PowerSource;
                device.IntrumentInfo = intrumentInfo;
            }
            else if (intrumentInfo.Model.ToLower().Trim().StartsWith("ast") || intrumentInfo.Model.ToLower().Trim().StartsWith("asa") || intrumentInfo.Model.ToLower().Trim().StartsWith("asm"))
            {
                device = new DcPowerSource();
                intrumentInfo.IntrumentType = IntrumentType.PowerSource;
                device.IntrumentInfo = intrumentInfo;
            }
            else if (intrumentInfo.Model.ToLower().StartsWith("mx"))
            {
                device = new PowerSource();
                intrumentInfo.IntrumentType = IntrumentType.PowerSource;
                device.IntrumentInfo = intrumentInfo;
            }
            else if (intrumentInfo.Model.ToLower().EndsWith("ix"))
            {
                // This branch matches on the model's suffix, not its prefix.
                device = new PowerSource();
                intrumentInfo.IntrumentType = IntrumentType.PowerSource;
                device.IntrumentInfo = intrumentInfo;
            }
            else if (intrumentInfo.Model.ToLower().Trim().StartsWith("pla"))
            {
                // global:: is needed because, inside AteTest, the name Instruments would resolve
                // to AteTest.Instruments.
                device = new global::Instruments.Devices.ElectronicLoad();
                intrumentInfo.IntrumentType = IntrumentType.ElectronicLoad;
                device.IntrumentInfo = intrumentInfo;
            }
            return device;
        }
    }

}
