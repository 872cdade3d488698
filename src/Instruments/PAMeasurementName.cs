namespace AteTest.Instruments
{
    public enum PAMeasurementName
    {
    }
}
