/*
 * Connection settings for one instrument, with one subclass per transport: serial, GPIB, TCP/IP
 * and USB. NiVisaCOM.Connect checks which subclass it was given and turns its fields into a VISA
 * resource name. The two base properties decide whether the identity query is sent with an address
 * prefix.
 */
namespace AteTest
{
    public abstract class ConnectionParam
    {
        /// <summary>
        /// When true, the identity query becomes "*ADR n;*IDN?" with n taken from AddressNo, and
        /// serial sessions switch to a carriage-return terminator.
        /// </summary>
        public bool IsAddrOneApplicable { get; set; }
        public int AddressNo { get; set; }

    }

    public class SerialParams : ConnectionParam
    {
        [System.Xml.Serialization.XmlAttribute]
        public int COMportNo { get; set; }


        [System.Xml.Serialization.XmlAttribute]
        public int BaudRate { get; set; }
    }
    public class GPIBParam : ConnectionParam
    {
        [System.Xml.Serialization.XmlAttribute]
        public int BoardId { get; set; }


        [System.Xml.Serialization.XmlAttribute]
        public int PrimaryAddress { get; set; }

        /// <summary>
        /// A value of 0 leaves the secondary address out of the GPIB resource name.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public int SecondaryAddress { get; set; }
    }
    public class TCPIPParam : ConnectionParam
    {
        public TCPIPParam()
        {
            this.TcpPortNo = 0;
        }

        [System.Xml.Serialization.XmlAttribute]
        public string IpAddress { get; set; }         

         
        [System.Xml.Serialization.XmlAttribute]
        public int TcpPortNo {get;set;}
    }
    public class USBParam : ConnectionParam
    {
        public string BoardNo { get; set; }

        public string ManufacturerID { get; set; }

        public string ModelCode { get; set; }

        public string SerialNo { get; set; }
    }
}
