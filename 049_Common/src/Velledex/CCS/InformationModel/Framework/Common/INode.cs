/*
 * Declares the members of an address-space node. They cover identity and naming, a deletion state
 * with its event, a lock state, a set of named references, and attribute reads, writes and
 * subscriptions. Most attribute operations follow the Begin/End asynchronous pattern: the
 * IAsyncResult from a Begin call goes to the matching End call to collect the result.
 * WriteAttributeSync is the synchronous exception. The same operations appear on
 * IAttributeProviderManager with an extra INode argument.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using System;
using System.Collections.Generic;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    /// <summary>
    /// This interface is implemented by all nodes in the addressSpace
    /// </summary>
    public interface INode
    {
        NodeId NodeId { get; }

        string BrowseName { get; }

        string BrowsePath { get; }

        BaseObjectType TypeDefinition { get; }

        /// <summary>
        /// Carries an INode in its ValueEventArgs. NotifyDelete, SetDeleted and IsDeleted are
        /// separate members, so raising deletion and recording the deleted state are distinct
        /// calls.
        /// </summary>
        event EventHandler<ValueEventArgs<INode>> NodeDeleted;

        void NotifyDelete();

        void SetDeleted();

        bool IsDeleted();

        /// <summary>
        /// Lock and Unlock take a CallContext, while SetLocked sets the state from a plain bool
        /// without one.
        /// </summary>
        void Lock(CallContext callContext);

        void Unlock(CallContext callContext);

        bool IsLocked();

        void SetLocked(bool value);

        /// <summary>
        /// Inserting returns an IReference, whereas GetReference and the listing methods return the
        /// Reference type.
        /// </summary>
        IReference InsertReference(ReferenceInfo referenceInfo);

        Reference GetReference(string browseName, CallContext callContext);

        /// <summary>
        /// GetAllReferences is narrowed by a call context and an IFilter, whereas
        /// GetExistingReferences takes neither.
        /// </summary>
        IEnumerable<Reference> GetAllReferences(CallContext callContext, IFilter filter);

        IEnumerable<Reference> GetExistingReferences();

        void RemoveReference(string browseName);

        void RemoveReferenceByName(string browseName);

        void RemoveAllReferences();

        /// <summary>
        /// Reads only the named attributes, while BeginReadAll takes no name list.
        /// </summary>
        IAsyncResult BeginRead(IEnumerable<string> attributeNames, SystemId id, CallContext callContext,
            AsyncCallback callback, Object state);

        IEnumerable<AttributeReadResult> EndRead(IAsyncResult asyncResult);

        IAsyncResult BeginReadAll(SystemId id, CallContext callContext, AsyncCallback callback, Object state);

        IEnumerable<AttributeReadResult> EndReadAll(IAsyncResult asyncResult);

        IAsyncResult BeginWrite(string attribute, object attributeValue, CallContext callContext, AsyncCallback callback, Object state);

        AttributeWriteResult EndWrite(IAsyncResult asyncResult);

        IAsyncResult BeginSubscribe(NodeConfiguration subscribeSpecifier, AsyncCallback callback, Object state);

        StatusEntry EndSubscribe(IAsyncResult asyncResult);

        IAsyncResult BeginUnsubscribe(string attributeName, OperationState unsubscribeSpecifier, CallContext callContext, AsyncCallback callback, Object state);

        StatusHolder EndUnsubscribe(IAsyncResult asyncResult);

        Status WriteAttributeSync(SystemId systemId, string attributeName, object value, CallContext callContext);
    }
}
