using System;
using System.Windows;
using Fdi.Dtm.Ui;

using Velledex.CCS.Common.Logging.Interfaces;
using IFormattable = Velledex.CCS.Common.Logging.Interfaces.IFormattable;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
    /// <summary>
    /// The result of getting a UIP control instance.
    /// </summary>
    public class GetUipControlInstanceResult : IFormattable
    {
        private readonly Status _status;
        private readonly FrameworkElement _uipControl;
        private readonly IDtmUiFunction _dtmUiFunction;

        /// <summary>
        /// The status of the UIP control instance request.
        /// </summary>
        public Status Status
        {
            get { return _status; }
        }

        /// <summary>
        /// The requested UIP control instance.
        /// </summary>
        public FrameworkElement UipControl
        {
            get { return _uipControl; }
        }

        /// <summary>
        /// The requested UI function.
        /// </summary>
        /// <remarks>
        /// The UIP RENDERER HOST must maintain a link between the DtmUiFunction and the UIP control it was generated from.
        /// </remarks>
        public IDtmUiFunction DtmUiFunction
        {
            get { return _dtmUiFunction; }
        }

        /// <summary>
        /// Constructs an instance of this type from a status and a UIP control.
        /// </summary>
        /// <param name="uipControl">The requested UIP control instance.</param>
        /// <param name="dtmUiFunction">The requested UI function.</param>
        /// <param name="status">The status of the UIP control instance request.</param>
        public GetUipControlInstanceResult(FrameworkElement uipControl, IDtmUiFunction dtmUiFunction, Status status)
        {
            // Only status is mandatory; the control and UI function may be null, for example when
            // the request failed and Status carries the reason.
            if (status == null) throw new ArgumentNullException("status");

            _uipControl = uipControl;
            _dtmUiFunction = dtmUiFunction;
            _status = status;
        }

        /// <summary>
        /// Formatting of a get UIP control instance result is not supported.
        /// </summary>
        /// <param name="indentationCount">The number of indentations to apply to the result.</param>
        /// <param name="formatter">The formatter to use during formatting.</param>
        /// <returns>Never returns.</returns>
        public string Format(uint indentationCount, IFormatter formatter)
        {
            // Callers that format log payloads must not pass this result to a formatter, since it
            // always throws.
            throw new NotSupportedException();
        }
    }
}
