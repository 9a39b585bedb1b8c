/*
 * Carries a Status tree inside an exception so that callers can recover structured failure
 * details. FindStatusException walks an exception's InnerException chain to pull one out, and
 * ToString prints the status tree ahead of the standard exception text.
 */
using System;
using System.Text;

namespace Velledex.CdbServices.FfLib.Implementation
{
    public class StatusException : Exception
    {
        /// <summary>
        /// Uses an empty message and no inner exception.
        /// </summary>
        public StatusException(Status status)
            : this(status, "")
        {
        }

        public StatusException(Status status, string message)
            : this(status, message, null)
        {
        }

        public StatusException(Status status, string message, Exception innerException)
            : base(message, innerException)
        {
            Status = status;
        }

        public Status Status { get; set; }

        /// <summary>
        /// Searches ex and its inner exceptions and matches the exact type, so
        /// subclasses of StatusException are skipped.
        /// </summary>
        public static StatusException FindStatusException(Exception ex)
        {
            Exception curEx = ex;
            while (curEx != null)
            {
                if (curEx.GetType() == typeof(StatusException))
                    return curEx as StatusException;

                curEx = curEx.InnerException;
            }
            return null;
        }

        /// <summary>
        /// The status tree comes first, followed by the base text with the message and stack trace.
        /// </summary>
        public override string ToString()
        {
            var retValue = new StringBuilder();
            retValue.Append(GetStatusAsString(Status, ""));
            retValue.Append(base.ToString());
            return retValue.ToString();
        }

        /// <summary>
        /// Recurses into inner statuses and adds one tab per level. A status with one inner status
        /// gives a line with no indent, then a line that starts with a tab. Null entries are
        /// skipped.
        /// </summary>
        private string GetStatusAsString(Status status, string spacing)
        {
            var retValue = new StringBuilder();
            retValue.AppendLine(string.Format("{0}Status [{1}, {2}, {3}]", spacing, status.IsSuccessful, status.StatusType, status.StatusData));

            if (status.InnerStatuses != null)
            {
                foreach (Status innerStatus in status.InnerStatuses)
                {
                    if (innerStatus != null)
                    {
                        retValue.AppendLine(GetStatusAsString(innerStatus, spacing + "\t"));
                    }
                }
            }

            return retValue.ToString();
        }
    }
}
