/*
 * Reads variable values and sends requests against a configuration image, identified by its
 * WorkspaceHandle and backed by its DataSource. Value reads and request sends follow the Begin/End
 * asynchronous pattern, each Begin handing its IAsyncResult to the matching End method. Attribute
 * reads are synchronous.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.CCS.Fdi.Core
{
    public interface IWorkspace : IDataNotification, IDisposable
    {
        WorkspaceHandle WorkspaceHandle
        { get; }

        IDataSource DataSource
        { get; }

        /// <summary>
        /// Gets the value of a variable from the configuration image.
        /// </summary>
        /// <param name="referenceIdentifier">The variable's ReferenceIdentifier.</param>
        /// <param name="context">The context for this operation.</param>
        /// <returns>The asynchronous operation that yields the variable's value.</returns>
        IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object userstate);

        /// <summary>
        /// The only End method declared for value reads is EndGetValue.
        /// </summary>
        IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state);

        /// <summary>
        /// Unlike the other Begin methods this returns void, so the caller gets no IAsyncResult
        /// back and learns of completion only through the callback.
        /// </summary>
        void BeginGetArrayOrListValue(IdedNonValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state);

        Value EndGetValue(IAsyncResult ar);

        /// <summary>
        /// Runs synchronously, taking the attributes wanted for one variable and returning their
        /// results.
        /// </summary>
        IEnumerable<ValueAttributeResult> GetValueAttributes(IdedValueItemReferenceIdentifier referenceIdentifier,
            IEnumerable<ValueAttributeSpecifier> attributeList, CallHandleContext context);

        IAsyncResult BeginSendRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, Object state);
        SendCommRequestResult EndSendRequest(IAsyncResult ar);

        IAsyncResult BeginSendRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state);
        SendRequestResult EndSendRawRequest(IAsyncResult ar);

        /// <summary>
        /// Rebuilds a list once a value arrives for a variable that may be its count. The caller
        /// passes in the table of list and count pairs, the data source and the context.
        /// </summary>
        void RecreateListAfterCountVariableValueReceived(SystemId systemId, IdedValueItemReferenceIdentifier possibleListCountVarRefId, object value, IEnumerable<ListAndCountParameter> listCountVarTable, IDataSource dataSource, CallHandleContext context);
    }
}
