/*
 * A string parameter view model that checks the entered bytes against a size limit and turns two
 * format attributes into regex masks for display and editing. The constructor registers the
 * DisplayFormat and EditFormat names with the parameter's aggregate attribute view model and wraps
 * each in a facade built on that aggregate. ValidateUserInput compares the byte length of the
 * value's data with the limit read from Size and, when it is exceeded, sets a balloon message
 * naming the limit. GenerateMaskFormat maps each format's text through ComplexHelper and stores
 * the result in the mask properties, which raise change notifications.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.Interfaces;
using System;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class DynamicFormatStringParameterViewModel : AsciiStringParameterViewModel
    {
        private string _displayMaskFormat;
        private string _editMaskFormat;
        private IAttributeViewModel _displayFormat;
        private IAttributeViewModel _editFormat;

        public string DisplayMaskFormat
        {
            get { return _displayMaskFormat; }
            set { RaiseAndSetIfChanged(nameof(DisplayMaskFormat), ref _displayMaskFormat, value); }
        }

        public string EditMaskFormat
        {
            get { return _editMaskFormat; }
            set { RaiseAndSetIfChanged(nameof(EditMaskFormat), ref _editMaskFormat, value); }
        }

        /// <summary>
        /// Unlike the mask properties, this setter and the EditFormat setter raise no change
        /// notification.
        /// </summary>
        public IAttributeViewModel DisplayFormat
        {
            get { return _displayFormat; }
            set { _displayFormat = value; }
        }

        public IAttributeViewModel EditFormat
        {
            get { return _editFormat; }
            set { _editFormat = value; }
        }

        public DynamicFormatStringParameterViewModel(IAttributeViewModelFactoryRegistry attributeFactory, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, IParameterBase uidItem, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeFactory, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uidItem, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            // Use of AggregateAttributeViewModel
            this.ParameterAggregateAttributeViewModel.AttributesToAggregate.Add(nameof(DisplayFormat));
            // The same name string is added to AttributesToAggregate and passed to the facade, so
            // the two must stay identical.
            this.DisplayFormat = new AttributeViewModelFacade(nameof(DisplayFormat), this.ParameterAggregateAttributeViewModel, logger, eventAggregator);
            this.ParameterAggregateAttributeViewModel.AttributesToAggregate.Add(nameof(EditFormat));
            this.EditFormat = new AttributeViewModelFacade(nameof(EditFormat), this.ParameterAggregateAttributeViewModel, logger, eventAggregator);

            // This default message applies only when balloon data exists, and
            // GenerateInvalidInputMsg later replaces it.
            if (PopupBalloonInfoData != null)
                PopupBalloonInfoData.BalloonMessage = ErrorMessages.ParameterInvalidInput;
        }

        protected override void ValidateUserInput()
        {
            long strLength;
            bool isValid;

            // Example: 12 bytes of data with a Size of 10 fails, while null data or data that is
            // not a byte array counts as length 0 and always passes.
            strLength = this.GetStringDataLength();
            isValid = this.GetMaxLength() >= strLength;

            if (isValid == false)
                GenerateInvalidInputMsg();

            base.SetValueValidity(isValid);
        }

        private long GetStringDataLength()
        {
            long dataLength = 0;
            byte[] data = (this.Value as IAttributeViewModel).Data as byte[];
            if (data != null)
            {
                dataLength = data.Length;
            }
            return dataLength;
        }


        private long GetMaxLength()
        {
            // A missing Size or null Size.Data leaves the limit at 0, so any non-empty byte data
            // is rejected; Convert.ToUInt32 throws on negative or out-of-range values.
            uint maxLength = 0;

            if (Size != null)
            {
                if (Size.Data != null)
                {
                    maxLength = Convert.ToUInt32(Size.Data);
                }
            }
            return maxLength;
        }

        protected override void GenerateInvalidInputMsg()
        {
            if (PopupBalloonInfoData != null)
            {
                base.GenerateInvalidInputMsg();
                // This replaces the base message by appending the limit in brackets, for example
                // "[10]" for a Size of 10.
                PopupBalloonInfoData.BalloonMessage = string.Format("{0} [{1}]", ErrorMessages.InvalidParameterValueOnSizeLimit, GetMaxLength());
            }
        }

        /// <summary>
        /// A mask keeps its previous value when its format attribute or that attribute's data is
        /// null.
        /// </summary>
        protected override void GenerateMaskFormat()
        {
            if (EditFormat != null)
            {
                if (EditFormat.Data != null)
                {
                    EditMaskFormat = ComplexHelper(EditFormat.Data.ToString());
                }
            }

            if (DisplayFormat != null)
            {
                if (DisplayFormat.Data != null)
                {
                    DisplayMaskFormat = ComplexHelper(DisplayFormat.Data.ToString());
                }
            }
        }

        /// <summary>
        /// The checks run in order and the first match wins; lowercasing lets "X" match "x".
        /// Example: "%#X" becomes "%#x", which contains both "#" and "x" and so gets the
        /// hexadecimal pattern that requires a leading zero; "%s" reaches only the printable-ASCII
        /// pattern.
        /// </summary>
        private string ComplexHelper(string regexStr)
        {
            regexStr = regexStr.ToLower();

            // Hexadecimal
            if (regexStr.Contains("#") && regexStr.Contains("x"))
                return "0{1,}[xX][0-9a-fA-F ]+";
            // Hex:
            if (regexStr.Contains("x"))
                return "[xX][0-9a-fA-F ]+";
            // Octal:
            if (regexStr.Contains("o"))
                return "[0-7 ]+";
            // Decimal, Integer
            if (regexStr.Contains("d") || regexStr.Contains("i"))
                return "(([-])?[0-9 ])+";
            // Dec:
            if (regexStr.Contains("u"))
                return "[0-9 ]+";
            // String:
            if (regexStr.Contains("s"))
                return "[ -~]{1,}";

            // Could not find appropriate value, default to empty string which means full freedom for input
            return string.Empty;
        }
    }
}
