/*
 * Relays the end of a wrapper method call to an action handler, passing along the call context
 * captured at construction.
 */
using System;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces
{
    public class ActionEndWrapperCallback : IWrapperMethodCallback, IWrapperActionCallback, IDisposable
    {
        private IActionHandler _actionHandler;
        private readonly CallHandleContext _context;

        public void MethodCallback(WrapperMethodAsyncResult result)
        {
            // After Dispose clears the handler, a late callback does nothing instead of notifying
            // it.
            _actionHandler?.ActionComplete(_context);
        }

        public ActionEndWrapperCallback(IActionHandler actionHandler, CallHandleContext context)
        {
            // A null handler is rejected up front, but the context may be null.
            if (actionHandler == null)
            {
                throw new ArgumentNullException(nameof(actionHandler));
            }
            _actionHandler = actionHandler;
            _context = context;
        }

        public void Dispose()
        {
            _actionHandler = null;
        }
    }
}
