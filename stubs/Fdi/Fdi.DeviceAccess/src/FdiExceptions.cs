// Stand-in for the FDI service exceptions (FDI host libraries, namespace Fdi): the base FDI
// exception, one kind per service fault the host reports to a UIP, and a service result carrying
// its status code.
using System;
using Fdi.DeviceAccess;

namespace Fdi
{
    public class FdiException : Exception
    {
        public FdiException()
        {
        }

        public FdiException(string message) : base(message)
        {
        }

        public FdiException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiServiceResultException : FdiException
    {
        public FdiServiceResultException(string message, Exception innerException, StatusCode statusCode) : base(message, innerException)
        {
            StatusCode = statusCode;
        }

        /// <summary>The service's status code.</summary>
        public StatusCode StatusCode { get; }
    }

    /// <summary>Status codes of service results.</summary>
    public static class SpecificStatusCodes
    {
        public const StatusCode OperationFailed = StatusCode.BadUnexpectedError;
    }

    public class FdiInvalidSubscriptionIdException : FdiException
    {
        public FdiInvalidSubscriptionIdException()
        {
        }

        public FdiInvalidSubscriptionIdException(string message) : base(message)
        {
        }

        public FdiInvalidSubscriptionIdException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiNothingToDoException : FdiException
    {
        public FdiNothingToDoException()
        {
        }

        public FdiNothingToDoException(string message) : base(message)
        {
        }

        public FdiNothingToDoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiLockRequiredException : FdiException
    {
        public FdiLockRequiredException()
        {
        }

        public FdiLockRequiredException(string message) : base(message)
        {
        }

        public FdiLockRequiredException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiAlreadyLockedException : FdiException
    {
        public FdiAlreadyLockedException()
        {
        }

        public FdiAlreadyLockedException(string message) : base(message)
        {
        }

        public FdiAlreadyLockedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiNotSupportedException : FdiException
    {
        public FdiNotSupportedException()
        {
        }

        public FdiNotSupportedException(string message) : base(message)
        {
        }

        public FdiNotSupportedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiInvalidStateException : FdiException
    {
        public FdiInvalidStateException()
        {
        }

        public FdiInvalidStateException(string message) : base(message)
        {
        }

        public FdiInvalidStateException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiInvalidNodeException : FdiException
    {
        public FdiInvalidNodeException()
        {
        }

        public FdiInvalidNodeException(string message) : base(message)
        {
        }

        public FdiInvalidNodeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiTooManySubscriptionsException : FdiException
    {
        public FdiTooManySubscriptionsException()
        {
        }

        public FdiTooManySubscriptionsException(string message) : base(message)
        {
        }

        public FdiTooManySubscriptionsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiUnexpectedErrorException : FdiException
    {
        public FdiUnexpectedErrorException()
        {
        }

        public FdiUnexpectedErrorException(string message) : base(message)
        {
        }

        public FdiUnexpectedErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiCannotCloseUiException : FdiException
    {
        public FdiCannotCloseUiException()
        {
        }

        public FdiCannotCloseUiException(string message) : base(message)
        {
        }

        public FdiCannotCloseUiException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FdiInvalidArgumentsException : FdiException
    {
        public FdiInvalidArgumentsException()
        {
        }

        public FdiInvalidArgumentsException(string message) : base(message)
        {
        }

        public FdiInvalidArgumentsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
