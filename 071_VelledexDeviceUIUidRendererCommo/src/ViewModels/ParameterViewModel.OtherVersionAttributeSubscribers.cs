/*
 * Folds notifications from a parameter's attributes into the parameter's own state. The value
 * handler maps the attribute's error flag and data quality onto ParameterStatus and an error
 * state, then may override the state from the secondary quality, updates the submodel and logs the
 * outcome. The modified, visibility and validity handlers copy a boolean payload into a property
 * under a lock and ignore any other payload. The value handler reads IsParameterValueModified
 * under the same Lock that the modified handler writes it under. Each handler does its work
 * synchronously and returns an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Base class of every renderable signal view models.
    /// </summary>
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel, IItemViewModel, IDisposable, ISubscribable, IItemViewModelDataInitialization, IAttributeNotificationCallback, IParameterChangeNotification, ISubWindowViewModel, IContainSubWindowCallback, IDynamicItem, IActionStateNotification, IEquatable<ParameterViewModel>, IParameterValueChangeNotificationCallback, IIsMarkedForTransferCallback, IItemBehavior, ISourceParameter
    {
        /// <summary>
        /// Subscribes for notification from Value attribute.
        /// </summary>
        /// <param name="attribute">Value ViewModel associated with the parameter.</param>
        /// <returns>The task that subscribes to attribute</returns>
        private Task ValueSubscriberAsync(IValueAttributeViewModel attribute)
        {
            if (attribute == null)
            {
                throw new System.ArgumentNullException("attribute");
            }

            // Status is copied before any branching, so it is taken from the attribute whether or
            // not the attribute is in error.
            this.Status = ((IAttributeViewModel)attribute).Status;
            if (((IAttributeStatus)attribute).IsError)
            {
                if (attribute.DataQuality != null)
                {
                    // A default quality on a class-local parameter clears the attribute's error
                    // flag, but handling still continues through the quality checks below within
                    // this same error branch.
                    if (attribute.DataQuality.IsDefault() && this.IsClassLocal())
                    {
                        ((IAttributeStatus)attribute).SetIsError(false);
                        Logger.Log(new ParameterLogEntry($"Parameter : {Label} Disregard NOT Good value quality since it is of Class Local.", new List<string> { BrowsePath }, TraceEventType.Information));
                    }

                    var dataQualityViewModel = attribute.DataQuality as AttributeDataQualityViewModel;
                    // Three cases are chosen in order: a Status nested inside the DataQuality's
                    // AdditionalInformation, then a DataQuality with no Status inside it, then
                    // neither, which falls back to the plain quality value.
                    if ((dataQualityViewModel?.Quality.AdditionalInformation as DataQuality)?.AdditionalInformation is Velledex.CCS.Common.Status.Status status)
                    {
                        // NotConnectedToItem gives a subscription error, and ItemNotAvailable
                        // makes the parameter Visible without touching the error state. Any other
                        // status code leaves both unchanged.
                        if (this.AreUnconnectedQualities(status, CommonStatus.NotConnectedToItem))
                        {
                            this.ParameterStatus.SetState(ParameterStateEnum.SubscriptionError);
                            this.SetErrorState(ErrorState.SubscriptionError, true);
                        }
                        else if (status.StatusData is ConfigurationStatusCode && (ConfigurationStatusCode)status.StatusData == ConfigurationStatusCode.ItemNotAvailable)
                        {
                            this.ParameterStatus.SetState(ParameterStateEnum.Visible);
                        }
                    }
                    else if (dataQualityViewModel?.Quality.AdditionalInformation is DataQuality)
                    {
                        // Only DeviceCommunicationError is acted on here. Any other quality in
                        // this wrapper leaves the state as it was.
                        if (((DataQuality)dataQualityViewModel.Quality.AdditionalInformation).Quality == QualityEnum.DeviceCommunicationError)
                        {
                            // If the value is not connected then block it.
                            this.ParameterStatus.SetState(ParameterStateEnum.Bad);
                            this.SetErrorState(ErrorState.Disabled, true);
                        }
                    }
                    else
                    {
                        var quality = attribute.DataQuality.GetQuality();
                        // The range checks depend on the declared order of QualityEnum. Even a
                        // Good-range quality disables the item, because the attribute is still
                        // flagged as in error.
                        if (quality >= QualityEnum.Good && quality <= QualityEnum.GoodLocalOverride)
                        {
                            this.ParameterStatus.SetState(ParameterStateEnum.Visible);
                            this.SetErrorState(ErrorState.Disabled, true);
                        }
                        else if (quality >= QualityEnum.ShuttingDown && quality <= QualityEnum.BadOutOfService)
                        {
                            // Qualities from ShuttingDown to BadOutOfService mark the parameter
                            // Bad and disable it.
                            this.ParameterStatus.SetState(ParameterStateEnum.Bad);
                            this.SetErrorState(ErrorState.Disabled, true);

                            if (View == ViewDataSource.Overrule && !this.IsReadOnly)
                            {
                                var currentQuality = attribute.DataQuality.GetQuality();
                                if (currentQuality == QualityEnum.Good || currentQuality == QualityEnum.GoodCascade)
                                {
                                    // The flag records that Handling was forced to Unlocked, so
                                    // that a later error-free notification re-reads Handling and
                                    // then clears the flag.
                                    this.isHandlingUnlocked = true;
                                    ((IOverruleDataAttributeViewModel)this.Handling).SetData(AttributeHandlingEnum.Unlocked);
                                }
                            }
                        }
                    }
                }
            }
            else if (((IAttributeStatus)attribute).IsSubscriptionActive || !((IAttributeStatus)attribute).IsSubscribable)
            {
                lock (this.Lock)
                {
                    // Runs under Lock, the same lock taken when IsParameterValueModified is
                    // written, so the state is refreshed against a settled modified flag. Either
                    // that flag or IsMatchingGroupModified being true is passed as the second argument.
                    this.ParameterStatus.RefreshState(attribute, this.IsParameterValueModified || this.IsMatchingGroupModified);
                }

                // Any earlier error state is cleared once the subscription is active or the
                // attribute cannot be subscribed to at all.
                this.SetErrorState(ErrorState.None, true);

                // This is the counterpart of the unlock above. Wait blocks the calling thread
                // until Handling has been re-read, and the flag is reset only afterwards.
                if (View == ViewDataSource.Overrule && !this.IsReadOnly && this.isHandlingUnlocked)
                {
                    ((IAttributeViewModel)this.Handling).GetDataAsync(true).Wait();
                    this.isHandlingUnlocked = false;
                }

                // The value-changed callback fires only on this error-free path, after the state
                // has been refreshed and the error cleared.
                if (DataPointParameterValueChangedCallback != null)
                {
                    DataPointParameterValueChangedCallback.NotifyValueChanged(this);
                }
            }
            else
            {
                // Reached when the attribute has no error but is subscribable and its subscription
                // is not active.
                this.ParameterStatus.SetState(ParameterStateEnum.SubscriptionError);
                this.SetErrorState(ErrorState.SubscriptionError, true);
            }

            // Runs after every branch above, so a LocalOverrideMark secondary quality replaces any
            // state set earlier with Overruling. It is skipped when DataQuality is null, as in the
            // error branch.
            if (this.RendererBehavior.ShouldAllowValueOutOfRangeInputs && attribute.DataQuality != null)
            {
                // The secondary quality is stored whenever out-of-range input is allowed, even
                // when it is not LocalOverrideMark.
                var secondaryQuality = attribute.DataQuality.GetSecondaryQuality();
                this.ParameterStatus.SetSecondaryQuality(secondaryQuality);

                if (secondaryQuality == QualityEnum.LocalOverrideMark)
                {
                    this.ParameterStatus.SetState(ParameterStateEnum.Overruling);
                }
            }

            // The submodel is updated only after the state, error state and secondary quality have
            // all been settled.
            this.UpdateSubmodel();

            // The log records the final state and secondary state that result from every branch
            // above.
            Logger.Log(
                    new ParameterLogEntry(
                        "Notification due to Value change. " + "\n" +
                        "Parameter Label : \"" + this.Label + "\"" + "\n" +
                        "Parameter Reference ID : \"" + this.ParameterReferenceId + "\"" +
                        string.Format("\nValue :{0} ", attribute.Data) +
                        string.Format("\nIsError :{0} ", ((IAttributeStatus)attribute).IsError) +
                        string.Format("\nState :{0}", this.ParameterStatus.State) +
                        string.Format("\nSecondary State :{0}", this.ParameterStatus.SecondaryState),
                        new List<string> { this.BrowseName },
                        TraceEventType.Information));

            // Nothing here is awaited, so the returned task is always already complete.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Subscribes for notification from DataPointParameterValueModified attribute.
        /// </summary>
        /// <param name="attribute">DataPointParameterValueModified ViewModel associated with the parameter.</param>
        /// <returns>The task that subscribes to attribute</returns>
        private Task DataPointParameterValueModifiedSubscriberAsync(IAttributeViewModel attribute)
        {
            if (attribute == null)
            {
                throw new System.ArgumentNullException("attribute");
            }

            // A payload that is not a bool, including null, is ignored and the previous modified
            // flag stays in place.
            if (attribute.Data is bool)
            {
                // Both the write and the notification happen under Lock, so the value handler's
                // RefreshState never sees the flag mid-update.
                lock (Lock)
                {
                    this.IsParameterValueModified = ((bool)attribute.Data);

                    this.NotifyParameterValueModified(this.IsParameterValueModified);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Subscribes for notification from Visibility attribute.
        /// </summary>
        /// <param name="attribute">Visibility ViewModel associated with the parameter.</param>
        /// <returns>The task that subscribes to attribute</returns>
        private Task VisibilitySubscriberAsync(IAttributeViewModel attribute)
        {
            if (attribute == null)
            {
                throw new System.ArgumentNullException("attribute");
            }

            if (attribute.Data is bool)
            {
                // VisibilityLock is separate from Lock, so visibility updates do not wait on value
                // or modified-flag handling.
                lock (VisibilityLock)
                {
                    this.Visibility = ((bool)attribute.Data);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Subscribes for notification from Validity attribute.
        /// </summary>
        /// <param name="attribute">Validity ViewModel associated with the parameter.</param>
        /// <returns>The task that subscribes to attribute</returns>
        private Task ValiditySubscriberAsync(IAttributeViewModel attribute)
        {
            if (attribute == null)
            {
                throw new System.ArgumentNullException("attribute");
            }

            if (attribute.Data is bool)
            {
                // ValidityLock likewise guards only Validity, independent of the other locks.
                lock (ValidityLock)
                {
                    this.Validity = ((bool)attribute.Data);
                }
            }

            return Task.CompletedTask;
        }
    }
}
