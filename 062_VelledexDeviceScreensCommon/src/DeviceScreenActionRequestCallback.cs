/*
 * Implements the action service's request callback by rejecting every request. Acknowledgement,
 * delay, info, local input, parameter input, selection, UID and state-update calls each throw
 * NotSupportedException, so screens given this callback cannot answer interactive action requests.
 * The constructor requires a non-null logger and stores it.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    ///     Callback interfaces for Action Service - Action Ui Request Handle
    /// </summary>
    public class DeviceScreenActionRequestCallback : IActionRequestCallback
    {
        private readonly ILogger _logger;

        public DeviceScreenActionRequestCallback(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            
            _logger = logger;
        }

        #region IActionRequestCallback Members

        public void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier)
        {
            // Callers of any of these members must expect NotSupportedException. The specifier is
            // never read, so a null argument gives the same exception.
            throw new NotSupportedException();
        }

        public void DelayRequest(DelayRequestSpecifier specifier)
        {
            throw new NotSupportedException();
        }

        public void InfoRequest(InfoRequestSpecifier specifier)
        {
            throw new NotSupportedException();
        }

        public void InputLocalRequest(InputLocalRequestSpecifier specifier)
        {
            throw new NotSupportedException();
        }

        public void InputParameterRequest(InputParameterRequestSpecifier specifier)
        {
            throw new NotSupportedException();
        }

        public void SelectionRequest(SelectionRequestSpecifier specifier)
        {
            throw new NotSupportedException();
        }

        public void UidRequest(UidRequestSpecifier specifier)
        {
            throw new NotSupportedException();
        }

        public void UpdateState(UpdateStateSpecifer updateStateSpecifer)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
