/*
 * Holds one list of reference providers and answers reference queries by consulting them in list
 * order. GetAllReferenceInfos merges every provider's results, while GetReferenceInfo stops at the
 * first provider that reports success and throws a StatusException otherwise. The list starts
 * empty, so queries find nothing until AddReferenceProvider has supplied providers.
 */
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Framework.Core
{
    public class ReferenceProviderManager : IReferenceProviderManager
    {
        private List<IReferenceProvider> _referenceProviders = new List<IReferenceProvider>();

        public void AddReferenceProvider(IEnumerable<IReferenceProvider> providers)
        {
            // Replaces the whole list with a snapshot of the given providers rather than appending
            // to it; a null sequence makes ToList throw ArgumentNullException.
            _referenceProviders = providers.ToList();
        }

        public IEnumerable<IReferenceProvider> ReferenceProviders
        {
            get
            {
                // Returns the stored list itself, not a copy.
                return _referenceProviders;
            }
        }

        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
        {
            List<ReferenceInfo> references = new List<ReferenceInfo>();

            // Results are concatenated in provider order with no deduplication; with no providers
            // the result is an empty list.
            foreach (var referenceProvider in _referenceProviders)
            {
                IEnumerable<ReferenceInfo> referenceInfos = referenceProvider.GetAllReferenceInfos(sourceNode, callContext, filter);

                // add reference informations
                references.AddRange(referenceInfos);
            }

            return references;
        }

        public ReferenceInfo GetReferenceInfo(INode node, string browseName, CallContext callContext)
        {
            ReferenceInfo theReference = null;
            List<Status> statuses = new List<Status>();

            // Every provider's status is kept so the error can carry all of them; providers after
            // the first success are not asked.
            foreach (var referenceProvider in _referenceProviders)
            {
                Status matchFound = referenceProvider.TryGetReferenceInfo(node, browseName, callContext, out ReferenceInfo reference);
                statuses.Add(matchFound);
                if (matchFound.IsSuccessful)
                {
                    theReference = reference;
                    break;
                }
            }

            // Also reached when the list is empty, or when a provider reports success but hands
            // back a null reference.
            if (theReference == null)
            {
                throw new StatusException(
                    new Status(
                        StatusCodes.InformationModelStatus.ReferenceNotFound,
                        StatusType.Error,
                        statuses,
                        false),
                        $"Reference not found for the target node having {nameof(Constants.Attributes.BrowseName)}={browseName} with the source node having {nameof(Constants.Attributes.BrowseName)}={node.BrowseName} and {nameof(Constants.Attributes.BrowsePath)}={node.BrowsePath} " +
                        $"");
            }

            return theReference;
        }
    }
}
