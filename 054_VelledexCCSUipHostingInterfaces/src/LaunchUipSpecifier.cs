/*
 * Bundles what a launcher needs to start one UIP: the target device, the UIP metadata, the UIP and
 * call contexts, the closing and error callbacks, a label and the launch source. The constructor
 * rejects null for each reference argument it checks, so code reading these properties can rely on
 * them being set. The two enum values need no null check. Format writes a one-line summary for
 * logging, then nests the UIP information and call context only when they implement the logging
 * IFormattable.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;
    using System.Text;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using IFormattable = Velledex.CCS.Common.Logging.Interfaces.IFormattable;
    public class LaunchUipSpecifier : IFormattable
    {
        private readonly SystemId deviceId;
        private readonly IUipInformation uipInformation;
        private readonly UipContext uipContext;
        private readonly CallContext callContext;
        private readonly IUipClosingCallback uipClosingCallback;
        private readonly IUipErrorCallback uipErrorCallback;
        private readonly string label;
        private readonly LaunchSource launchSource;
        /// <summary>
        /// Arguments are checked in declaration order, so the first null one names the exception.
        /// Nothing is stored until every check passes, so a failed call leaves no half-built
        /// instance.
        /// </summary>
        public LaunchUipSpecifier(SystemId deviceId, IUipInformation uipInformation, UipContext uipContext, CallContext callContext, IUipClosingCallback uipClosingCallback, IUipErrorCallback uipErrorCallback, string label, LaunchSource launchSource)
        {
            if (deviceId == null)
            {
                throw new ArgumentNullException("deviceId");
            }

            if (uipInformation == null)
            {
                throw new ArgumentNullException("uipInformation");
            }

            if (callContext == null)
            {
                throw new ArgumentNullException("callContext");
            }

            if (uipClosingCallback == null)
            {
                throw new ArgumentNullException("uipClosingCallback");
            }

            if (uipErrorCallback == null)
            {
                throw new ArgumentNullException("uipErrorCallback");
            }

            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            this.deviceId = deviceId;
            this.uipInformation = uipInformation;
            // UipContext is an enum and cannot be null; an undefined numeric value is stored as
            // given.
            this.uipContext = uipContext;
            this.callContext = callContext;
            this.uipClosingCallback = uipClosingCallback;
            this.uipErrorCallback = uipErrorCallback;
            this.label = label;
            this.launchSource = launchSource;
        }

        public SystemId DeviceId => this.deviceId;

        public IUipInformation UipInformation => this.uipInformation;

        public UipContext UipContext => this.uipContext;

        public CallContext CallContext => this.callContext;

        public IUipClosingCallback UipClosingCallback => this.uipClosingCallback;

        public IUipErrorCallback UipErrorCallback => this.uipErrorCallback;

        public string Label => this.label;

        public LaunchSource LaunchSource => this.launchSource;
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
            // The header line uses the enum ToString, so UipContext prints as a name such as
            // Offline. The header starts at the given indentation.
            builder.Append(string.Format("{0}LaunchUipSpecifier [DeviceId: {1}, UipContext: {2}, LaunchSource: {3}]", indentation, this.DeviceId.ToString(), this.UipContext.ToString(), this.LaunchSource.ToString()));

            // The 'as' test lets any IUipInformation implementation be logged. Implementations
            // that are not the logging IFormattable are left out rather than causing a failure.
            IFormattable uipInformation = this.UipInformation as IFormattable;
            if (uipInformation != null)
            {
                // AppendLine with an empty string ends the header line before the nested label.
                // The child block is formatted one level deeper, so an indentationCount of 2 gives
                // 3.
                builder.AppendLine(string.Empty);
                builder.AppendLine(string.Format("{0}UipInformation", indentation));
                builder.Append(uipInformation.Format(indentationCount + 1, formatter));
            }

            // CallContext was checked for null in the constructor, so this cast yields null only
            // when its type does not implement the logging IFormattable.
            IFormattable callContext = this.CallContext as IFormattable;
            if (callContext != null)
            {
                builder.AppendLine(string.Empty);
                builder.AppendLine(string.Format("{0}CallContext", indentation));
                builder.Append(callContext.Format(indentationCount + 1, formatter));
            }

            // No newline is appended after the last section.
            return builder.ToString();
        }
    }
}
