/*
 * Contract for a source of reference information about a node. It has a single lookup by target
 * browse name and a filtered listing of all references.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    public interface IReferenceProvider
    {
        /// <summary>
        /// Reports the outcome as a Status and puts the found ReferenceInfo in the out parameter.
        /// </summary>
        Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo);

        IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter);
    }
}
