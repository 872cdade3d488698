/*
 * Builds one item for each output phase A, B and C of a power source and lets callers fetch an
 * item by its PhaseEnum value. Each item holds a CurrentMax made for its own phase and six
 * SingleValueSetting objects, each given a query string and a set command. The four measurement
 * settings get null as their set command. The constructor hands the same PowerSource to the
 * collection and to every item it creates.
 */
using System.Collections.Generic;
using AteTest.Instruments.Enums;

namespace AteTest.Instruments
{
    /// <summary>
    /// The output phases A, B and C of a power source.
    /// </summary>
    public class OutputPhaseItems
    {
        private readonly Dictionary<PhaseEnum, OuptputPhaseItem> phaseItems;

        public OutputPhaseItems(PowerSource device)
        {
            this.Device = device;
            this.phaseItems = new Dictionary<PhaseEnum, OuptputPhaseItem>();
            foreach (PhaseEnum phase in new[] { PhaseEnum.A, PhaseEnum.B, PhaseEnum.C })
            {
                this.phaseItems.Add(phase, new OuptputPhaseItem(phase) { Device = device });
            }
        }

        public PowerSource Device { get; set; }

        /// <summary>
        /// Indexes the dictionary directly, so a value outside A, B and C, such as (PhaseEnum)4,
        /// throws KeyNotFoundException.
        /// </summary>
        public OuptputPhaseItem GetPhaseItem(PhaseEnum phase)
        {
            return this.phaseItems[phase];
        }
    }

    /// <summary>
    /// The settings and measurements of one output phase.
    /// </summary>
    public class OuptputPhaseItem
    {
        public OuptputPhaseItem(PhaseEnum phase)
        {
            this.CurrentMax = new CurrentMax(phase);
            this.Voltage = new SingleValueSetting("volt?", "volt");
            this.CurrentLimit = new SingleValueSetting("curr?", "curr");
            this.ApparentPower = new SingleValueSetting("meas:pow:app?", null);
            this.RealPower = new SingleValueSetting("meas:pow?", null);
            this.PowerFactor = new SingleValueSetting("meas:pow:pfac?", null);
            this.PhaseAngle = new SingleValueSetting("meas:phas?", null);
        }

        public PowerSource Device { get; set; }
        public CurrentMax CurrentMax { get; set; }
        public SingleValueSetting Voltage { get; set; }
        public SingleValueSetting CurrentLimit { get; set; }
        public SingleValueSetting ApparentPower { get; set; }
        public SingleValueSetting RealPower { get; set; }
        public SingleValueSetting PowerFactor { get; set; }
        public SingleValueSetting PhaseAngle { get; set; }
    }
}
