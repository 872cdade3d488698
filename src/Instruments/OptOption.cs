/*
 * Holds one flag for each option an instrument can report, and every flag is false until it is
 * set. The example program lists the set flags by reflecting over every property and casting each
 * value to bool, so any property added here has to stay a bool.
 */
namespace AteTest.Instruments
{
    /// <summary>
    /// Options an instrument reports in its *OPT? reply.
    /// </summary>
    public class OptOption
    {
        public bool SCPI { get; set; }
        public bool NOUT { get; set; }
        public bool ADV { get; set; }
        public bool FC { get; set; }
        public bool DO160 { get; set; }
        public bool IEC411 { get; set; }
        public bool IEC413 { get; set; }
        public bool ABD { get; set; }
        public bool A350 { get; set; }
        public bool AMD { get; set; }
        public bool B787 { get; set; }
        public bool WHM { get; set; }
        public bool MIL704 { get; set; }
        public bool MS704 { get; set; }
        public bool CLKLOC { get; set; }
        public bool MB { get; set; }
        public bool MBAuto { get; set; }
        public bool SNKDC { get; set; }
        public bool SNK { get; set; }
        public bool ARNG { get; set; }
        public bool FRNG { get; set; }
        public bool LAN { get; set; }
        public bool ATE { get; set; }
        public bool IMP { get; set; }
        public bool LF { get; set; }
    }
}
