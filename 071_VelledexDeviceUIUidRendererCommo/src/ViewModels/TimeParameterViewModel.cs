/*
 * Provides shared view-model behaviour for time-valued device parameters. It binds four named
 * attributes (DisplayFormat, EditFormat, ListOfRanges, Units) from the parameter's aggregate
 * attribute view model, checks the parameter value against the range list, and turns format
 * attribute text into .NET format masks. The constructor wires up those attributes and registers
 * this instance as their error callback; EditFormat and DisplayFormat also get it as their
 * value-change callback. Later edits to those two come back through NotifyValueChange, which
 * rebuilds the matching mask via GetMaskFormat, ConvertFormat and ConvertToTimeFormat. The mask
 * setters only accept masks that the FormatSpecifierMaskHelper validates against the current
 * value.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Abstract, so concrete time parameter types derive from it and may override the virtual
    /// conversion and classification methods below.
    /// </summary>
    public abstract class TimeParameterViewModel : ParameterViewModel, ITimeParameterViewModel, INotifyValueChangeCallback
    {
        private IAttributeViewModel displayFormat;
        private IAttributeViewModel editFormat;
        private IAttributeViewModel listOfRanges;
        private IAttributeViewModel units;
        private TimeValueType timeValueType;
        private string displayMaskFormat;
        private string editMaskFormat;
        /// <summary>
        /// Set by Dispose so that a later call returns at once instead of starting another cleanup
        /// task.
        /// </summary>
        private bool isDisposed;

        public IAttributeViewModel DisplayFormat
        {
            get => this.displayFormat;
            set => this.displayFormat = value;
        }

        public IAttributeViewModel EditFormat
        {
            get => this.editFormat;
            set => this.editFormat = value;
        }

        public IAttributeViewModel ListOfRanges
        {
            get => this.listOfRanges;
            set => this.listOfRanges = value;
        }

        public IAttributeViewModel Units
        {
            get => this.units;
            set => this.units = value;
        }

        /// <summary>
        /// Unlike the attribute properties above, this one raises a change notification when its
        /// value changes.
        /// </summary>
        public TimeValueType TimeValueType
        {
            get => this.timeValueType;
            set => RaiseAndSetIfChanged(nameof(TimeValueType), ref this.timeValueType, value);
        }

        public string DisplayMaskFormat
        {
            get => this.displayMaskFormat;

            set
            {
                // A mask is stored only when there is no value yet or the helper judges it valid
                // for the current value's data. A rejected mask is dropped silently, with no
                // notification, and the previous mask stays.
                if (this.Value == null || (this.formatSpecifierMaskHelper.IsDotNetFormatMaskValid(value, this.Value.Data)))
                {
                    RaiseAndSetIfChanged(nameof(DisplayMaskFormat), ref this.displayMaskFormat, value);
                }
            }
        }

        public string EditMaskFormat
        {
            get => this.editMaskFormat;

            set
            {
                // Same acceptance rule as DisplayMaskFormat, applied to the edit mask.
                if (this.Value == null || (this.formatSpecifierMaskHelper.IsDotNetFormatMaskValid(value, this.Value.Data)))
                {
                    RaiseAndSetIfChanged(nameof(EditMaskFormat), ref this.editMaskFormat, value);
                }
            }
        }

        /// <summary>
        /// Built in the constructor with this instance passed in.
        /// </summary>
        private readonly FormatSpecifierMaskHelper formatSpecifierMaskHelper;

        protected TimeParameterViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            // Adds the four names to the aggregate's list so it gathers them alongside the base
            // attributes; each facade below is built on that same aggregate under the same name.
            ParameterAggregateAttributeViewModel.AttributesToAggregate.AddRange(new List<string>() { "DisplayFormat", "EditFormat", "ListOfRanges", "Units" });

            AttributeViewModelFacade displayFormatAttribute = new AttributeViewModelFacade("DisplayFormat", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade editFormatAttribute = new AttributeViewModelFacade("EditFormat", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade listOfRangesAttributeName = new AttributeViewModelFacade("ListOfRanges", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade unitsAttributeName = new AttributeViewModelFacade("Units", ParameterAggregateAttributeViewModel, logger, eventAggregator);

            this.formatSpecifierMaskHelper = new FormatSpecifierMaskHelper(logger, this);

            this.DisplayFormat = displayFormatAttribute;
            this.EditFormat = editFormatAttribute;
            this.ListOfRanges = listOfRangesAttributeName;
            this.Units = unitsAttributeName;

            // Runs only after all four properties are assigned, since it dereferences each of
            // them, and Size from the base, to register this instance as their error callback.
            this.AttachCallbackToAttributes();
            ((INotifyValueChange)this.EditFormat).NotifyValueChangeCallback = this;
            ((INotifyValueChange)this.DisplayFormat).NotifyValueChangeCallback = this;
        }

        protected override void GenerateInvalidInputMsg()
        {
            // With no balloon to show a message in, everything is skipped, including the base
            // message.
            if (this.PopupBalloonInfoData is null)
            {
                return;
            }

            base.GenerateInvalidInputMsg();

            // Without range data the base message stays; a List<MinMaxPair> replaces it with the
            // range text built below.
            if (this.ListOfRanges is null || this.ListOfRanges.Data is null)
            {
                return;
            }

            string msg = ErrorMessages.InvalidParameterValueOnListOfRange;
            var rangeList = this.ListOfRanges.Data as List<MinMaxPair>;
            if (rangeList is null)
            {
                return;
            }

            // Each range goes on its own line, so ranges 0–10 and 20–30 give the error text
            // followed by "[0] - [10]" and "[20] - [30]" on two new lines. An empty list leaves
            // just the list-of-range error text.
            foreach (var range in rangeList.ToList())
            {
                msg = string.Format("{0} \n[{1}] - [{2}]", msg, range.MinValue, range.MaxValue);
            }

            this.PopupBalloonInfoData.BalloonMessage = msg;
        }

        private void AttachCallbackToAttributes()
        {
            this.DisplayFormat.PropertyErrorNotificationCallback = this;
            this.EditFormat.PropertyErrorNotificationCallback = this;
            this.ListOfRanges.PropertyErrorNotificationCallback = this;
            this.Size.PropertyErrorNotificationCallback = this;
            this.Units.PropertyErrorNotificationCallback = this;
        }

        /// <summary>
        /// The value is valid if any one range contains it. With ranges 0–10 and 20–30, a value of
        /// 25 fails the first range and is accepted by the second, while 15 fails both and triggers
        /// the invalid-input message.
        /// </summary>
        protected override void ValidateUserInput()
        {
            try
            {
                var listOfRanges = this.ListOfRanges.Data as List<MinMaxPair>;
                // With no value, or no non-empty range list to check against, the value counts as
                // valid.
                if (this.Value is null || listOfRanges == null || !(listOfRanges.Count > 0))
                {
                    this.SetValueValidity(true);
                    return;
                }

                foreach (var range in listOfRanges.ToList())
                {
                    object min = range.MinValue;
                    object max = range.MaxValue;
                    // The value is converted to the runtime type of each range's MinValue so
                    // CompareTo compares like with like. If the conversion yields no IComparable,
                    // the thrown NotSupportedException lands in the catch below and marks the
                    // value invalid.
                    var currentValue = CommonConverter.ConvertToTargetType(this.Value.Data, min.GetType()) as IComparable;
                    if (currentValue is null)
                    {
                        throw new NotSupportedException();
                    }

                    // A range accepts the value when it lies between MinValue and MaxValue
                    // inclusive, so a value equal to either bound is accepted by that range.
                    // The first range that accepts the value ends the check as valid.
                    if (currentValue.CompareTo(max) <= 0 && currentValue.CompareTo(min) >= 0)
                    {
                        this.SetValueValidity(true);
                        return;
                    }
                }

                // Reached only when no range accepted the value; the message is built before
                // validity is set to false.
                this.GenerateInvalidInputMsg();
                this.SetValueValidity(false);
            }
            catch (Exception ex)
            {
                // Any failure from conversion or comparison is logged when a logger exists, is
                // shown as a write error, and leaves the value invalid.
                if (this.Logger is not null)
                {
                    var logEntry = new LogEntry(string.Format("Error on TimeParameterViewModel::IsValueValid {0}", this.EditFormat), System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    this.Logger.Log(logEntry);
                }

                this.GenerateWriteExceptionMessage(ex.Message);
                this.SetValueValidity(false);
            }
        }

        /// <summary>
        /// Gives the base class the four time attributes to subscribe to in addition to its own;
        /// Size is not in this list.
        /// </summary>
        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            return new List<IAttributeViewModel>()
            {
                this.Units,
                this.DisplayFormat,
                this.EditFormat,
                this.ListOfRanges,
            };
        }

        /// <summary>
        /// A null or empty format falls back to HH:mm:ss; any other text goes through
        /// ConvertToTimeFormat.
        /// </summary>
        protected virtual string ConvertFormat(string timeFormat)
        {
            if (string.IsNullOrEmpty(timeFormat))
            {
                return "HH:mm:ss";
            }

            return this.ConvertToTimeFormat(timeFormat);
        }

        /// <summary>
        /// Returns an empty mask when the attribute or its data is missing, and otherwise the
        /// converted text of its data. Data whose text is empty becomes HH:mm:ss through
        /// ConvertFormat.
        /// </summary>
        protected virtual string GetMaskFormat(IAttributeViewModel formatAttribute)
        {
            var value = string.Empty;

            if (formatAttribute is null)
            {
                return value;
            }

            if (formatAttribute.Data is null)
            {
                return value;
            }

            return this.ConvertFormat(formatAttribute.Data.ToString());
        }

        /// <summary>
        /// Same pattern as GetMaskFormat but for numeric formats, with "U" as the result when the
        /// attribute or its data is missing.
        /// </summary>
        protected virtual string GetMaskFormatArithmetic(IAttributeViewModel formatAttribute)
        {
            var value = "U";

            if (formatAttribute is null)
            {
                return value;
            }

            if (formatAttribute.Data is null)
            {
                return value;
            }

            return this.ConvertFormatArithmetic(formatAttribute.Data.ToString());
        }

        /// <summary>
        /// Turns a percent-style numeric format into a letter plus a precision. For "%.3f" it finds
        /// f, removes it to leave "%.3", takes 3 after the last dot and returns "F3". "%d" has no
        /// dot and gives "D0", and "%.f" ends in an empty part and gives "F0".
        /// </summary>
        protected string ConvertFormatArithmetic(string displayFormat)
        {
            char fmt = ' ';
            int precision = 0;

            try
            {
                // The first listed letter in string order picks the format; with none, the input
                // is returned unchanged.
                var hasFormat = displayFormat.IndexOfAny("FfEeGgDdLlOoUuXx".ToCharArray());
                if (hasFormat < 0)
                {
                    return displayFormat;
                }

                fmt = displayFormat.ElementAt(hasFormat);

                if (displayFormat.Contains(fmt))
                {
                    displayFormat = displayFormat.Remove(displayFormat.IndexOf(fmt), 1);
                }

                if (displayFormat != string.Empty)
                {
                    var result = displayFormat.Split('.');
                    if (result.Count() > 1)
                    {
                        if (result.Last() != string.Empty)
                        {
                            precision = int.Parse(result.Last());
                        }
                        else
                        {
                            precision = 0;
                        }
                    }
                }

                fmt = char.ToUpper(fmt);

                displayFormat = fmt.ToString() + precision.ToString();
            }
            catch (Exception ex)
            {
                // On a parse failure the error is logged and the partly edited string is returned.
                // For example, in "%5.2lf" l is found first, "2f" cannot be parsed, and "%5.2f"
                // comes back.
                this.Logger.Log(new LogEntry($"Error in TimeParameterViewModel::ConvertToDotNetFormat: {ex}"));
            }

            return displayFormat;
        }

        /// <summary>
        /// Translates percent codes into .NET time format text, so "%I:%M %p" becomes "hh:mm tt"
        /// and "%R" becomes "HH:mm". If none of the letters H, I, M, p, R, S, T appears anywhere,
        /// HH:mm:ss is returned.
        /// </summary>
        protected virtual string ConvertToTimeFormat(string format)
        {
            var output = format;
            var formats = output.Split(':');
            var keywords = "HIMpRST".ToCharArray();
            // The check looks for bare letters, so text holding one of them without a percent sign
            // passes here and comes back unchanged from the loop.
            if (format.IndexOfAny(keywords) == -1)
            {
                return "HH:mm:ss";
            }

            int idx = 0;
            // Runs once per colon-separated part, but no replacement leaves a percent code behind,
            // so only the first pass changes the text.
            while (idx < formats.Length)
            {
                if (output.Contains("%H"))
                {
                    output = output.Replace("%H", "HH");
                }

                if (output.Contains("%I"))
                {
                    // "%I" is mapped to "hh", the 12-hour specifier.
                    output = output.Replace("%I", "hh");
                }

                if (output.Contains("%T"))
                {
                    output = output.Replace("%T", "HH:mm:ss");
                }

                if (output.Contains("%M"))
                {
                    output = output.Replace("%M", "mm");
                }

                if (output.Contains("%R"))
                {
                    output = output.Replace("%R", "HH:mm");
                }

                if (output.Contains("%S"))
                {
                    output = output.Replace("%S", "ss");
                }

                if (output.Contains("%p"))
                {
                    output = output.Replace("%p", "tt");
                }

                idx += 1;
            }

            // Split returns at least one element, so the converted text is what gets returned.
            if (formats.Length != 0)
            {
                format = output;
            }

            return format;
        }

        /// <summary>
        /// Classifies EditFormat text. Any of E, F or G in either case makes it Relative, and these
        /// are checked before the absolute letters. So "%.2f" is Relative, "%H:%M" is Absolute, and
        /// "12" or a missing format is Undefined.
        /// </summary>
        protected virtual TimeValueType CheckTimeValueType()
        {
            TimeValueType unit = TimeValueType.Undefined;
            string value = "U";
            int relativeLetterIndex, absoluteLetterIndex;
            // switch (true) with when guards works as an if/else chain; only the first matching
            // case runs.
            switch (true)
            {
                case bool _ when this.EditFormat is not null:
                    if (this.EditFormat.Data is not null)
                    {
                        value = this.EditFormat.Data.ToString();
                        relativeLetterIndex = value.IndexOfAny("EeFfGg".ToCharArray());
                        absoluteLetterIndex = value.IndexOfAny("HhIiMmPpRrSsTt".ToCharArray());
                        if (relativeLetterIndex >= 0)
                        {
                            unit = TimeValueType.Relative;
                            break;
                        }
                        else if (absoluteLetterIndex >= 0)
                        {
                            unit = TimeValueType.Absolute;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }

                    break;

                case bool _ when this.EditFormat is null:
                    unit = TimeValueType.Undefined;
                    break;

                default:
                    break;
            }

            return unit;
        }

        /// <summary>
        /// Called back by the EditFormat and DisplayFormat attributes. Changes are acted on only in
        /// the AmsRead state, where the changed format is reconverted and assigned through the mask
        /// setter, so the helper's validation still applies.
        /// </summary>
        public void NotifyValueChange(string propertyName)
        {
            if (this.State != ItemState.AmsRead)
            {
                return;
            }

            switch (true)
            {
                case bool _ when propertyName == "EditFormat":
                    if (this.EditFormat != null)
                    {
                        this.EditMaskFormat = this.GetMaskFormat(this.EditFormat);
                    }

                    break;

                case bool _ when propertyName == "DisplayFormat":
                    if (this.DisplayFormat != null)
                    {
                        this.DisplayMaskFormat = this.GetMaskFormat(this.DisplayFormat);
                    }

                    break;
            }
        }

        /// <summary>
        /// When disposing, this starts a background task that is not awaited; it unsubscribes first
        /// and then disposes the four attributes and Size. isDisposed is set and base disposal runs
        /// without waiting for that task.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                Task.Run(async () =>
                {
                    await this.UnsubscribeAsync();

                    this.DisplayFormat.Dispose();
                    this.EditFormat.Dispose();
                    this.ListOfRanges.Dispose();
                    this.Units.Dispose();
                    this.Size.Dispose();
                }).ConfigureAwait(false);
            }

            this.isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
