/*
 * Holds one label that pairs a UID parameter with an index and its text. The constructor sets all
 * three values, and the private setters keep them from changing after that.
 */
using System;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.Models
{
    public class ParameterContainerLabel : IParameterContainerLabel
    {
        public IUidParameter UidParameter { get; private set; }

        public int Index { get; private set; }

        public string Label { get; private set; }
        /// <summary>
        /// Stores the arguments as given, with no null or range check.
        /// </summary>
        public ParameterContainerLabel(IUidParameter uidParameter, int index, string label)
        {
            this.UidParameter = uidParameter;
            this.Index = index;
            this.Label = label;
        }
    }
}
