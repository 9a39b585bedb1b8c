using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// "EditDisplay": parameters shown, parameters edited, and the actions run before and after
    /// the edit.
    /// </summary>
    [Serializable]
    public class EditDisplayT : SubUidElementT
    {
        /// <summary>"DisplayItems".</summary>
        public ParameterOrWriteAsOneListT DisplayItems { get; set; }

        /// <summary>"EditItems".</summary>
        public ParameterOrWriteAsOneListT EditItems { get; set; }

        /// <summary>"PreEditActions".</summary>
        public ActionListT PreEditActions { get; set; }

        /// <summary>"PostEditActions".</summary>
        public ActionListT PostEditActions { get; set; }

        /// <summary>The display items, or null when there are none.</summary>
        public object GetDisplayParameterList() => DisplayItems?.FlattenItems();

        /// <summary>The edit items, or null when there are none.</summary>
        public object GetEditParameterList() => EditItems?.FlattenItems();

        /// <summary>The pre-edit actions, or null when there are none.</summary>
        public object GetPreEditActionList() => PreEditActions?.FlattenItems();

        /// <summary>The post-edit actions, or null when there are none.</summary>
        public object GetPostEditActionList() => PostEditActions?.FlattenItems();
    }
}
