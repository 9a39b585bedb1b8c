using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A constant value as the data serialization service wrote it (one child element), or an
    /// AttributeStatus.
    /// </summary>
    [Serializable]
    public class SerializableDataOrStatusT : ParameterItem
    {
        /// <summary>Set when the value could not be read.</summary>
        public AttributeStatusT AttributeStatus { get; set; }

        /// <summary>The serialized value.</summary>
        [XmlAnyElement]
        public XElement[] Data { get; set; }

        /// <summary>
        /// The status record when there is one, else the one serialized value element (the
        /// result converter deserializes it); anything else gives INVALIDTEXTDATA.
        /// </summary>
        public object Construct()
        {
            if (AttributeStatus != null)
            {
                return AttributeStatus;
            }
            if (Data != null && Data.Length == 1)
            {
                return Data[0];
            }
            return new Status(ClientStatus.InvalidUidXmlElementValueInformation, StatusType.Error, false);
        }
    }
}
