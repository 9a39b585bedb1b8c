/*
 * Provides a polling scheduler that does nothing: every method has an empty body. PollItemList is
 * a new empty list on each read, so items passed to AddPollItem never appear in it. Pause, resume,
 * end and clear calls have no effect, in any order.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.PublishSubscribe
{
    public class DynamicVariableNopScheduler : IDynamicVariableScheduler
    {
        /// <summary>
        /// As an expression-bodied property, this allocates a new empty list every time it is read.
        /// </summary>
        public IEnumerable<IdedValueItemReferenceIdentifier> PollItemList => new List<IdedValueItemReferenceIdentifier>();
        public void AddPollItem(IdedValueItemReferenceIdentifier referenceIdentifier, uint maxAge, bool isDynamic, uint priority)
        {
        }

        public void RemoveDynamicPollItem(IdedValueItemReferenceIdentifier referenceIdentifier)
        {
        }

        public void PausePolling()
        {
        }

        public void ResumePolling()
        {
        }

        public void EndPolling()
        {
        }

        public void ClearPollList()
        {
        }

        /// <summary>
        /// All arguments are ignored, and no state is kept.
        /// </summary>
        public void Create(IDeviceWorkspace deviceWorkspace, ICallContextManager callContextManager, IAttributeResolverLocator attributeResolverLocator, bool isFdiCompliant)
        {
        }
    }
}
