/*
 * Exposes a node's "Value" attribute as a link to another model item, both through a one-off read
 * and through a subscription. GetLink reads the attribute once. SubscribeToLink registers a host
 * callback with a SubscriptionHandler, and each later publication arrives through Publish, where
 * the handler turns the raw value into a PublishLinkResult by calling
 * ProcessLinkSubscriptionValue. Both paths share CreateLink, which builds a record from the string
 * and converts it with the uid result converter. It turns the outcome, or any exception thrown in
 * its try block, into a result that carries a status.
 */
using Velledex.CCS.Client.Interfaces;
using System;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Data;
using System.Diagnostics.Contracts;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Represents an image, which is a node in the Information Model
    /// </summary>
    public class ImageLinkNode : BaseNode, IImage, IPublishing<PublishResult, SubscriptionGoneResult>
    {
        #region Fields

        /// <summary>
        /// This field is assigned in OnInitialized rather than in the constructor, so it cannot be
        /// readonly. Every subscribe, publish and subscription-gone call goes through it.
        /// </summary>
        private SubscriptionHandler _valueHandler;
        /// <summary>
        /// The field is protected, so derived nodes can use the same converter that CreateLink
        /// relies on.
        /// </summary>
        protected readonly IUidResultConverter uidResultConverter;

        private readonly IBaseTFactory _baseTFactory;

        #endregion

        #region Constructors

        public ImageLinkNode(NodeId folderNodeId, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, IUidResultConverter uidResultConverter, IBaseTFactory baseTFactory, SystemId systemId)
            : base(folderNodeId, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
        {
            // CreateLink needs both of these dependencies, so a missing one is rejected here
            // instead of failing on the first link conversion.
            if (uidResultConverter == null)
            {
                throw new ArgumentNullException("uidResultConverter", "Must provide a valid uidResultConverter");
            }
            if (baseTFactory == null)
            {
                throw new ArgumentNullException("baseTFactory", "Must provide a valid BaseTFactory");
            }

            this.uidResultConverter = uidResultConverter;
            this._baseTFactory = baseTFactory;

            // This call runs after the base constructor and the field assignments above, so the
            // handler can be built from a fully set up node and its Logger.
            OnInitialized();
            


        }

        #endregion

        #region Protected Methods

        protected override void OnInitialized()
        {
            // The handler receives this node twice along with the node's logger. It holds the
            // subscriptions that SubscribeToLink, Publish and NotifySubscriptionGone act on.
            this._valueHandler = new SubscriptionHandler(this, this, this.Logger);
        }

        #endregion

        #region IImage interface

        public SingleResult<IUidBase> GetLink()
        {
            SingleResult<IUidBase> result = null;

            var valueResult = GetAttribute("Value", "Link");

            // When the read fails, its status is kept and paired with the
            // ReferencedConfigurableItemDoesNotSupportView code, and no conversion is tried.
            if (!valueResult.Status.IsSuccessful)
            {
                result = new SingleResult<IUidBase>(valueResult.Status, ClientStatus.ReferencedConfigurableItemDoesNotSupportView);
            }
            else
            {
                // A value that is not a string becomes null here and is still passed to
                // CreateLink.
                var value = valueResult.Data.Value as string;
                result = this.CreateLink(value);
            }

            return result;
        }

        public virtual SingleResult<SubscriptionId> SubscribeToLink(IPublishing<PublishLinkResult, SubscribeToModelGoneResult> hostCallback, object state)
        {
            if (hostCallback == null)
            {
                throw new ArgumentNullException("hostCallback", "hostCallback cannot be null");
            }

            // The subscription is keyed on the same "Value" attribute that GetLink reads, and the
            // returned id comes from the handler.
            return this._valueHandler.Subscribe<PublishLinkResult>("Value", hostCallback, state);
        }

        #endregion

        #region IPublishing

        public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
        {
            // The removal is forwarded with the PublishLinkResult type, matching the type used
            // when subscribing.
            this._valueHandler.NotifySubscriptionGone<PublishLinkResult>(subGoneResult);
        }

        public void Publish(PublishResult publishResult)
        {
            if (publishResult == null)
            {
                throw new ArgumentNullException("publishResult", "Must provide a valid publishResult");
            }

            // ProcessLinkSubscriptionValue is passed as the converter, so subscribers receive
            // PublishLinkResult objects rather than raw attribute values.
            this._valueHandler.Publish<PublishLinkResult>(publishResult, this.ProcessLinkSubscriptionValue);
        }


        private PublishLinkResult ProcessLinkSubscriptionValue(object value)
        {
            PublishLinkResult publishResult = new PublishLinkResult();

            var linkValue = value as string;
            // For example, a number published instead of text gives a null LinkValue and a Bad
            // status with InvalidDataReceivedFromServer.
            if (linkValue == null)
            {
                publishResult.LinkValue = null;
                publishResult.Status = new Status(ClientStatus.InvalidDataReceivedFromServer, StatusType.Bad, false);
            }
            else
            {
                // A string goes through the same conversion as GetLink, so a subscriber and a
                // one-off read get the same link and status for the same value.
                var imageResult = this.CreateLink(linkValue);

                publishResult.LinkValue = imageResult.Data;
                publishResult.Status = imageResult.Status;
            }

            return publishResult;
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Creates an IUidItem from the specified string
        /// </summary>
        /// <param name="linkValue">The string to create an IUidItem from</param>
        /// <returns>The IUidBase object with status</returns>
        private SingleResult<IUidBase> CreateLink(string linkValue)
        {
            SingleResult<IUidBase> result = null;

            try
            {
                // The string is first made into a base record. The converter then resolves that
                // record in this node's model context, using this node's Id.
                var baseRecord = this._baseTFactory.CreateBaseT(linkValue);
                object convertedValue = this.uidResultConverter.ConvertObject(baseRecord, ModelContext, this.Id);
                // The three casts are checked in the order below, so if more than one could match,
                // LinkItemData takes precedence.
                LinkItemData linkItem = convertedValue as LinkItemData;
                Velledex.CCS.Common.Status.Status convertedStatus = convertedValue as Velledex.CCS.Common.Status.Status;
                FailedUidContent failedContent = convertedValue as FailedUidContent;

                if (linkItem != null)
                {
                    result = linkItem.GetUid();
                }
                else if (convertedStatus != null)
                {
                    result = new SingleResult<IUidBase>(convertedStatus, ClientStatus.ReferencedConfigurableItemDoesNotSupportView);
                }
                else if (failedContent != null)
                {
                    result = new SingleResult<IUidBase>(failedContent.GetStatus(), ClientStatus.ReferencedConfigurableItemDoesNotSupportView);
                }
                else
                {
                    // Any other converted type, including null, produces a result with a null
                    // status.
                    result = new SingleResult<IUidBase>(null, ClientStatus.ReferencedConfigurableItemDoesNotSupportView);
                }
            }
            catch (Velledex.CCS.Common.Status.StatusException e)
            {
                // This handler must stay ahead of the general one, because C# rejects a catch for
                // a derived exception placed after one for its base. It also keeps the exception's
                // own status in the result.
                var le = new LogEntry("A StatusException occurred when attempting to create a Link item.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "StatusException", e } }, System.Diagnostics.TraceEventType.Error);
                this.Logger.Log(le);
                result = new SingleResult<IUidBase>(e.Status, ClientStatus.ReferencedConfigurableItemDoesNotSupportView);
            }
            catch (System.Exception e)
            {
                // Any other exception is logged under the same categories and yields a null
                // status, the same as an unrecognised conversion result.
                var le = new LogEntry("An Exception occurred when attempting to create a Link item.", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "Exception", e } }, System.Diagnostics.TraceEventType.Error);
                this.Logger.Log(le);
                result = new SingleResult<IUidBase>(null, ClientStatus.ReferencedConfigurableItemDoesNotSupportView);
            }

            return result;
        }

        #endregion

    }
}
