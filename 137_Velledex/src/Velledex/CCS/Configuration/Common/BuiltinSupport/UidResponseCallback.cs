/*
 * Records the user's answer to a UI builtin and wakes the thread waiting on the shared
 * AutoResetEvent. UserResponse stores either the abort flag or the selection before calling Set,
 * so a waiter reads them only after the event is signalled.
 */
using Velledex.CCS.Fdi.Core;
using System;
using System.Threading;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    /// <inheritdoc />
    public class UidResponseCallback : IUIBuiltinCallback
    {
        private readonly AutoResetEvent _doneEvent;

        private uint _uSelection;

        private bool _bAbort;

        /// <inheritdoc />
        public UidResponseCallback(ref AutoResetEvent doneEvent)
        {
            _doneEvent = doneEvent;
            _uSelection = 0;
            _bAbort = false;
        }

        /// <inheritdoc />
        public uint GetUserSelection()
        {
            return _uSelection;
        }

        /// <inheritdoc />
        public bool GetAbortFlag()
        {
            return _bAbort;
        }

        /// <inheritdoc />
        public void UserResponse(bool bAborted, object data)
        {
            // On abort the selection is left unchanged, so it keeps its previous value, which is 0
            // if no earlier response arrived.
            if (bAborted)
            {
                _bAbort = true;
            }
            else
            {
                // Convert.ToUInt32 throws if data is not convertible, and Set below is then never
                // reached.
                _uSelection = Convert.ToUInt32(data);
            }

            _doneEvent.Set();
        }
    }
}
