using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Base of every record read from the UID layout XML (elements, lists, values and statuses).
    /// </summary>
    [Serializable]
    public abstract class ParameterItem : BaseRecord
    {
        /// <summary>Creates an empty record, as XmlSerializer does.</summary>
        protected ParameterItem()
        {
        }

        /// <summary>Creates a record from an existing one.</summary>
        protected ParameterItem(ParameterItem cloneExisting) : base(cloneExisting)
        {
        }
    }
}
