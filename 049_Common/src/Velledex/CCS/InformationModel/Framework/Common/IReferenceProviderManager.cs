/*
 * Contract that holds a set of IReferenceProvider instances, added as a batch, and answers the
 * same reference queries. Unlike a provider, its single lookup returns the ReferenceInfo directly
 * instead of a Status with an out parameter.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    public interface IReferenceProviderManager
    {
        IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter);

        ReferenceInfo GetReferenceInfo(INode node, string browseName, CallContext callContext);

        void AddReferenceProvider(IEnumerable<IReferenceProvider> providers);

        IEnumerable<IReferenceProvider> ReferenceProviders { get; }
    }
}
