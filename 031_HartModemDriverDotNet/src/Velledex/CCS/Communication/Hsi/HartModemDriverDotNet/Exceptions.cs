using Velledex.CCS.Common.Logging.Interfaces;
using System;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet
{
    /// <summary>
    /// The exception thrown when an operation is performed upon an invalid handle.
    /// </summary>
    /// <seealso cref="Exception" />
    [Serializable]
    class HartModemInvalidHandleException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HartModemInvalidHandleException"/> class.
        /// </summary>
        public HartModemInvalidHandleException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HartModemInvalidHandleException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public HartModemInvalidHandleException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HartModemInvalidHandleException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public HartModemInvalidHandleException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HartModemInvalidHandleException"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected HartModemInvalidHandleException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// The exception thrown for general driver failures that are not tied to an invalid handle.
    /// With no access modifier the class is internal, so code outside this assembly can catch it
    /// only as Exception. It adds no fields, so the base class serializes all of its state; the
    /// [Serializable] attribute and the protected (info, context) constructor must stay together,
    /// or deserializing an instance throws SerializationException. If a field is ever added, it
    /// also needs an override of GetObjectData and a read in that constructor, or its value is lost
    /// when the exception is serialized.
    /// </summary>
    [Serializable]
    class AmsHartModemDriverException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AmsHartModemDriverException"/> class.
        /// </summary>
        public AmsHartModemDriverException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmsHartModemDriverException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AmsHartModemDriverException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmsHartModemDriverException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public AmsHartModemDriverException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmsHartModemDriverException"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected AmsHartModemDriverException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
