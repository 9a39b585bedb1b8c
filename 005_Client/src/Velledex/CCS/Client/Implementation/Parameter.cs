/*
 * Specializes ParameterBase with a path relative to the parameter set, taken from the node's
 * BrowsePath. Both constructors pass their arguments unchanged to the matching ParameterBase
 * constructor: one takes a loaded Node and the other a NodeId.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Implementation
{
    public class Parameter : ParameterBase, IParameter
    {
        public string RelativePathFromParameterSet
        {
            get
            {
                // Takes everything after the first "/ParameterSet/" in BrowsePath. For
                // "Dev/ParameterSet/Group/Temp" the marker starts at index 3, so the substring
                // begins at 3 + 14 = 17 and yields "Group/Temp". Without the marker IndexOf
                // returns -1 and the start becomes 13, so a path shorter than 13 characters throws
                // ArgumentOutOfRangeException.
                return BrowsePath.Substring(BrowsePath.IndexOf("/ParameterSet/", StringComparison.Ordinal) + "/ParameterSet/".Length);
            }
        }

		public Parameter(Node node, IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, IModelContext modelContext, IActionFactory actionFactory, ILogger logger, IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
            : base(node, activityManager, subActivityManager, modelContext, actionFactory, logger, writeAsOneParameterFactory, systemId)
		{ }

		public Parameter(NodeId nodeId, IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, IModelContext modelContext, IActionFactory actionFactory, ILogger logger, IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
	        : base(nodeId, activityManager, subActivityManager, modelContext, actionFactory, logger, writeAsOneParameterFactory, systemId)
		{ }
	}
}
