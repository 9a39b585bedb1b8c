using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Common.Status
{
    /// <summary>
    /// CCS (ie. all Datasources, Information Model, etc.) status type.
    /// </summary>
    public enum StatusType
    {
        /// <summary>
        /// Status returned from Information Model or Datasources.
        /// </summary>
        InformationModel,

        /// <summary>
        /// Status type returned from IDPAccess or AccessProxy.
        /// </summary>
        Client,

        /// <summary>
        /// Status Configuration Manager or Datasources.
        /// </summary>
        Configuration,

        /// <summary>
        /// Status type returned from Communication Manager or Datasources.
        /// </summary>
        Communication,

        /// <summary>
        /// Status type returned from non CCS Datasources, such as DeviceLink, DPM.
        /// </summary>
        External,

        /// <summary>
        /// Common status type return from Datasources.
        /// E.g. Operation cancelled, No response timeout...
        /// </summary>
        Common,

        /// <summary>
        /// Status type returned from EDD Wrapper.
        /// </summary>
        EddWrapper,

        /// <summary>
        /// Unknown/not classified statatus type.
        /// </summary>
        Unknown,

        // The kinds of status the layers report besides the ones above: the layer or service a status
        // comes from, its severity, and success or failure (the success kinds are listed in IsSuccessType).
        ActionState,
        Advice,
        Append,
        Assert,
        Bad,
        COR,
        ClientEditModeFailed,
        ClientStatus,
        CommunicationError,
        CompatibilityError,
        Completed,
        CompletedSuccessfully,
        ConfigurationService,
        Configuring,
        ConstantPublishingServiceStatus,
        Critical,
        CriticalError,
        Debug,
        DeepFailure,
        Default,
        DeviceCommunication,
        ERROR,
        EddWrapperError,
        Error,
        ErrorServerError,
        Exception,
        FATAL,
        Fail,
        Failed,
        Failure,
        Fatal,
        Faulted,
        Fdi,
        Fieldbus,
        General,
        Global,
        Good,
        Info,
        Information,
        InformationModelStatus,
        Informational,
        Informative,
        InternalError,
        LOCAL,
        Local,
        LocalCommunication,
        Logic,
        None,
        Normal,
        NotRetryable,
        Notification,
        OK,
        Ok,
        Okay,
        Operational,
        PS_Error_Status,
        Persist,
        Processing,
        Publishing,
        Retry,
        Root,
        Server,
        Standard,
        Status,
        Succeeded,
        Success,
        Successful,
        Supported,
        UipService,
        UnRecoverable,
        Unexpected,
        Warning,
        error,
        Uninitialized,
        User,
    }

    /// <summary>
    /// Encapsulate CCS status information. 
    /// 
    /// A status contains optional data (eg. error code, error msg...), inner statuses (tree architecture) 
    /// and a status type.
    /// </summary>
    public class Status
    {
        /// <summary>
        /// Optional data for example: error codes, error messages...
        /// Use this function to get/set StatusData.
        /// </summary>
        public object StatusData
        {
            get
            {
                return statusData;
            }
            set
            {
                statusData = value;
            }
        }

        /// <summary>
        /// StatusType, defined in Velledex.CCS.Common.Status.StatusType.
        /// Use this function to get/set StatusType.
        /// </summary>
        public StatusType StatusType
        {
            get
            {
                return statusType;
            }
            set
            {
                statusType = value;
            }
        }

        /// <summary>
        /// Use this function to get/set InnerStatuses.
        /// </summary>
        public IEnumerable<Status> InnerStatuses
        {
            get
            {
                return innerStatuses;
            }
            set
            {
                // Null is stored as an empty list, so InnerStatuses never returns null after a
                // set.
                if (value == null)
                    innerStatuses = new List<Status>();
                else
                    innerStatuses = new List<Status>(value);
            }
        }

        /// <summary>
        /// Use this function to get/set IsSuccessful.
        /// </summary>
        public bool IsSuccessful
        {
            get
            {
                return isSuccessful;
            }
            set
            {
                isSuccessful = value;
            }
        }

        /// <summary>
        /// Private members.
        /// </summary>
        private List<Status> innerStatuses = new List<Status>(); 
        private object statusData;
        private StatusType statusType;
        private bool isSuccessful;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Status()
        { }

        /// <summary>
        /// Constructor for a status that carries only its data (type Unknown, not successful).
        /// </summary>
        /// <param name="data">Optional status data</param>
        public Status(object data)
            : this(data, StatusType.Unknown, false)
        { }

        /// <summary>
        /// Constructor; the status is successful when the type is a success type (Success, Successful, Succeeded, Good, Ok, OK, Okay).
        /// </summary>
        /// <param name="data">Optional status data</param>
        /// <param name="type">Status type</param>
        public Status(object data, StatusType type)
            : this(data, type, IsSuccessType(type))
        { }

        /// <summary>
        /// Constructor for a status without data, successful when the type is a success type.
        /// </summary>
        /// <param name="status">Status type</param>
        public Status(StatusType status)
            : this(null, status)
        { }

        private static bool IsSuccessType(StatusType type)
        {
            switch (type)
            {
                case StatusType.Success:
                case StatusType.Successful:
                case StatusType.Succeeded:
                case StatusType.Good:
                case StatusType.Ok:
                case StatusType.OK:
                case StatusType.Okay:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">Optional status data</param>
        /// <param name="type">Status type</param>
        public Status(object data, StatusType type, bool isSuccessful)
        {
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Constructor for single inner status.
        /// </summary>
        /// <param name="data">Optional status data</param>
        /// <param name="type">Status type</param> 
        /// <param name="innerStatus">A status contians this inner status/</param>
        public Status(object data, StatusType type, Status innerStatus, bool isSuccessful)
        {
            // A null inner status is dropped rather than stored, leaving the tree without null
            // entries.
            if (innerStatus != null)
                innerStatuses.Add(innerStatus);
            
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Consructor for multiple inner status.
        /// </summary>
        /// <param name="data">Optional status data</param>
        /// <param name="type">Status type</param>
        /// <param name="innerStatuses">A status contains all these inner statuses</param>
        public Status(object data, StatusType type, IEnumerable<Status> innerStatuses, bool isSuccessful)
        {
            // A null sequence leaves the list empty. Null items inside a non-null sequence are
            // still added.
            if (innerStatuses != null)
                this.innerStatuses.AddRange(innerStatuses);
            
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Creates a successful status without data.
        /// </summary>
        /// <returns>A new successful status</returns>
        public static Status CreateSuccessStatus()
        {
            return new Status(null, StatusType.Successful, true);
        }
        /// <summary>
        /// Combines two statuses: the result holds both as inner statuses and is successful only when both are;
        /// its type is that of the first failed one.
        /// </summary>
        /// <param name="first">First status</param>
        /// <param name="second">Second status</param>
        /// <returns>A new status containing both</returns>
        public static Status CombineStatuses(Status first, Status second)
        {
            bool isSuccessful = first.IsSuccessful && second.IsSuccessful;
            StatusType type = isSuccessful ? StatusType.Successful : (first.IsSuccessful ? second.StatusType : first.StatusType);
            return new Status(null, type, new List<Status> { first, second }, isSuccessful);
        }
        /// <summary>
        /// Compare to an object for equivalence.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns>
        /// Return true if this object is equivalent to the provide object.
        /// </returns>
        public override bool Equals(object obj)
        {
            // This also rejects null, because "is" is false for a null reference.
            if (!(obj is Status))
                return false;

            Status compareWith = (Status)obj;

            if (compareWith.IsSuccessful != IsSuccessful)
                return false;

            // Inner statuses must match in count and in order; the same children in another order
            // are not equal.
            if (Enumerable.Count(compareWith.InnerStatuses) != Enumerable.Count(InnerStatuses))
                return false;

            for (int i = 0; i < Enumerable.Count(InnerStatuses); i++)
            {
                // Each ElementAt call walks the sequence from the start, so this loop is quadratic
                // in the number of inner statuses.
                if (!InnerStatuses.ElementAt(i).Equals(compareWith.InnerStatuses.ElementAt(i)))
                    return false;
            }

            if (compareWith.StatusType != this.StatusType)
                return false;

            // Two null data values are equal. Otherwise the argument's data decides equality
            // through its own Equals.
            if (compareWith.StatusData == null)
            {
                return StatusData == null ? true : false;
            }
            else
            {
                return compareWith.StatusData.Equals(StatusData);
            }
        }

        /// <summary>
        /// Return the unique hash code for this instance.
        /// </summary>
        /// <returns>Return the unique hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Inner hashes are combined with XOR, so order does not affect the hash even though
            // Equals depends on it. This still agrees with Equals, because equal statuses give
            // equal hashes.
            if (StatusData != null)
            {
                // Null data is left out here because calling GetHashCode on null would throw.
                return Enumerable.Aggregate(InnerStatuses, 0, (hash, status) => hash ^ status.GetHashCode()) ^ StatusData.GetHashCode() ^ StatusType.GetHashCode() ^ IsSuccessful.GetHashCode();
            }
            else
            {
                return Enumerable.Aggregate(InnerStatuses, 0, (hash, status) => hash ^ status.GetHashCode()) ^ StatusType.GetHashCode() ^ IsSuccessful.GetHashCode();
            }
        }
    }
}
