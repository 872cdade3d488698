/*
 * Holds a pair of double values, Min and Max, as settable properties.
 */
namespace AteTest.Classes
{
    public class MinMax
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }
}
