/*
 * Wraps a node as an IGenericNode whose GetChildren calls the inherited BrowseNodes with a
 * NullFilter and the injected provider's GetGenericNode. Unlike FunctionalGroupNode, both
 * constructors here are public, so callers can create a model from a string id directly.
 */
using System;

using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;

	public class GenericNodeModel : BaseNode, IGenericNode
	{
        /// <summary>
        /// Readonly, so it is assigned once in either constructor and never replaced afterwards.
        /// </summary>
        private readonly IGenericNodeProvider _genericNodeFactory;
        public GenericNodeModel(Node node, IGenericNodeProvider genericNodeFactory, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext context, SystemId systemId)
            : base(node, activityManager, subscriptionActivityManager, logger, context, systemId)
        {
            // Runs after the base constructor, so BaseNode setup has already happened even when
            // this throws.
            if (genericNodeFactory == null)
            {
                throw new ArgumentNullException("genericNodeFactory");
            }

            _genericNodeFactory = genericNodeFactory;
        }

        public GenericNodeModel(string id, IGenericNodeProvider genericNodeFactory, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext context, SystemId systemId)
            : base(id, activityManager, subscriptionActivityManager, logger, context, systemId)
        {
            if (genericNodeFactory == null)
            {
                throw new ArgumentNullException("genericNodeFactory");
            }

            _genericNodeFactory = genericNodeFactory;
        }

		public ResultList<IGenericNode> GetChildren()
		{
			// Uses NullFilter where FunctionalGroupNode uses a TargetFilter, so no node type is
			// named for this browse.
			return BrowseNodes<IGenericNode>(new NullFilter(), _genericNodeFactory.GetGenericNode);
		}
	}
