using System.Xml.Serialization;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    /// <summary>
    /// Representation of an Array parameter.
    /// </summary>
    public class Array : VariableContainer
    {
        /// <summary>
        /// Adds no state of its own; every Array starts with an empty Variables list and
        /// IncludeInLayout false.
        /// </summary>
        public Array()
        {}
    }
}
