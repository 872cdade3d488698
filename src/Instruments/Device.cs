namespace AteTest.Instruments
{
    /// <summary>
    /// An instrument: its identity and the link it is driven over.
    /// </summary>
    public class Device
    {
        public IntrumentInfo IntrumentInfo { get; set; }
        public IVisaCommunication Communication { get; set; }
    }
}
