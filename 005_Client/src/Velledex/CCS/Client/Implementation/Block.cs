/*
 * Represents a device block node whose children are reached through a ClientModelBrowser built
 * once in the constructor, with this block as its parent. The base class holds the node itself,
 * the activity managers and logging. Every query method forwards straight to the browser, so
 * functional groups, parameters, actions, unit relations and refresh relations are all resolved by
 * the browser below this block.
 */
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A block of a device (a fieldbus function, transducer or resource block): its functional
    /// groups, parameters, actions and relations, browsed below the block's node as a view browses
    /// below its own.
    /// </summary>
    public class Block : BaseNode, IBlock
    {
        /// <summary>
        /// Holds the browser for the block's lifetime; every getter reads through it, so it must be
        /// set before any of them is called.
        /// </summary>
        private readonly ClientModelBrowser children;

        public Block(Node node, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, ILogger logger,
            IModelContext modelContext, IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory,
            IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory, SystemId systemId)
            : base(node, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
        {
            // The browser receives this block as its parent; the base constructor has already run
            // by this point, so the node data the base stores is in place when the browser gets
            // the reference.
            children = new ClientModelBrowser(topLevelFunctionalGroupFactory, parameterFactory, logger, modelContext, this, actionFactory,
                ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId);
        }

        /// <inheritdoc />
        public ResultList<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups() => children.GetTopLevelFunctionalGroups();

        /// <inheritdoc />
        public ResultList<IParameter> GetAllParameters() => children.GetParameters();

        /// <inheritdoc />
        public ResultList<IParameter> GetParameters(IEnumerable<string> pathList) => children.GetParametersByPaths(pathList);

        /// <inheritdoc />
        public SingleResult<IParameter> GetParameter(string path) => children.GetParameterByPath(path);

        /// <inheritdoc />
        public ResultList<IAction> GetAllActions() => children.GetActions();

        /// <inheritdoc />
        public ResultList<IAction> GetActions(IEnumerable<string> pathList) => children.GetActionsByPaths(pathList);

        /// <inheritdoc />
        public SingleResult<IAction> GetAction(string path) => children.GetActionByPath(path);

        /// <inheritdoc />
        public ResultList<IUnitRelation> GetAllUnitRelations() => children.GetUnitRelations();

        /// <inheritdoc />
        public ResultList<IRefreshRelation> GetAllRefreshRelations() => children.GetRefreshRelations();
    }
}
