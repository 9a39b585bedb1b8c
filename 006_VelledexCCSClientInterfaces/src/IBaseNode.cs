namespace Velledex.CCS.Client.Interfaces
{
    using Velledex.CCS.Client.Interfaces.Data;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.InformationModel.Data;
    using System;
	using System.Collections.Generic;
	using Common.Subscription.Interfaces;

    /// <summary>
    /// A node in the device information model, reached either by NodeId or by its browse path and
    /// name.
    /// </summary>
    public interface IBaseNode : IModel
    {
        NodeId NodeId { get; }
        string BrowsePath { get; }
        string BrowseName { get; }
        BaseObjectType TypeDefinition { get; }

        SingleResult<AttributeValue> GetAttribute(string attributeName);

        /// <summary>
        /// Asynchronous form of GetAttribute; pass the returned IAsyncResult to EndGetAttribute to
        /// get the result.
        /// </summary>
        IAsyncResult BeginGetAttribute(string attributeName, AsyncCallback callback, object state);
        SingleResult<AttributeValue> EndGetAttribute(IAsyncResult ar);

        /// <summary>
        /// The path selects the node the attribute is read from, so one call can read an attribute
        /// of another node.
        /// </summary>
        SingleResult<AttributeValue> GetAttribute(string attributeName, string path);

        ResultList<AttributeValue> GetAllAttributes();

        /// <summary>
        /// Returns one result per name, so a single call can read several attributes.
        /// </summary>
        ResultList<AttributeValue> GetAttributes(IEnumerable<string> attributeNameList);
        /// <summary>
        /// Returns a string result instead of the new value, so check the result to see whether the
        /// write succeeded.
        /// </summary>
        SingleResult<string> SetAttribute(AttributeValue attributeValue);

        /// <summary>
        /// Allows the GenericNode to subscribe to attribute change
        /// </summary>
        /// <param name="attributeName"> Name of attribute to subscribe to </param>
        /// <param name="callback"> Function to be called when attribute value changed</param>
        /// <param name="state"> User defined object</param>
        /// <returns></returns>
        SingleResult<SubscriptionId> Subscribe(string attributeName, IPublishing<PublishResult, SubscriptionGoneResult> callback, object state);

        /// <summary>
        /// To Unsubscribe to generic node
        /// </summary>
        /// <param name="subscriptionId">Subscription id given by Subscribe function</param>
        /// <returns></returns>
        SingleResult<string> Unsubscribe(SubscriptionId subscriptionId);

        /// <summary>
        /// Initialize of the BaseNode
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        IAsyncResult BeginInitialize(AsyncCallback callback, object state);

        /// <summary>
        /// Initializes the specified asynchronous.
        /// </summary>
        /// <param name="ar">The asynchronous.</param>
        /// <returns>Boolean</returns>
        bool EndInitialize(IAsyncResult ar);
    }
}
