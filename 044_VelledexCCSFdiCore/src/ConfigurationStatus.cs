using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Configuration status
    /// </summary>
    public class ConfigurationStatus : Velledex.CCS.Common.Status.Status, Velledex.CCS.Common.Logging.Interfaces.IFormattable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationStatus" /> class.
        /// </summary>
        public ConfigurationStatus()
            : base(StatusCodes.ConfigurationStatusCode.Unspecified, StatusType.Error, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationStatus" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="innerStatuses">The inner statuses.</param>
        public ConfigurationStatus(object data, IEnumerable<Velledex.CCS.Common.Status.Status> innerStatuses)
            : base(data, StatusType.Error, innerStatuses, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationStatus" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public ConfigurationStatus(object data)
            : base(data, StatusType.Error, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationStatus" /> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="innerStatus">Inner status</param>
        public ConfigurationStatus(object data, Velledex.CCS.Common.Status.Status innerStatus)
            : base(data, StatusType.Error, innerStatus, false)
        {
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A status is always equal to itself, even when its data is null.
            if (ReferenceEquals(this, obj)) return true;

            // Only another ConfigurationStatus can compare equal; other Status subclasses with the
            // same data do not.
            var status = obj as ConfigurationStatus;
            if (status == null)
                return false;

            // Equality rests on the status data alone; type, success flag and inner statuses are
            // not compared.
            var statusData = StatusData;
            // Two null data values count as equal, which matches GetHashCode returning 0 for both.
            if (ReferenceEquals(statusData, status.StatusData))
                return true;
            if (statusData == null)
                return false;
            if (status.StatusData == null)
                return false;

            // Data equality is delegated to the data object's own Equals, so its override decides
            // the outcome.
            return statusData.Equals(status.StatusData);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Null data hashes to 0 so that two data-less statuses, which Equals treats as equal,
            // share a hash.
            return StatusData != null ? StatusData.GetHashCode() : 0;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <param name="indentationCount">The number of indentations for the current object.</param>
        /// <param name="formatter">The formatter.</param>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public string Format(uint indentationCount, IFormatter formatter)
        {
            var indentation = formatter.GetIndentation(indentationCount);
            var builder = new StringBuilder();
            // The data is formatted one level deeper than the header, so it nests under the status
            // line in the log.
            builder.AppendLine($"{indentation}Status [{StatusType}, {IsSuccessful}]{Environment.NewLine}{indentation}StatusData {formatter.Format(StatusData, indentationCount + 1)}");
            if (InnerStatuses.Any())
            {
                // Each inner status is formatted one level deeper, giving a tree-shaped log entry.
                foreach (var innerStatus in InnerStatuses)
                {
                    // Append rather than AppendLine is used, so line breaks between inner statuses
                    // come from the formatter.
                    builder.Append(formatter.Format(innerStatus, indentationCount + 1));
                }
            }
            return builder.ToString();
        }
    }
}
