/*
 * Contract for attribute access on any given node. It holds a set of IAttributeProvider instances,
 * which are added in batches. It reads named or all attributes, writes, subscribes and
 * unsubscribes. Most operations are Begin/End pairs, where the IAsyncResult from each Begin call
 * goes to the matching End call. Its signatures mirror the read, write and subscription members of
 * INode, with an added INode parameter.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    public interface IAttributeProviderManager
    {
        IEnumerable<IAttributeProvider> AttributeProviders { get; }

        void AddAttributeProviders(IEnumerable<IAttributeProvider> attributeProviders);

        /// <summary>
        /// Reads only the listed attribute names, while BeginReadAllAttributes takes no name list.
        /// </summary>
        IAsyncResult BeginReadAttributes(INode node, IEnumerable<string> attributeNames, SystemId id, CallContext callContext, AsyncCallback callback, Object state);

        IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult ar);

        IAsyncResult BeginReadAllAttributes(INode node, SystemId id, CallContext callContext, AsyncCallback callback, Object state);

        IEnumerable<AttributeReadResult> EndReadAllAttributes(IAsyncResult ar);

        IAsyncResult BeginWriteAttribute(INode node, string attributeName, Object attributeValue, CallContext callContext, AsyncCallback callback, Object state);

        AttributeWriteResult EndWriteAttribute(IAsyncResult ar);

        IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeSpecifier, AsyncCallback callback, Object state);

        StatusEntry EndSubscribe(IAsyncResult ar);

        IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState unsubscribeSpecifier, CallContext callContext, AsyncCallback callback, Object state);

        StatusHolder EndUnsubscribe(IAsyncResult ar);

        /// <summary>
        /// This is the only synchronous operation, and it returns a Status directly. Unlike
        /// BeginWriteAttribute, it also takes a SystemId.
        /// </summary>
        Status WriteAttributeSync(SystemId systemId, INode node, string attributeName, object value, CallContext callContext);
    }
}
