using System;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.Actions.Common.Data
{
    /// <summary>
    /// The Action Response Info.
    /// </summary>
    public class ActionResponseInfo : IActionResponseInfo
    {
        /// <summary>
        /// Set once in the constructor; the private setter keeps the instance read-only to callers.
        /// </summary>
        private bool isAborted;

        private object value;

        /// <summary>
        /// Defaults to false, so callers that only report a plain abort need not pass it.
        /// </summary>
        private bool isVariableActionAborted = false;

        /// <summary>
        /// Gets a value indicating whether the isAborted state true or false.
        /// </summary>
        public bool IsAborted
        {
            get { return isAborted; }
            private set { isAborted = value; }
        }

        /// <summary>
        /// Gets the Value.
        /// </summary>
        public object Value
        {
            // The expected type depends on the response handler: InputLocalResponse requires an
            // IInputLocalVariable, InputParameterResponse an IParameterViewModel.
            get { return value; }
            private set { this.value = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the isVariableActionAborted state is true or false.
        /// </summary>
        public bool IsVariableActionAborted
        {
            // Checked before IsAborted by InputParameterResponse, so when true it wins over any
            // value or abort flag.
            get { return isVariableActionAborted; }
            private set { isVariableActionAborted = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionResponseInfo"/> class.
        /// </summary>
        /// <param name="isAborted">True if the action has been aborted, otherwise false.</param>
        /// <param name="value">An object containing the result of a ListView, Status or Parameter.</param>
        /// <param name="isVariableActionAborted">True if the variable action has been aborted, otherwise false.</param>
        public ActionResponseInfo(bool isAborted, object value, bool isVariableActionAborted = false)
        {
            // Assignment order does not matter; the three values are independent.
            IsAborted = isAborted;
            IsVariableActionAborted = isVariableActionAborted;
            Value = value;
        }
    }
}
