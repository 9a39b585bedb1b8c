using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Values;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.Facade;
using Velledex.DeviceUI.UidRenderer.Common.Models;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Common.ValidationRules;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Velledex.CCS.Common.Data.InformationModelConstants;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel
    {
        #region Overrides

        protected async override Task<Status> OnExecuteDeactivateAsync()
        {
            Status result = new Status();

            lock (_Lock)
            {
                // Deactivation applies only to non-FDI parameters in the Activated state whose
                // visibility list has the validator bit set; in every other case the state is left
                // unchanged.
                bool isValidator = (LocalInformationModelManager.VisibilityList.Value & (long)Velledex.CCS.Common.Data.InformationModel.TemplateConstants.ConditionalVisibility.VISIBILITY_VALIDATOR) != 0;
                if (State == ItemState.Activated && View != ViewDataSource.FDI && isValidator)
                {
                    State = ItemState.Deactivated;
                }
            }

            return result;
        }

        protected async override Task<Status> OnExecuteActivateAsync()
        {
            Status result = new Status();

            lock (_Lock)
            {
                // Activation mirrors deactivation: it needs the Deactivated state, a non-FDI view
                // and the validator visibility bit.
                bool isValidator = (LocalInformationModelManager.VisibilityList.Value & (long)Velledex.CCS.Common.Data.InformationModel.TemplateConstants.ConditionalVisibility.VISIBILITY_VALIDATOR) != 0;
                if (State == ItemState.Deactivated && View != ViewDataSource.FDI && isValidator)
                {
                    State = ItemState.Activated;
                }
            }

            return result;
        }

        /// <summary>
        /// Any pre–GET setup or validation steps.  To be overridden in derived classes as needed.
        /// </summary>
        protected async override Task PreGetValueAsync()
        {
            await base.PreGetValueAsync();
        }

        /// <summary>
        /// Any additional steps after the last step of the GET operation.
        /// To be overriden in derived classes as needed.
        /// </summary>
        protected override async Task PostGetValueAsync()
        {
            await base.PostGetValueAsync();
        }

        /// <summary>
        /// Override this method to perform any setup necessary before the parameter
        /// subscribes to its value.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected async override Task PreSubscribeAsync()
        {
            await base.PreSubscribeAsync();
        }

        /// <summary>
        /// Override this method to perform any cleanup necessary after the parameter
        /// unsubscribes from its value.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected async override Task PostUnsubscribeAsync()
        {
            await base.PostUnsubscribeAsync();
        }

        /// <summary>
        /// Override this method to perform any setup necessary before unsubscribing
        /// from the parameter's value.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected async override Task PreUnSubscribeAsync()
        {
            await base.PreUnSubscribeAsync();
        }

        /// <summary>
        /// Override this method to perform any cleanup necessary after the parameter
        /// subscribes to its value.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected async override Task PostSubscribeAsync()
        {
            await base.PostSubscribeAsync();
        }

        /// <summary>
        /// Override this method to perform any additional steps necessary to
        /// finish sending local edits back to the daemon.  To be overridden
        /// in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected async override Task PostSendEditsAsync()
        {
            await base.PostSendEditsAsync();
        }

        /// <summary>
        /// Override this method to add new logic to perform initialization overrides.
        /// </summary>
        /// <returns></returns>
        protected async override Task PostInitializeAsync()
        {
            await base.PostInitializeAsync();
        }

        /// <summary>
        /// Override this method to add new logic to perform post attribute data load overrides. 
        /// </summary>
        /// <returns></returns>
        protected async override Task PostDataLoadAsync()
        {
            await base.PostDataLoadAsync();
        }

        /// <summary>
        /// * 1. Finds if a given attribute contains Aggreagorate value as ClassAttribute
        ///   * 2. If contains returns true
        ///   * 3. Else false
        /// </summary>
        /// <param name="propertyAttribute">IAttributeViewModel</param>
        /// <returns>True as Class Attribute  returns True When Aggregate Class  as Value</returns> 

        public bool IsContainAggregateClass(IAttributeViewModel propertyAttribute)
        {
            bool IsAggregateClassValue = false;
            // The check guards the cast below. Data must be a ClassAttribute, yet it is read
            // through ClassValue, so both types must apply to the same object.
            if (propertyAttribute != null && propertyAttribute.Data != null && propertyAttribute.Data as ClassAttribute != null)
            {
                ClassAttribute attrClassData = (ClassAttribute)((ClassValue)propertyAttribute.Data).AttributeValue;
                // Every bit of the AGGREGATE mask must be set; other class bits do not change the
                // result.
                IsAggregateClassValue = ((attrClassData.Value & (long)CCS.Common.Data.InformationModel.TemplateConstants.AttributeClassAttribute.AGGREGATE) == (long)CCS.Common.Data.InformationModel.TemplateConstants.AttributeClassAttribute.AGGREGATE);
            }
            return IsAggregateClassValue;
        }


        /// <summary>
        /// Override this method to add new logic to perform post attribute property load overrides. 
        /// </summary>
        /// <returns></returns>
        protected async override Task PostPropertyLoadAsync()
        {
            await base.PostPropertyLoadAsync();
        }

        /// <summary>
        /// Performs cleanup on the Value attribute.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected async override Task PostDisposeAsync()
        {
            await base.PostDisposeAsync();
        }

        /// <summary>
        /// Returns an enumerable of the implemented subcribable attributes.  By default returns a list of
        /// all of the core attributes.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<IAttributeViewModel> GetImplementedSubscriptionAttributes()
        {
            IEnumerable<IAttributeViewModel> result = null;

            // FDI views use a fixed attribute list, and no base or additional attributes are added
            // to it.
            if (View == ViewDataSource.FDI)
            {
                // The Value, Label, Units, General Visibility, Value Validity, and Default attributes are used to populate an FDI Variable object according to spec.
                result = new List<IAttributeViewModel>
                {
                    Value,
                    ValidityFacade,
                    VisibilityFacade,
                    IsModified,
                    Class,
                    Help,
                    IsCritical,
                    IsLoopWarningVariable,
                    IsFactoryProtectedVariable,
                    WriteAsOneRelations
                };
            }
            else
            {
                // Union drops duplicates, so an additional attribute that is already a base
                // attribute is subscribed only once.
                result = base.GetImplementedSubscriptionAttributes();

                //Add additional attributes if there are any and they do not contain AdditionalAttributes.
                IEnumerable<IAttributeViewModel> AdditionalAttribute = AddAdditionalAttributesSubscription();
                if (AdditionalAttribute != null)
                {
                    // AddAdditionalAttributesSubscription is called a second time here, so each
                    // call must return the same attributes.
                    result = result.Union(AddAdditionalAttributesSubscription());
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an enumerable of the implemented subcribable attributes.  By default returns a list of
        /// all of the core attributes.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<IAttributeViewModel> GetImplementedAttributes()
        {
            //Identify the string attribute name and perform the getAttribute to ensure the value is loaded into to the parameter to avoid Null reference error. 
            if (AdditionalValueName != null)
            {
                // GetAttribute is called only to load each named attribute into the parameter
                // before the lists below are built; its result is not used.
                foreach (string attributeName in AdditionalValueName)
                {
                    IAttributeViewModel attributeViewModel = GetAttribute(attributeName);
                }
            }

            IEnumerable<IAttributeViewModel> result = null;

            if (View == ViewDataSource.FDI)
            {
                // The Value, Label, Units, General Visibility, Value Validity, and Default attributes are used to populate an FDI Variable object according to spec.
                result = new List<IAttributeViewModel>
                {
                    Value,
                    ValidityFacade,
                    VisibilityFacade,
                    IsModified,
                    Class,
                    Help,
                    IsCritical,
                    IsLoopWarningVariable,
                    IsFactoryProtectedVariable,
                    WriteAsOneRelations
                };
            }
            else
            {
                result = base.GetImplementedAttributes();

                // implemented additional attributes(extensions)
                List<IAttributeViewModel> attributeList = new List<IAttributeViewModel>();
                // The base result is copied into a new list so Handling can be appended without
                // changing the base enumerable.
                attributeList.AddRange(result);
                // Handling is added without a duplicate check; if the base list already holds it,
                // it appears twice.
                attributeList.Add(Handling);

                // including handling attr in results.
                result = attributeList.ToArray();
            }

            return result;
        }

        protected IEnumerable<IAttributeViewModel> GetReadWriteImplementedSubscriptionAttributes()
        {
            IEnumerable<IAttributeViewModel> result = null;

            // In FDI views only these four attributes can be written, a subset of the FDI
            // subscription list.
            if (View == ViewDataSource.FDI)
            {
                // The Value, Label, Units, General Visibility, Value Validity, and Default attributes are used to populate an FDI Variable object according to spec.
                result = new List<IAttributeViewModel>
                {
                    Value,
                    IsModified,
                    Help,
                    WriteAsOneRelations
                };
            }
            else
            {
                result = base.GetReadWriteImplementedSubscriptionAttributes();
            }

            return result;
        }

        /// <summary>
        /// Returns an enumerable of the implemented attributes.  By default returns a list of
        /// all of the core attributes.  To be overridden in derived classes as needed.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// Unlike GetImplementedSubscriptionAttributes, this is a read-write property for
        /// the various attributes so that you can load a parameter item offline and set
        /// the various attributes to simulate the appearance of a device.
        /// </remarks>
        protected override IEnumerable<IAttributeViewModel> GetReadWriteImplementedAttributes()
        {
            IEnumerable<IAttributeViewModel> result = null;

            if (View == ViewDataSource.FDI)
            {
                // The Value, Label, Units, General Visibility, Value Validity, and Default attributes are used to populate an FDI Variable object according to spec.
                result = new List<IAttributeViewModel>
                {
                    Value,
                    IsModified,
                    Help,
                    WriteAsOneRelations
                };
            }
            else
            {
                result = base.GetReadWriteImplementedAttributes();
            }

            return result;
        }

        /// <summary>
        /// Transfer the edits to item.
        /// </summary>
        /// <returns></returns>
        public async override Task TransferEditsToItemAsync()
        {
            // Only the Value attribute transfers its edits; other attributes are not transferred
            // here.
            await Value.TransferEditsToItemAsync();
        }     

        #endregion

        #region Methods

        /// <summary>
        /// Runs the refresh action unless it is to be invoked only once and, when it
        /// succeeded, reloads the value of the parameter.
        /// </summary>
        /// <returns></returns>
        private async Task RefreshValueAsync()
        {
            // The refresh action runs here only when it is not limited to a single invocation.
            if (!InvokeRefreshActionOnce)
            {
                await InvokeRefreshActionAsync();

                // The value is reloaded, post-processed and marked Refreshed only after the
                // refresh action reports success; otherwise the old value and state are kept.
                if (IsRefreshActionSuccessfullyExecuted)
                {
                    // The value is reloaded before PostGetValueAsync so derived classes see the
                    // refreshed data.
                    await ((IAttributeViewModel)Value).GetDataAsync(false);
                    await PostGetValueAsync();
                    ParameterStatus.SetState(ParameterStateEnum.Refreshed);
                }
            }
        }

        /// <summary>
        /// Subscribes the attributes of the parameter, publishes each tracked subscription
        /// and logs the subscription details.
        /// </summary>
        /// <returns></returns>
        private async Task<Status> SubscribeParameterAsync()
        {
            bool subscribeAttributes = false;

            lock (_Lock)
            {
                // The class attribute is widened to long so its Dynamic bit can be tested; only a
                // set Dynamic bit blocks subscription, and only when KeepDynamicVariablesStatic is
                // true.
                bool isDynamic = ((long)(ClassEnum)(object)GetClassAttribute().Value & (long)ClassEnum.Dynamic) != 0;
                bool canSubscribe = true;
                if (KeepDynamicVariablesStatic)
                {
                    canSubscribe = !isDynamic;
                }

                // Only an Initialized, non-FDI item moves to Subscribing; an item in any other
                // state skips the attribute work and is still marked Subscribed below.
                if (State == ItemState.Initialized && View != ViewDataSource.FDI && canSubscribe)
                {
                    State = ItemState.Subscribing;
                    subscribeAttributes = true;
                }
                else if (View == ViewDataSource.FDI)
                {
                    State = ItemState.Subscribed;
                }
            }

            // The subscription work runs outside the lock because it awaits; the Subscribing state
            // set under the lock keeps a second caller from starting it again.
            if (subscribeAttributes)
            {
                await PrepareSubscriptionsAsync();

                List<IAttributeViewModel> attributes = new List<IAttributeViewModel>();

                // A critical parameter subscribes only the four attributes below. The flag is read
                // only when its status is present and successful, so a failed IsCritical load
                // falls back to the full list.
                if (IsCritical.Status != null && IsCritical.Status.IsSuccessful && (bool)IsCritical.Data)
                {
                    attributes.Add(Value);
                    attributes.Add(IsModified);
                    attributes.Add(Help);
                    attributes.Add(WriteAsOneRelations);
                }
                else
                {
                    attributes.Add(Value);
                    attributes.Add(ValidityFacade);
                    attributes.Add(VisibilityFacade);
                    attributes.Add(IsModified);
                    attributes.Add(Class);
                    attributes.Add(Help);
                    attributes.Add(IsCritical);
                    attributes.Add(IsLoopWarningVariable);
                    attributes.Add(IsFactoryProtectedVariable);
                    attributes.Add(WriteAsOneRelations);

                    // Handling is subscribed only for writable parameters.
                    if (!IsReadOnly)
                    {
                        attributes.Add(Handling);
                    }

                    if (IsForBulkEdit)
                    {
                        attributes.Add(IsMarkedForBulkTransfer);
                    }
                }

                // All subscriptions start before any is awaited, so they run concurrently;
                // Task.WhenAll waits for every one and rethrows if any fails.
                List<Task> subscriptionTasks = new List<Task>();
                attributes.ForEach(attribute => subscriptionTasks.Add(attribute.SubscribeAsync()));
                // The additional attributes are added to the list after their tasks start, so they
                // are also logged. This call must return a non-null list, or ForEach throws.
                List<IAttributeViewModel> additionalAttributes = AddAdditionalAttributesSubscription();
                additionalAttributes.ForEach(attribute => subscriptionTasks.Add(attribute.SubscribeAsync()));
                attributes.AddRange(additionalAttributes);
                await Task.WhenAll(subscriptionTasks);

                await PostSubscriptionsAsync();

                StringBuilder subscriptionLog = new StringBuilder();
                subscriptionLog.Append("Parameter \"" + Label + "\" Subscriptions:\n");

                // One log line per attribute. A tracked item is published only for attributes that
                // received a subscription id; the rest log "<null>" ids with their error flag and
                // status.
                foreach (IAttributeViewModel attribute in attributes)
                {
                    string subscriptionId = "<null>";
                    string subscriptionSubId = "<null>";

                    if (attribute.SubscriptionId != null)
                    {
                        subscriptionId = string.Format("{0}", attribute.SubscriptionId.Id);
                        if (attribute.SubscriptionId.SubId != null)
                        {
                            subscriptionSubId = attribute.SubscriptionId.SubId;
                        }

                        string paramTypeName = GetType().Name;
                        // The tracked item carries the id plus labelled context strings, for
                        // example "AttributeName:Value", so a subscription can be traced back to
                        // its parameter.
                        TrackedSubscriptionItem trackedItem = new TrackedSubscriptionItem(attribute.SubscriptionId, new List<string>
                        {
                            "ParameterLabel:" + Label,
                            "BrowseName:" + BrowseName,
                            "ParamTypeName:" + paramTypeName,
                            "AttributeName:" + attribute.Name
                        });
                        _EventAggregator.GetEvent<SubscribeEvent>().Publish(trackedItem);
                    }

                    subscriptionLog.Append("  Attribute Name:" + attribute.Name + ",  " + string.Format("IsSubscribed:{0},  ", attribute.SubscriptionId != null) + "SubscriptionId:" + subscriptionId + ",  SubscriptionSubId:" + subscriptionSubId);

                    if (attribute.SubscriptionId == null)
                    {
                        subscriptionLog.Append(string.Format(",  IsError:{0},  Status:{1}", ((IAttributeStatus)attribute).IsError, attribute.Status.StatusData));
                    }

                    subscriptionLog.Append("\n");
                }

                ParameterLogEntry logEntry = new ParameterLogEntry(subscriptionLog.ToString(), new List<string> { BrowsePath }, TraceEventType.Verbose);
                Logger.Log(logEntry);
            }

            // Reached on every path, including a skipped or FDI subscription, so the state always
            // ends as Subscribed and a Success status is returned.
            lock (_Lock)
            {
                State = ItemState.Subscribed;
            }

            return new Status(null, StatusType.Success, true);
        }

        #endregion
    }
}
