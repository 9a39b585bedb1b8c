/*
 * Wraps a node as an IFunctionalGroup whose one query, GetFunctionalGroups, calls the inherited
 * BrowseNodes with a TargetFilter built on FunctionalGroupType and the injected factory's
 * CreateFunctionalGroup. Both constructors pass the shared dependencies to BaseNode and differ
 * only in starting from a Node or from a string id.
 */
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;

using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

    public class FunctionalGroupNode : BaseNode, IFunctionalGroup
    {
        /// <summary>
        /// Readonly and assigned once in whichever constructor runs; GetFunctionalGroups
        /// dereferences it on every call.
        /// </summary>
        private readonly IFunctionalGroupFactory _functionalGroupFactory;
	    public FunctionalGroupNode(Node node, IFunctionalGroupFactory functionalGroupFactory, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext context, SystemId systemId)
            : base(node, activityManager, subscriptionActivityManager, logger, context, systemId)
        {
            // The base constructor has already run when this check executes, so a null factory
            // throws only after BaseNode accepted its own arguments.
            if (functionalGroupFactory == null)
            {
                throw new ArgumentNullException("functionalGroupFactory");
            }

            _functionalGroupFactory = functionalGroupFactory;
        }

        /// <summary>
        /// Protected, so only subclasses can build this node from a bare id rather than a Node.
        /// </summary>
        protected FunctionalGroupNode(string id, IFunctionalGroupFactory functionalGroupFactory, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext context, SystemId systemId)
            : base(id, activityManager, subscriptionActivityManager, logger, context, systemId)
        {
            if (functionalGroupFactory == null)
            {
                throw new ArgumentNullException("functionalGroupFactory");
            }

            _functionalGroupFactory = functionalGroupFactory;
        }

        public ResultList<IFunctionalGroup> GetFunctionalGroups()
		{
			// The factory method is passed as a method group, bound to the factory instance held
			// in the field.
			return BrowseNodes<IFunctionalGroup>(new TargetFilter(new FunctionalGroupType()), _functionalGroupFactory.CreateFunctionalGroup);
		}
	}
