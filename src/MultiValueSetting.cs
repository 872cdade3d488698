/*
 * A SingleValueSetting that also carries a list of allowed values, which starts empty, and gets
 * its communication link at construction.
 */
using System.Collections.Generic;

namespace AteTest
{
    public class MultiValueSetting : SingleValueSetting
    {
        public MultiValueSetting(string readCommand, string writeCommand, IVisaCommunication _viscom) : base(readCommand, writeCommand)
        {
            PossibleValues = new List<string>();
            viscom = _viscom;
        }

        public List<string> PossibleValues { get; set; }
    }
}
