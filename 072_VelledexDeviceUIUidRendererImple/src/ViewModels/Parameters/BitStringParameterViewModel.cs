/*
 * Validates a bit-string parameter whose input is limited to binary digits. GenerateMaskFormat
 * sets the edit mask to one or more 0 or 1 characters. ValidateUserInput turns the stored byte
 * array into a string of binary digits and, when that string fails the binary pattern, shows an
 * invalid-input message and marks the value invalid.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class BitStringParameterViewModel : DynamicFormatStringParameterViewModel
    {
        #region Constructor

        public BitStringParameterViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
            IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
            IParameterBase uidItem, bool shouldShowVerticalParameters, ILogger logger, IEventAggregator eventAggregator,
            bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uidItem,
                   shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
        }

        #endregion

        #region Abtracts Impl
        protected override void GenerateMaskFormat()
        {
            EditMaskFormat = "[01]+";
        }

        protected override void ValidateUserInput()
        {
            // Null data or data whose string form is empty skips validation and leaves validity
            // unchanged.
            if (Value is null || Value.Data is null || Value.Data.ToString() == string.Empty)
            {
                return;
            }

            // Data must be a byte array here, or the cast throws. An empty array gives an empty
            // string, which the pattern below rejects because it needs at least one digit.
            var hexString = getHexString((byte[])Value.Data);

            const string binaryPattern = @"^[01]+$";
            bool isRegExMatched = Regex.IsMatch(hexString.Trim(), binaryPattern);

            if (!isRegExMatched)
            {
                GenerateInvalidInputMsg();
                SetValueValidity(false);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each byte becomes eight binary digits, most significant first and zero-padded, so bytes
        /// {5, 255} give "0000010111111111".
        /// </summary>
        private string getHexString(byte[] bytes)
        {
            var hex = new StringBuilder();

            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                hex.Append(Convert.ToString(b, 2).PadLeft(8, '0'));
            }

            return hex.ToString();
        }

        #endregion
    }
}
