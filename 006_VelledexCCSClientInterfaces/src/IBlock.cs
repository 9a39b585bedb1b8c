/*
 * Describes a block node: an IBaseNode with its own SystemId that hands out its parameters,
 * actions, top-level functional groups and unit and refresh relations, each wrapped in a
 * SingleResult or ResultList.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Common.Subscription.Interfaces;
    using Data;
    using Results;
    using System.Collections.Generic;

    public interface IBlock : IBaseNode
    {
        SystemId Id { get; }

        ResultList<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups();
        ResultList<IParameter> GetAllParameters();
        /// <summary>
        /// Takes several paths and answers with one ResultList, while GetParameter answers a single
        /// path with a SingleResult.
        /// </summary>
        ResultList<IParameter> GetParameters(IEnumerable<string> pathList);
        SingleResult<IParameter> GetParameter(string path);
        ResultList<IAction> GetAllActions();
        ResultList<IAction> GetActions(IEnumerable<string> pathList);
        SingleResult<IAction> GetAction(string path);
        ResultList<IUnitRelation> GetAllUnitRelations();
        ResultList<IRefreshRelation> GetAllRefreshRelations();
    }
}
