/*
 * Keeps a list of items to poll, each added with a maximum age, a dynamic flag and a priority, and
 * controls polling through pause, resume, end and clearing the list. Create supplies the device
 * workspace, call context manager, attribute resolver locator and an FDI compliance flag.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    public interface IDynamicVariableScheduler
    {
        IEnumerable<IdedValueItemReferenceIdentifier> PollItemList { get; }
        void AddPollItem(IdedValueItemReferenceIdentifier referenceIdentifier, uint maxAge, bool isDynamic, uint priority);
        /// <summary>
        /// Removal is named for dynamic poll items only.
        /// </summary>
        void RemoveDynamicPollItem(IdedValueItemReferenceIdentifier referenceIdentifier);
        void PausePolling();
        void ResumePolling();
        void EndPolling();
        void ClearPollList();
        void Create(IDeviceWorkspace deviceWorkspace, ICallContextManager callContextManager, IAttributeResolverLocator attributeResolverLocator, bool isFdiCompliant);
    }
}
