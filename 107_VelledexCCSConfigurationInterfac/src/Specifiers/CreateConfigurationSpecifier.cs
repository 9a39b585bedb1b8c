/*
 * Holds a view, a CallContext and a callback with an opaque state object as an immutable
 * ISpecifier; all four constructor arguments are stored unchecked, so a null callback or view
 * passes straight through.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class CreateConfigurationSpecifier : ISpecifier
    {
        public IView View { get; private set; }

        public IActionConfigureCallback UnsolicitedUICallback { get; private set; }

        /// <summary>
        /// Never read or interpreted by this class; it is only kept next to UnsolicitedUICallback.
        /// </summary>
        public object UnsolicitedUICallbackState { get; private set; }

        public CreateConfigurationSpecifier(IView view, CallContext context, IActionConfigureCallback unsolicitedUICallback, object unsolicitedUICallbackState)
        {
            View = view;
            UnsolicitedUICallback = unsolicitedUICallback;
            UnsolicitedUICallbackState = unsolicitedUICallbackState;
            Context = context;
        }

        public CallContext Context { get; private set; }
    }
}
