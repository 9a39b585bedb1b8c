using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// An element holding one serialized Status (the IStatusSerializer's XML) in place of a value.
    /// </summary>
    [Serializable]
    public class StatusT : ParameterItem
    {
        /// <summary>The serialized status element; null when the element is empty.</summary>
        [XmlAnyElement]
        public XElement Status { get; set; }
    }

    /// <summary>"AttributeStatus": an attribute of the element could not be read.</summary>
    [Serializable]
    public class AttributeStatusT : StatusT
    {
    }

    /// <summary>"ElementStatus": the element itself could not be built.</summary>
    [Serializable]
    public class ElementStatusT : StatusT
    {
    }
}
