using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Root of a UID layout document; the derived root type maps the element names of its one
    /// item.
    /// </summary>
    [Serializable]
    public abstract class LayoutInformationBase
    {
        /// <summary>The one element the document holds.</summary>
        [XmlIgnore]
        public abstract ParameterItem Item { get; set; }
    }
}
