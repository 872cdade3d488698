using System.Collections.Generic;

namespace AteTest
{
    /// <summary>
    /// Setting that also lists the values it may take; the list starts empty.
    /// </summary>
    public class MultiValueSetting : SingleValueSetting
    {
        /// <summary>
        /// The _viscom argument is not stored; viscom must still be set separately.
        /// </summary>
        public MultiValueSetting(string readCommand, string writeCommand, IVisaCommunication _viscom) : base(readCommand, writeCommand)
        {
            PossibleValues = new List<string>();
        }

        public List<string> PossibleValues { get; set; }
    }
}
