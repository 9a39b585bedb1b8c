using System;
using System.Text;

namespace Velledex.CCS.Common.Status
{
    /// <summary>
    /// Encapsulation for a CCS exception (with status) cause. CCS internal exceptions should be defined as of this class.
    /// </summary>
    public class StatusException : Exception
    {
        /// <summary>
        /// Constructor for an existing status.
        /// </summary>
        /// <param name="status">An existing status</param>
        public StatusException(Status status) : 
            this(status, "")
        {}

        /// <summary>
        /// Constructor for an existing status.
        /// </summary>
        /// <param name="status">An existing status</param>
        public StatusException(Status status, string message) : 
            this(status, message, null)
        {}

        /// <summary>
        /// Constructor for an existing status.
        /// </summary>
        /// <param name="status">An existing status.</param>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public StatusException(Status status, string message, Exception innerException) : 
            base(message, innerException)
        {
            // The status is not checked for null, and ToString reads its members.
            this.Status = status;
        }

        /// <summary>
        /// Use the method to obtain a StatusException from the Exception. Use Null if not found.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static StatusException FindStatusException(Exception ex)
        {
            // Try to get exception based on the actual exception object. The
            // StatusInfo contained in the actual exception object may not return
            // if the exception object is sent across a process boundary.
            Exception actualException = ex;

            while (actualException != null)
            {
                // The type must match exactly, so classes derived from StatusException are skipped
                // and the search moves on through them.
                if (actualException.GetType() == typeof(StatusException))
                {
                    return actualException as StatusException;
                }
                else
                {
                    actualException = actualException.InnerException;
                }
            }
            // Null means no StatusException was found anywhere in the inner-exception chain.
            return null;
        }

        /// <summary>
        /// Use this function to get/set the status.
        /// </summary>
        public Status Status { get; set; }

        /// <summary>
        /// Returns a string representing the status exception.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The status tree is written before the standard exception text, so it appears first
            // in logs.
            sb.Append(BuildInnerStatuses(this.Status, ""));
            sb.Append(base.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Encode the status into formatted string.
        /// </summary>
        /// <param name="status">Status to encode.</param>
        /// <param name="indentation">Indentation for this status.</param>
        /// <returns>Return an encoded string status.</returns>
        private string BuildInnerStatuses(Status status, string indentation)
        {
            StringBuilder sb = new StringBuilder();

            // A null StatusData prints as empty text inside the brackets.
            sb.AppendLine(string.Format("{0}Status [{1}, {2}, {3}]", 
                indentation, status.IsSuccessful, status.StatusType, status.StatusData));
             
            // The property setter never returns null, but this check still handles a null value
            // here.
            if (status.InnerStatuses != null)
            {
                foreach (Status innerStatus in status.InnerStatuses)
                {
                    if (innerStatus != null)
                    {
                        // Each nesting level adds one tab. AppendLine on text that already ends in
                        // a newline leaves a blank line after every inner status.
                        sb.AppendLine(BuildInnerStatuses(innerStatus, indentation + "\t"));
                    }
                }
            }

            return sb.ToString();
        }
    }
}
