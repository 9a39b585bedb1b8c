/*
 * Maps UipErrorCodes values to user-facing messages kept in a single dictionary. The constructor
 * fills it with messages from UipHostingResource for window operations, loading failures and UIP
 * actions. Callers can then add or remove entries with RegisterMessage and UnregisterMessage and
 * read them with GetErrorMessage. In all three methods, failures are logged through the injected
 * logger rather than thrown, and a lookup for an unregistered code returns the UnkownError
 * resource text.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    #region Usings

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Logging;
    using Velledex.CCS.UipHosting.UipRenderer.Resources;
    using System;
    using System.Collections.Generic;

    #endregion

    /// <summary>Class to handle <see cref="UipErrorCodes" /></summary>
    public class UipErrorCodeMessageService : IUipErrorCodeMessageService
    {
        #region Private variables

        /// <summary>The dictionary of error code and message</summary>
        private readonly Dictionary<UipErrorCodes, string> dictionaryErrorCodeAndMessage = new Dictionary<UipErrorCodes, string>();

        /// <summary>The logger</summary>
        private readonly ILogger logger;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="UipErrorCodeMessageService" /> class.</summary>
        /// <param name="logger">The logger.</param>
        /// <exception cref="ArgumentNullException">logger</exception>
        public UipErrorCodeMessageService(ILogger logger)
        {
            // The logger must be assigned before the registrations below, because RegisterMessage
            // logs through it when an Add fails.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.logger = logger;

            // This will make the error message string from resources file and register
            this.RegisterMessage(UipErrorCodes.FailedToOpenDtmUi, UipHostingResource.FailedToOpenUipWindow);
            this.RegisterMessage(UipErrorCodes.FailedToOpenDtmUiModal, UipHostingResource.FailedToOpenUipDialog);

            // Loading errors
            this.RegisterMessage(UipErrorCodes.InvalidUipPath, UipHostingResource.LoadingError_InvalidUipPath);
            // Every failure code that UipControlService returns while loading a UIP is registered
            // in this group, so those results resolve to a specific message.
            this.RegisterMessage(UipErrorCodes.UipFileDoesNotExist, UipHostingResource.LoadingError_UipFileDoesNotExist);
            this.RegisterMessage(UipErrorCodes.FailedToInitializeUip, UipHostingResource.LoadingError_FailedToInitializeUip);
            this.RegisterMessage(UipErrorCodes.UipControlIsNotValid, UipHostingResource.LoadingError_UipControlIsNotValid);
            this.RegisterMessage(UipErrorCodes.FailedToLoadUipFileAssembly, UipHostingResource.LoadingError_UipAssemblyLoadingFailed);
            // UipReflectionError is the code UipControlService returns when some of an assembly's
            // types fail to load.
            this.RegisterMessage(UipErrorCodes.UipReflectionError, UipHostingResource.LoadingError_ReflectionError);

            // UIP Actions
            this.RegisterMessage(UipErrorCodes.FailedToCloseDtmUi, UipHostingResource.FailedToCloseUipWindow);
            this.RegisterMessage(UipErrorCodes.ErrorExecutingApplyAction, UipHostingResource.UipActionApply_FailedToExecute);
            // This code shares its text with FailedToCloseDtmUi; each code is a separate key, so
            // the same message may back several codes.
            this.RegisterMessage(UipErrorCodes.ErrorExecutingCloseAction, UipHostingResource.FailedToCloseUipWindow);
            this.RegisterMessage(UipErrorCodes.ErrorExecutingOkAction, UipHostingResource.UipActionOk_FailedToExecute);
            this.RegisterMessage(UipErrorCodes.ErrorExecutingHelpAction, UipHostingResource.UipActionHelp_FailedToExecute);
            this.RegisterMessage(UipErrorCodes.ErrorExecutingUipCustomAction, UipHostingResource.UipActionCustom_FailedToExecute);
        }

        #endregion

        #region IUipErrorCodeMessageService implementation

        /// <summary>Registers the message for the error code</summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorMessage">The error message.</param>
        public void RegisterMessage(UipErrorCodes errorCode, string errorMessage)
        {
            try
            {
                // Add throws ArgumentException for a code that is already registered; the catch
                // logs it, so the first message for a code is kept and the new one is dropped. To
                // replace a message, unregister the code first.
                this.dictionaryErrorCodeAndMessage.Add(errorCode, errorMessage);
            }
            catch (Exception ex)
            {
                UipRendererLogEntry logEntry = new UipRendererLogEntry(
                    "An exception occurred in processing RegisterMessage(...). [errorCode: " + errorCode.ToString() + ", errorMessage: " + errorMessage + "]",
                    System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);

                this.logger.Log(logEntry);
            }
        }

        /// <summary>
        /// Unregister message for the error code
        /// </summary>
        /// <param name="errorCode">
        /// The error code.
        /// </param>
        public void UnregisterMessage(UipErrorCodes errorCode)
        {
            try
            {
                // Removing a code that is not registered has no effect for the caller and is only
                // logged as an error.
                if (this.dictionaryErrorCodeAndMessage.ContainsKey(errorCode))
                {
                    this.dictionaryErrorCodeAndMessage.Remove(errorCode);
                }
                else
                {
                    var logEntry = new UipRendererLogEntry(
                        "errorCode does not exist in the Dictionary. [errorCode: " + errorCode.ToString() + "]",
                        System.Diagnostics.TraceEventType.Error);
                    this.logger.Log(logEntry);
                }
            }
            catch (Exception ex)
            {
                var logEntry = new UipRendererLogEntry(
                    "An exception occurred in processing UnregisterMessage(...). [errorCode: " + errorCode.ToString() + "]",
                    System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);

                this.logger.Log(logEntry);
            }
        }

        /// <summary>Gets the error message.</summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns>
        ///   <para>
        /// The UIP error message string
        /// </para>
        /// </returns>
        public virtual string GetErrorMessage(UipErrorCodes errorCode)
        {
            // Overwritten on both paths, by the stored message or by the fallback text.
            string rtnMsg = string.Empty;
            try
            {
                // The indexer throws KeyNotFoundException for a code that was never registered or
                // has been unregistered, for example UipErrorCodes.Success, which the constructor
                // does not register.
                rtnMsg = this.dictionaryErrorCodeAndMessage[errorCode];
            }
            catch (KeyNotFoundException ex)
            {
                UipRendererLogEntry logEntry = new UipRendererLogEntry(
                    "An exception occurred in processing GetErrorMessage(...). [errorCode: " + errorCode.ToString() + "]",
                    System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);

                this.logger.Log(logEntry);
                // The fallback is returned in place of an exception, and an error entry is logged
                // on every lookup of such a code.
                rtnMsg = UipHostingResource.UnkownError;
            }

            return rtnMsg;
        }

        #endregion
    }
}
