namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;
    using System.Text;
    using Velledex.CCS.Common.Logging.Interfaces;
    using IFormattable = Velledex.CCS.Common.Logging.Interfaces.IFormattable;
    using Velledex.CCS.Common.Status;

    /// <summary>
    /// Result of a 'CloseSpecifier'.
    /// </summary>
    public class CloseUipResult : IFormattable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseUipResult" /> class.
        /// </summary>
        /// <param name="status">The status.</param>
        public CloseUipResult(Status status)
        {
            // Status is the only content of the result, so a null is rejected up front rather than
            // failing later in Format.
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }

            this.Status = status;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///  Gets the status of the close operation.
        /// </summary>
        public Status Status { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <param name="indentationCount">The indentation count.</param>
        /// <param name="formatter">The formatter.</param>
        /// <returns>The formatted string.</returns>
        public string Format(uint indentationCount, IFormatter formatter)
        {
            string indentation = formatter.GetIndentation(indentationCount);
            var builder = new StringBuilder();
            // The type name carries no indentation and ends its own line; only the nested Status
            // heading is indented, and the status itself is formatted one level deeper, e.g. level
            // 2 becomes 3.
            builder.Append("CloseUipResult");
            builder.AppendLine(string.Empty);
            builder.AppendLine(string.Format("{0}Status", indentation));
            builder.Append(formatter.Format(this.Status, indentationCount + 1));
            return builder.ToString();
        }
        #endregion
    }
}
