namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;
    using System.Text;
    using Velledex.CCS.Common.Logging.Interfaces;
    using IFormattable = Velledex.CCS.Common.Logging.Interfaces.IFormattable;
    using Velledex.CCS.Common.Status;

    /// <summary>
    /// A LaunchUip Result
    /// </summary>
    public class LaunchUipResult : IFormattable
    {
        private readonly Status status;
        private readonly IUipHandler uipHandler;
        private readonly object state;

        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchUipResult" /> class.
        /// </summary>
        /// <param name="uipHandler">The ui handler containing detailed information about the launched UIP</param>
        /// <param name="status">The launch status.</param>
        /// <param name="state">The arbitrary state.</param>
        public LaunchUipResult(IUipHandler uipHandler, Status status, object state)
        {
            // Only status is required; the handler and state may be null, which Format relies on
            // when choosing its output.
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }

            this.uipHandler = uipHandler;
            this.status = status;
            this.state = state;
        }

        /// <summary>
        ///  Gets the UIP launch status.
        /// </summary>
        public Status Status => this.status;

        /// <summary>
        ///  Gets the Uip handler when the status is Success, null otherwise.
        /// </summary>
        public IUipHandler UipHandler => this.uipHandler;

        /// <summary>
        ///  Gets the arbitrary state.
        /// </summary>
        public object State => this.state;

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
            // The one-line form needs the handler for device, UIP id and instance id, so a
            // successful status with a null handler falls back to the detailed form.
            if (this.Status.IsSuccessful && this.UipHandler != null)
            {
                builder.Append(string.Format(
                    "{0}LaunchUipResult [Status.IsSuccessful: true, {1}, {2}, {3}]",
                    indentation,
                    this.UipHandler.SystemId.ToString(),
                    this.UipHandler.UipInstanceId.UipId.ToString(),
                    this.UipHandler.UipInstanceId.InstanceId.ToString()));
            }
            else
            {
                // Unlike the success branch, the type name here is not indented and runs straight
                // into the Status heading without a line break.
                builder.Append("LaunchUipResult");
                builder.AppendLine(string.Format("{0}Status", indentation));
                builder.Append(formatter.Format(this.Status, indentationCount + 1));
            }

            // The closing brace is appended in both branches, so output always ends with "}" even
            // where no opening brace was written.
            builder.Append("}");
            return builder.ToString();
        }
    }
}
