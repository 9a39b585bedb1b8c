/*
 * Extends the error record with the exception that caused the error, keeping the base class's
 * checks and message lookup.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using System;

namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    public class UipErrorInformationWithException : UipErrorInformation
    {
        public Exception Exception { get; private set; }
        public UipErrorInformationWithException(SystemId systemId, IUipInstanceId uipInstanceId, UipErrorCodes uipErrorCode, IUipErrorCodeMessageService uipErrorCodeMessageService, Exception exception)
            : base(systemId, uipInstanceId, uipErrorCode, uipErrorCodeMessageService)
        {
            // The base constructor runs first, so a null system, instance or service throws before
            // the exception argument is checked.
            if (exception == null) { throw new ArgumentNullException("exception"); }
            Exception = exception;
        }
    }
}
