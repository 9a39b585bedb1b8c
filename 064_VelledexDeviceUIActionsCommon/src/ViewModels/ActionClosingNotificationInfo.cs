using Velledex.CCS.Common.Actions;
using Velledex.DeviceUI.Actions.Interfaces;
using System;

namespace Velledex.DeviceUI.Actions.Common.ViewModels
{
    /// <summary>
    /// Class ActionClosingNotificationInfo.
    /// Implements the <see cref="IActionClosingNotificationInfo" />
    /// </summary>
    /// <seealso cref="IActionClosingNotificationInfo" />
    public class ActionClosingNotificationInfo : IActionClosingNotificationInfo, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Never null until Dispose, because the constructor rejects a null callback.
        /// </summary>
        private Action<ActionStateEnum, object> mOnClosingCallback;
        /// <summary>
        /// May be null; it is handed back unchanged to whoever invokes the callback.
        /// </summary>
        private object mState;

        #endregion Private Fields

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionClosingNotificationInfo" /> class.
        /// </summary>
        /// <param name="asyncCallback">The asynchronous callback.</param>
        /// <param name="state">The state.</param>
        /// <exception cref="System.ArgumentNullException">asyncCallback</exception>
        public ActionClosingNotificationInfo(Action<ActionStateEnum, object> asyncCallback, object state)
        {
            if (asyncCallback == null)
            {
                // The callback is required because the closing notification has nothing else to
                // report to.
                throw new ArgumentNullException(nameof(asyncCallback));
            }

            OnClosingCallback = asyncCallback;
            State = state;
        }

        #endregion Ctor

        #region Public Properties

        /// <summary>
        /// Gets the action closing callback to be called on action instance closing.
        /// </summary>
        public Action<ActionStateEnum, object> OnClosingCallback { get => mOnClosingCallback; private set => mOnClosingCallback = value; }

        /// <summary>
        /// Gets the state passed to execute.
        /// </summary>
        public object State { get => mState; private set => mState = value; }

        #endregion Public Properties

        #region IDisposable members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Private Dispose method - nulls all properties.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the callback and state releases their references; after Dispose,
                // OnClosingCallback is null, so callers must check it before invoking.
                OnClosingCallback = null;
                State = null;
            }
        }

        #endregion IDisposable members
    }
}
