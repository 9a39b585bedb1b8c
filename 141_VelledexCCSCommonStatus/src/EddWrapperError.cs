namespace Velledex.CCS.Common.Status
{
    /// <summary>
    /// Values are implicit, so EddWrapper is 0 and None is 8; inserting or reordering members
    /// changes the integers that GetHashCode mixes in.
    /// </summary>
    public enum EddWrapperErrorType
    {
        EddWrapper,
        EddEngine,
        EddOrphanAttributeErrorFromEngine,
        System,
        ExceptionCom,
        ExceptionMfc,
        ExceptionOthers,
        MethodAborted,
        None,
        UnknownError,
        BoundCheck,
        OutOfMemory,
        ItemNotFound,
        InvalidArgument,
        InvalidRefArgument,
        InvalidValueArgument,

        // Other spellings of the members above.
        AllOk = None,
        Other = ExceptionOthers,
    }

    /// <summary>
    /// Encapsulate an EDD Wrapper error and its type.
    /// </summary>
    public class EddWrapperError
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="code">Error code return from EDD Wrapper/Engine</param>
        /// <param name="errorType">Error type</param>
        public EddWrapperError(int code, EddWrapperErrorType errorType)
        {
            Code = code;
            ErrorType = errorType;
        }

        /// <summary>
        /// Error code return from EDD Wrapper/Engine.
        /// </summary>
        public int Code { get; private set; }

        /// <summary>
        /// Error type.
        /// </summary>
        public EddWrapperErrorType ErrorType { get; private set; }

        /// <summary>
        /// Compare to an object for equivalence.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>
        /// Return true if this object is equivalent to the provide object.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A null argument is never equal, so the cast below only runs on a real
            // EddWrapperError.
            if (obj == null)
                return false;

            if (!(obj is EddWrapperError))
                return false;

            EddWrapperError other = obj as EddWrapperError;

            // Two errors are equal only when both the code and the error type match.
            if (this.Code != other.Code)
                return false;

            return ErrorType == other.ErrorType;
        }
        
        /// <summary>
        /// Return the unique hash code for this instance.
        /// </summary>
        /// <returns>Return the unique hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Equal errors share Code and ErrorType, so this hash agrees with Equals. Code 5 with
            // EddEngine (1) hashes to 5 ^ 1 = 4.
            return Code ^ (int)ErrorType;
        }
    }
}
