/*
 * Reacts to a change in one attribute of a parameter view model and supplies the equality
 * operators for these view models. Notify writes a verbose log entry describing the attribute and
 * its subscription, then starts a background refresh of the facade matching the attribute's name.
 * The two virtual members give derived classes hooks, and both default to doing nothing.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Abstract Class, ParameterViewModel providing common attributes and methods
    /// to all other type of parameters.
    /// </summary>
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel, IEquatable<ParameterViewModel>
    {
        /// <summary>
        /// The default returns a new empty list, so no extra attributes are supplied unless a
        /// derived class overrides this.
        /// </summary>
        protected virtual List<IAttributeViewModel> AddAdditionalAttributesSubscription() => new List<IAttributeViewModel>();

        /// <summary>
        /// The default does nothing and completes at once.
        /// </summary>
        protected virtual async Task PostSubscriptionsAsync() { }

        /// <summary>
        /// Distinct instances are equal only when both are non-null and their ParameterReferenceId
        /// values are equal.
        /// </summary>
        public static bool operator ==(ParameterViewModel param1, ParameterViewModel param2)
        {
            if (ReferenceEquals(param1, param2))
                return true;

            if (param1 is null || param2 is null)
                return false;

            // Two distinct instances whose labels are both null are never equal, even with
            // matching ids, while a null label on just one side still allows the id comparison.
            if (param1.Label == null && param2.Label == null)
                return false;

            if (param1.ParameterReferenceId.Equals(param2.ParameterReferenceId))
                return true;

            return false;
        }

        public static bool operator !=(ParameterViewModel param1, ParameterViewModel param2) => !(param1 == param2);

        /// <summary>
        /// Errors are caught and logged here rather than passed to the caller.
        /// </summary>
        public virtual void Notify(IAttributeViewModel attribute)
        {
            try
            {
                if (attribute is null)
                    return;

                // These placeholders appear in the log when the attribute has no subscription id
                // or no sub-id.
                string subscriptionsId = "<null>";

                string subscriptionsSubId = "<null>";
                if (attribute.SubscriptionId != null)
                {
                    subscriptionsId = $"{attribute.SubscriptionId.Id}";
                    if (attribute.SubscriptionId.SubId != null)
                        subscriptionsSubId = attribute.SubscriptionId.SubId ?? $"";
                }

                var logEntry = new ParameterLogEntry("Parameter : " + Label
                                + " " + $"\nAttributeName: {attribute.Name}({attribute.Data}) "
                                + $"\nIsError: {attribute.IsError} "
                                + $"\nSubscriptionId: {subscriptionsId}"
                                + $"\nSubscriptionSubId: {subscriptionsSubId}"
                                + $"\nIsSubscriptionActive: {attribute.IsSubscriptionActive}", new List<string> { BrowsePath }, System.Diagnostics.TraceEventType.Verbose);
                logEntry.ExtendedProperties.Add("AttributeStatus", attribute.Status);
                Logger.Log(logEntry);

                // When IsForGrid is false, a "Validity" change matches none of the branches below,
                // so nothing is refreshed.
                if (IsForGrid && attribute.Name == "Validity")
                {
                    // The refresh is started without being awaited, so Notify returns before it
                    // ends, and exceptions raised inside the task do not reach the catch below.
                    Task.Run(async () => await ValidityFacade?.GetDataAsync(true));
                }
                else if (attribute.Name == "Visibility")
                {
                    Task.Run(async () => await VisibilityFacade?.GetDataAsync(true));
                }
                else if (attribute.Name == "IsModified")
                {
                    Task.Run(async () =>
                    {
                        await IsModified?.GetDataAsync(true);
                    });
                }
                else if (attribute.Name == "Value")
                {
                    Task.Run(async () => await Value?.GetDataAsync(true));
                }
            }
            catch (Exception e)
            {
                var logEntry = new ParameterLogEntry("Something went wrong while notifying Parameter for an attribute change.",
                    new List<string> { BrowsePath }, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);
            }
        }
    }
}
