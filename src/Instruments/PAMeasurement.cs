/*
 * Holds one named measurement, its string value and its index.
 */
using System;

namespace AteTest.Instruments
{
    public class PAMeasurement
    {
        public PAMeasurementName Name { get; set; }
        public string Value { get; set; }
        public int Index { get; set; }
    }
}
