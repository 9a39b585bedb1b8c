using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Base of the list elements; each list type maps its own child element names to Items.
    /// </summary>
    [Serializable]
    public abstract class BaseTListT : ParameterItem
    {
        /// <summary>The entries in document order; null when the list element is empty.</summary>
        [XmlIgnore]
        public virtual ParameterItem[] Items { get; set; }

        /// <summary>
        /// The entries as a List of ParameterItem (empty for an empty list); status entries keep
        /// their place, so each one fails on its own when converted.
        /// </summary>
        public virtual object FlattenItems()
        {
            return Items == null ? new List<ParameterItem>() : new List<ParameterItem>(Items);
        }
    }
}
