using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    /// <summary>
    /// The numeric parameters (integer, unsigned, float, double): the value is shown in the
    /// parameter's display format and edited in its edit format (EDD printf formats turned into
    /// .NET formats), and an edit is accepted only when it is a number within one of the
    /// parameter's ranges, unless the renderer's behaviour allows values out of range (offline).
    /// </summary>
    public abstract class ArithmeticParameterViewModel : ParameterViewModel, IArithmeticParameterViewModel, INotifyValueChangeCallback
    {
        private ArithmeticValueType arithmeticValueType;
        private MinMaxPair minMax;
        private string displayMaskFormat;
        private string editMaskFormat;
        private bool isKeyboardFocusWithin;
        private uint color;
        private bool isInitializing;
        private bool isDisposed;

        protected ArithmeticParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, VariableTypeEnum variableType, IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            VariableType = variableType;
            ArithmeticValueType = ToArithmeticValueType(variableType);
            ParameterAggregateAttributeViewModel.AttributesToAggregate.AddRange(new List<string> { "DisplayFormat", "EditFormat", "ListOfRanges", "Units" });
            DisplayFormat = new AttributeViewModelFacade("DisplayFormat", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            EditFormat = new AttributeViewModelFacade("EditFormat", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            ListOfRanges = new AttributeViewModelFacade("ListOfRanges", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            Units = new UnitsAttributeViewModel(ParameterAggregateAttributeViewModel, logger, eventAggregator);
            FormatMaskHelper = new ArithmeticMaskFormatHelper(logger, this);

            foreach (var attribute in new[] { DisplayFormat, EditFormat, ListOfRanges, Units })
            {
                attribute.PropertyErrorNotificationCallback = this;
            }

            ((INotifyValueChange)DisplayFormat).NotifyValueChangeCallback = this;
            ((INotifyValueChange)EditFormat).NotifyValueChangeCallback = this;
            ((INotifyValueChange)ListOfRanges).NotifyValueChangeCallback = this;
            UpdateMasks();
        }

        public IAttributeViewModel DisplayFormat { get; set; }

        public IAttributeViewModel EditFormat { get; set; }

        public IAttributeViewModel ListOfRanges { get; set; }

        public IAttributeViewModel Units { get; set; }

        public ArithmeticValueType ArithmeticValueType
        {
            get => arithmeticValueType;
            set => RaiseAndSetIfChanged(nameof(ArithmeticValueType), ref arithmeticValueType, value);
        }

        public VariableTypeEnum VariableType { get; }

        /// <summary>The lowest minimum and the highest maximum of the ranges (null without ranges).</summary>
        public MinMaxPair MinMax
        {
            get => minMax;
            set => RaiseAndSetIfChanged(nameof(MinMax), ref minMax, value);
        }

        /// <summary>The .NET format the value is shown in (from the display format).</summary>
        public string DisplayMaskFormat
        {
            get => displayMaskFormat;
            private set => RaiseAndSetIfChanged(nameof(DisplayMaskFormat), ref displayMaskFormat, value);
        }

        /// <summary>The .NET format the value is edited in (from the edit format, else the display format).</summary>
        public string EditMaskFormat
        {
            get => editMaskFormat;
            private set => RaiseAndSetIfChanged(nameof(EditMaskFormat), ref editMaskFormat, value);
        }

        /// <summary>The parts (width, precision, type) of the edit format; the editor limits the typed text to them.</summary>
        public ArithmeticMaskFormatHelper.FormatMaskParts FormatMaskParts { get; private set; }

        /// <summary>Turns the EDD formats into their parts and .NET formats.</summary>
        public ArithmeticMaskFormatHelper FormatMaskHelper { get; }

        public bool IsKeyboardFocusWithin
        {
            get => isKeyboardFocusWithin;
            set => RaiseAndSetIfChanged(nameof(IsKeyboardFocusWithin), ref isKeyboardFocusWithin, value);
        }

        public uint Color
        {
            get => color;
            set => RaiseAndSetIfChanged(nameof(Color), ref color, value);
        }

        public bool IsInitializing
        {
            get => isInitializing;
            set => RaiseAndSetIfChanged(nameof(IsInitializing), ref isInitializing, value);
        }

        /// <summary>Reads the formats, ranges and units, then works out the masks and the range.</summary>
        public override async Task<Status> InitializeDataAsync()
        {
            IsInitializing = true;
            try
            {
                await base.InitializeDataAsync();
                await Task.WhenAll(new[] { DisplayFormat, EditFormat, ListOfRanges, Units, Size }.Select(attribute => attribute.GetDataAsync(false)));
                UpdateMasks();
                return new Status(null, StatusType.Success, true);
            }
            finally
            {
                IsInitializing = false;
            }
        }

        /// <summary>A format or the ranges changed: the masks and the range follow.</summary>
        public void NotifyValueChange(string propertyName)
        {
            UpdateMasks();
        }

        /// <summary>
        /// The edit must be a number; unless the renderer allows values out of range, it must lie
        /// within one of the ranges (bounds included). No ranges: any number.
        /// </summary>
        protected override void ValidateUserInput()
        {
            if (!TryGetNumber(Value?.Data, out double number))
            {
                GenerateInvalidInputMsg();
                SetValueValidity(false);
                return;
            }

            var ranges = Ranges;
            if (ranges.Count == 0 || (RendererBehavior?.ShouldAllowValueOutOfRangeInputs ?? false))
            {
                SetValueValidity(true);
                return;
            }

            foreach (var range in ranges)
            {
                if (TryGetNumber(range.MinValue, out double min) && TryGetNumber(range.MaxValue, out double max) && number >= min && number <= max)
                {
                    SetValueValidity(true);
                    return;
                }
            }

            GenerateInvalidInputMsg();
            SetValueValidity(false);
        }

        /// <summary>The invalid-input text lists the ranges the value must lie in.</summary>
        protected override void GenerateInvalidInputMsg()
        {
            base.GenerateInvalidInputMsg();
            var ranges = Ranges;
            if (PopupBalloonInfoData == null || ranges.Count == 0)
            {
                return;
            }

            string message = ErrorMessages.InvalidParameterValueOnListOfRange;
            foreach (var range in ranges)
            {
                message = string.Format("{0} \n[{1}] - [{2}]", message, range.MinValue, range.MaxValue);
            }

            PopupBalloonInfoData.BalloonMessage = message;
        }

        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            return new List<IAttributeViewModel> { Units, DisplayFormat, EditFormat, ListOfRanges };
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                foreach (var attribute in new[] { DisplayFormat, EditFormat, ListOfRanges, Units })
                {
                    attribute?.Dispose();
                }
            }

            isDisposed = true;
            base.Dispose(disposing);
        }

        private List<MinMaxPair> Ranges => (ListOfRanges?.Data as IEnumerable<MinMaxPair>)?.Where(range => range != null).ToList() ?? new List<MinMaxPair>();

        /// <summary>The masks from the formats (a missing format takes the value type's default) and the overall range.</summary>
        private void UpdateMasks()
        {
            int size = TryGetNumber(Size?.Data, out double sizeValue) ? (int)sizeValue : 4;
            var displayParts = FormatMaskHelper.GetFormatParts(ArithmeticValueType, DisplayFormat?.Data as string, size);
            var editFormat = EditFormat?.Data as string;
            FormatMaskParts = FormatMaskHelper.GetFormatParts(ArithmeticValueType, string.IsNullOrEmpty(editFormat) ? DisplayFormat?.Data as string : editFormat, size);
            DisplayMaskFormat = displayParts.DotNetFormat;
            EditMaskFormat = FormatMaskParts.DotNetFormat;

            var ranges = Ranges;
            var mins = ranges.Select(range => TryGetNumber(range.MinValue, out double min) ? (double?)min : null).Where(min => min.HasValue).ToList();
            var maxs = ranges.Select(range => TryGetNumber(range.MaxValue, out double max) ? (double?)max : null).Where(max => max.HasValue).ToList();
            MinMax = mins.Count > 0 && maxs.Count > 0 ? new MinMaxPair(mins.Min().Value, maxs.Max().Value) : null;
        }

        private static ArithmeticValueType ToArithmeticValueType(VariableTypeEnum variableType)
        {
            switch (variableType)
            {
                case VariableTypeEnum.Float:
                case VariableTypeEnum.Double:
                case VariableTypeEnum.F_Single:
                    return ArithmeticValueType.Double;
                case VariableTypeEnum.Integer:
                case VariableTypeEnum.CustomInteger:
                case VariableTypeEnum.Signed:
                    return ArithmeticValueType.Int;
                case VariableTypeEnum.UnsignedInteger:
                case VariableTypeEnum.CustomUnsigned:
                    return ArithmeticValueType.Unsigned;
                default:
                    return ArithmeticValueType.Undefined;
            }
        }

        /// <summary>A number of any numeric type, or text in the current or the invariant culture.</summary>
        private static bool TryGetNumber(object value, out double number)
        {
            number = 0;
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
                        || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                case IConvertible convertible when !(value is bool) && !(value is char) && !(value is DateTime):
                    try
                    {
                        number = convertible.ToDouble(CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                default:
                    return false;
            }
        }
    }
}
