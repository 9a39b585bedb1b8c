using Velledex.CCS.Common.Actions;
using Velledex.DeviceUI.Actions.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.Actions.Common.ViewModels
{
    /// <summary>
    /// This is a plain Queue of pending requests tagged with the action group it belongs to; it
    /// adds no locking of its own.
    /// </summary>
    public class RequestQueue<T> : Queue<T>, IRequestQueue
    {
        /// <summary>
        /// Starts false and is only changed by callers through IsUiRequested.
        /// </summary>
        private bool _isUiRequested;

        /// <summary>
        /// ActionId of an action group
        /// </summary>
        public ActionId ActionId { get; private set; }

        /// <summary>
        /// Check flag
        /// </summary>
        public bool IsUiRequested
        {
            get
            {
                return _isUiRequested;
            }

            set
            {
                _isUiRequested = value;
            }
        }

        /// <summary>
        /// Constructor to initialize parameters
        /// </summary>
        /// <param name="actionId">ActionId of an action group</param>
        public RequestQueue(ActionId actionId)
        {
            // The action group is fixed at construction and cannot be changed later.
            if (actionId == null)
            {
                throw new ArgumentNullException(nameof(actionId));
            }

            ActionId = actionId;
        }
    }
}
