/*
 * Holds part of an abstract parameter view model: it builds a regular-expression input mask from a
 * numeric display format, resolves the parameter's class attribute and starts its subscriptions,
 * forwards value updates and flag resets to the value object, and handles disposal, equality and
 * hashing. The value object and the instance itself are reached through dynamic calls, so the
 * members used on them are bound at run time. Subscription setup relies on the shared flags
 * IsSubscriptionSet, IsInitiatingSubscription and IsClassResolved. It runs in a fixed order: class
 * resolution first, then the value's subscription, then the class subscription. Dispose later
 * undoes the subscription in the background.
 */
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Async;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    #region *** using ***

    #endregion

    /// <summary>
    /// Base for all parameter view model implementations.
    /// </summary>
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel, IItemViewModel, IDisposable, ISubscribable, IItemViewModelDataInitialization, IAttributeNotificationCallback, IParameterChangeNotification, ISubWindowViewModel, IContainSubWindowCallback, IDynamicItem, IActionStateNotification, IEquatable<ParameterViewModel>, IParameterValueChangeNotificationCallback, IIsMarkedForTransferCallback, IItemBehavior, ISourceParameter
    {
        #region internal methods

        /// <summary>
        /// Converts the display format to a regex mask.
        /// </summary>
        /// <param name="displayFormat">The display format</param>
        /// <param name="underlyingFormat">Placeholder for hexadecimal parameters.</param>
        /// <returns>The mask.</returns>
        protected virtual string ConvertToMask(string displayFormat, ref string underlyingFormat)
        {
            /* .NET Format strings
             * https://msdn.microsoft.com/en-us/library/0c899ak8(vs.110).aspx
             * Numeric format strings
             * https://msdn.microsoft.com/en-us/library/dwhawy9k(v=vs.110).aspx
             * Custom numeric format strings
             * https://msdn.microsoft.com/en-us/library/0c899ak8(v=vs.110).aspx
             */

            var result = string.Empty;

            // Any exception in the conversion, such as a null display format or a non-numeric
            // precision part, ends up in the catch below.
            try
            {
                var digits = 0;
                var precision = 0;
                var numberAlphabet = string.Empty;
                // If no letter below matches, formatAlpha stays a space, so the removal step later
                // cuts the format only at its first space, if it has one.
                var formatAlpha = ' ';

                // Each check looks for the letter anywhere in the string, and later checks
                // overwrite earlier ones, so the last matching letter in this list wins; i, l, o
                // and u all fall into the integer class d.
                if (displayFormat.Contains("f") || displayFormat.Contains("F"))
                    formatAlpha = 'f';

                if (displayFormat.Contains("e") || displayFormat.Contains("E"))
                    formatAlpha = 'e';

                if (displayFormat.Contains("g") || displayFormat.Contains("G"))
                    formatAlpha = 'g';

                if (displayFormat.Contains("d") || displayFormat.Contains("D"))
                    formatAlpha = 'd';

                if (displayFormat.Contains("i") || displayFormat.Contains("I"))
                    formatAlpha = 'd';

                if (displayFormat.Contains("n") || displayFormat.Contains("N"))
                    formatAlpha = 'n';

                if (displayFormat.Contains("l") || displayFormat.Contains("L"))
                    formatAlpha = 'd';

                if (displayFormat.Contains("o") || displayFormat.Contains("O"))
                    formatAlpha = 'd';

                if (displayFormat.Contains("u") || displayFormat.Contains("U"))
                    formatAlpha = 'd';

                // The hex branches set the characters the mask accepts. The "#" branches run later
                // and override the plain ones, adding the 0x or 0X prefix characters and reporting
                // "#X" through underlyingFormat.
                if (displayFormat.Contains("x"))
                {
                    formatAlpha = 'x';
                    numberAlphabet = "a-fA-F";
                    underlyingFormat = "X";
                }

                if (displayFormat.Contains("X"))
                {
                    formatAlpha = 'X';
                    numberAlphabet = "a-fA-F";
                    underlyingFormat = "X";
                }

                if (displayFormat.Contains("X") && displayFormat.Contains("#"))
                {
                    formatAlpha = 'X';
                    numberAlphabet = "0Xa-fA-F";
                    underlyingFormat = "#X";
                }

                if (displayFormat.Contains("x") && displayFormat.Contains("#"))
                {
                    formatAlpha = 'x';
                    numberAlphabet = "0xa-fA-F";
                    underlyingFormat = "#X";
                }

                // The upper-case letter is used when it is present so that the removal below finds
                // the character the string actually holds; for example, "F2" gives 'F'.
                if (displayFormat.Contains(char.ToUpper(formatAlpha)))
                    formatAlpha = char.ToUpper(formatAlpha);

                // Cuts off the letter and everything after it, leaving the width and precision
                // prefix: "8.2f" becomes "8.2", while "F2" becomes empty, so a digit after the
                // letter never sets the precision.
                if (displayFormat.Contains(formatAlpha))
                    displayFormat = displayFormat.Remove(displayFormat.IndexOf(formatAlpha));

                if (displayFormat != "")
                {
                    var formatArray = displayFormat.Split('.');

                    // Only the last two dot-separated parts count; the last is the precision, and
                    // int.Parse throws on a non-number, which sends control to the catch.
                    if (formatArray.Count() > 1)
                    {
                        precision = int.Parse(formatArray[formatArray.Count() - 1]);

                        if (formatArray[formatArray.Count() - 2] != "")
                        {
                            int originalPrecision;

                            // Worked example: "8.2" gives precision 2 and digits 8. An empty or
                            // non-numeric integer part makes digits negative instead, so ".2"
                            // gives -3, which the next step clamps to 0.
                            if (int.TryParse(formatArray[formatArray.Count() - 2], out originalPrecision))
                                digits = originalPrecision;
                            else
                                digits -= precision + 1;
                        }
                        else
                        {
                            digits -= precision + 1;
                        }
                    }
                }

                // Positive widths are reduced by precision minus one, so "8.2" leaves 8 - 1 = 7
                // integer digits; zero or less means no upper limit.
                if (digits > 0)
                    digits -= precision - 1;
                else
                    digits = 0;

                // For hex formats, the numeric remainder alone sets the digit limit and replaces
                // any width computed above: "4X" gives 4, while "#" does not parse and leaves 0.
                // Values above 16 are also dropped to 0, which means no limit.
                if (!string.IsNullOrEmpty(numberAlphabet))
                {
                    var leadingZeros = 0;
                    int.TryParse(displayFormat, out leadingZeros);

                    if (leadingZeros > 16)
                        leadingZeros = 0;

                    digits = leadingZeros;
                }

                // Both branches build an alternation: an optionally signed number with an optional
                // fraction, or a plain digit run. For example, ".2f" yields
                // -?([0-9]{1,}\.[0-9]{1,2}|[0-9]{1,}).
                if (digits == 0)
                {
                    result = @"-?([0-9" + numberAlphabet + @"]{1,}";

                    if (precision > 0)
                        result = result + @"\.[0-9" + numberAlphabet + @"]{1," + precision + @"}|[0-9" + numberAlphabet + @"]{1,})";
                    else
                        result = result + @"|[0-9" + numberAlphabet + @"]{1,})";
                }
                else
                {
                    // For example, "8.2f" yields -?([0-9]{1,7}\.[0-9]{1,2}|[0-9]{1,}) and "4X"
                    // yields -?([0-9a-fA-F]{1,4}|[0-9a-fA-F]{1,}).
                    result = @"-?([0-9" + numberAlphabet + @"]{1," + digits;

                    if (precision > 0)
                        result = result + @"}\.[0-9" + numberAlphabet + @"]{1," + precision + @"}|[0-9" + numberAlphabet + @"]{1,})";
                    else
                        result = result + @"}|[0-9" + numberAlphabet + @"]{1,})";
                }
            }

            catch(Exception e)
            {
                 Logger.Log(new ParameterLogEntry($"Error encountered while converting format to mask: {e}", new[] { BrowsePath }, TraceEventType.Error));
                // On failure the mask is the format text as it stands at this point, which may
                // already have lost its letter; a null input returns null.
                result = displayFormat;
            }

            return result;
        }

        /// <summary>
        /// Cleanup any managed resource.
        /// </summary>
        /// <param name="disposing"> Value specifying whether to dispose managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here and do nothing.
            if (isDisposed)
                return;

            if (disposing)
            {
                // The unsubscribe runs on the thread pool and is not awaited, so Dispose and the
                // base disposal can finish before it completes; IsSubscriptionSet is checked only
                // when the task runs.
                var awaitable = Task.Run(async () =>
                {
                    if(IsSubscriptionSet == true)
                        await UnsubscribeAsync().ConfigureAwait(false);
                }).ConfigureAwait(false);
            }

            // The instance is marked disposed even when disposing is false, so later calls skip
            // both the unsubscribe and the base disposal.
            isDisposed = true;
            base.Dispose(disposing);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Refreshes the state of the parameter as well as its value.
        /// </summary>
        public void RefreshState()
        {
            // Without a value there is nothing to refresh, and no change notification is raised.
            if (Value == null)
                return;

            // The status is recomputed under the shared lock, and the notification is raised after
            // the lock is released.
            lock (_mutualExclusive)
            {
                ParameterStatus.RefreshState(Value,IsParameterValueModified);
            }

            RaisePropertyChange();
        }

        /// <summary>
        /// Resets the flags of the parameter.
        /// </summary>
        public async void ResetFlags()
        {
            // The method is async void, so callers cannot await it or see its failures. The status
            // flags are reset first, then the value's own flags.
            ParameterStatus.ResetFlags();

            var value = Value as dynamic;
            // ResetFlags is bound at run time; a null value is skipped and yields false.
            var result = value?.ResetFlags()?? false;

            // UpdateValueAsync logs its own errors and may return null; the refresh below runs
            // whatever the response is.
            var response = await UpdateValueAsync();

            RefreshState();
        }

        #endregion

        #region equals and hash code

        /// <summary>
        /// Checks whether this parameter view model is equal to the given one.
        /// </summary>
        /// <param name="parameterViewModel">The other to compare with,</param>
        /// <returns>Indicates whether the view models are equal.</returns>
        public bool Equals(ParameterViewModel parameterViewModel) => this == parameterViewModel;

        /// <summary>
        /// Checks whether this parameter view model is equal to the given one.
        /// </summary>
        /// <param name="other">The other to compare with,</param>
        /// <returns>Indicates whether the view models are equal.</returns>
        public override bool Equals(object other) => Equals(other as ParameterViewModel);

        /// <summary>
        /// Generates the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Label and BrowseName are combined with XOR, and a null member adds nothing; both
            // null gives 0, and identical strings cancel each other to 0.
            var hashCode = 0;

            if (Label != null)
            {
                hashCode ^= Label.GetHashCode();
            }

            if (BrowseName != null)
            {
                hashCode ^= BrowseName.GetHashCode();
            }

            // don't use path as UID cannot return it (yet)
            return hashCode;
        }
        #endregion


        #region *** IItemViewModelDataInitialization ***

        /// <summary>
        /// Initializes the attributes connected to this view model and stores the change indicators.
        /// </summary>
        public virtual async Task<Status> InitializeDataAsync()
        {
            //nothing todo

            return new Status();
        }

        #endregion


        #region private methods

        #endregion

        #region attribute

        /// <summary>
        /// Searches for the class attribute of the parameter and returns its value.
        /// </summary>
        /// <returns>The class attribute value, or null if it could not be read.</returns>
        private AttributeValue GetClass()
        {
            // Any unsuccessful status gives null, which the caller turns into a
            // NotSupportedException because the value has no text.
            var attributeResult = UidNode.GetAttribute("Class");
            if (attributeResult.Status.IsSuccessful)
            {
                return attributeResult.Data;
            }
            return null;
        }

        #endregion

        #region *** Subscription ***

        /// <summary>
        /// Initiates the subscription.
        /// </summary>
        /// <returns>The status of the initiating.</returns>
        public async Task<Status> InitiateSubscriptionAsync()
        {
            //Ensure thread-save change to subscription state.

            if ((IsSubscriptionSet == false) && (IsInitiatingSubscription == false))
            {
                // A disposed instance skips all setup but still gets a new Status back.
                if (IsDisposed == false)
                {
                    try
                    {
                        if (!IsSubscriptionSet)
                        {
                            // While this flag is set, concurrent callers fail the outer check and
                            // return at once.
                            IsInitiatingSubscription = true;

                            if (!IsClassResolved)
                            {
                                if (IsSuspendClassCheck == false)
                                {
                                    // The cast yields the instance itself. Locking on it and
                                    // re-checking IsClassResolved lets only one caller resolve the
                                    // class, and ClassResolve is bound against the runtime type.
                                    var pvm = this as dynamic;
                                    if (pvm != null)
                                    {
                                        lock (pvm)
                                        {
                                            if (!IsClassResolved)
                                            {
                                                var classValue = GetClass();

                                                // The class attribute may come as a string or as a
                                                // boxed number (ClassEnum); a boxed value other than
                                                // "Enumeration" is read as its number and turned into its
                                                // decimal text.
                                                var stringValue = classValue?.Value as string;
                                                // !! returns byte 37
                                                // Enum 
                                                if (stringValue == null)
                                                {
                                                    var objectValue = classValue?.Value;

                                                    stringValue = objectValue?.ToString();

                                                    if (!string.IsNullOrEmpty(stringValue))
                                                    {
                                                        // For a non-string value, empty text or
                                                        // "Enumeration" throws. Otherwise the value goes
                                                        // through Convert.ToUInt64, which also throws for
                                                        // negative or non-numeric values; these exceptions
                                                        // reach the catch below.
                                                        if (!stringValue.Equals("Enumeration", StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            stringValue = Convert.ToUInt64(classValue.Value).ToString();

                                                        }
                                                        else
                                                        {
                                                            throw new NotSupportedException($"Could not convert class value to string for view model type: {GetType().Name}.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        throw new NotSupportedException($"Could not convert class value to string for view model type: {GetType().Name}.");
                                                    }
                                                }

                                                // The resolved text is passed on in every case that
                                                // reaches here, string or decimal number.
                                                pvm.ClassResolve(stringValue);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // These steps run only after class resolution succeeded or was skipped. A
                        // null Value skips its subscription, and Class.SubscribeAsync is started
                        // without being awaited, so its failures never reach this catch.
                        var result = Value as dynamic;
                        result?.InitiateSubscription();

                        _ = Class.SubscribeAsync();
                    }

                    catch (Exception e)
                    {
                        // A failure anywhere in the try skips the remaining subscription steps and
                        // is only logged.
                        Logger.Log(new ParameterLogEntry($"Error encountered while initiating subscription: {e}", new[] { BrowsePath }, TraceEventType.Error));
                    }
                    
                    finally
                    {
                        // The subscription counts as set even after a failure, so later calls do
                        // not retry.
                        IsSubscriptionSet = true;
                    }

                    // The flag is cleared after the finally, and the returned Status does not
                    // reflect any failure above.
                    IsInitiatingSubscription = false;
                }
            }

            return new Status();
        }

        #endregion

        #region UpdateValue

        /// <summary>
        /// Update the parameter value on the device with current values of the view-model class.
        /// </summary>
        /// <returns>Status</returns>
        public virtual async Task<Status> UpdateValueAsync()
        {
            // Null is returned when Value is null, when the value's update returns something other
            // than a Status, or when an exception is caught.
            Status result = null;

            try
            {
                var valueVm = Value as dynamic;

                if (valueVm != null)
                {
                    // The update is bound at run time; the pattern match drops any result that is
                    // not a Status.
                    if (await valueVm.UpdateValueAsync() is Status status)
                        result = status;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers see only the null result.
                Logger.Log(new ParameterLogEntry($"Error encountered while updating value: {ex}", new[] { BrowsePath }, TraceEventType.Error));
            }

            return result;
        }

        #endregion
    }
}
