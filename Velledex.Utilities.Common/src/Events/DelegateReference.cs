using System;
using System.Reflection;

namespace Velledex.Utilities.Common.Events
{
    /// <summary>
    /// Gives back a delegate that was handed to a subscription.
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// The delegate, or null when it was held weakly and its target has been collected.
        /// </summary>
        Delegate Target { get; }
    }

    /// <summary>
    /// Holds a delegate strongly, or only its method and a weak reference to its target, so that a
    /// subscription does not keep the subscriber alive.
    /// </summary>
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate strongDelegate;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException(nameof(@delegate));
            }

            if (keepReferenceAlive)
            {
                strongDelegate = @delegate;
                return;
            }

            weakTarget = new WeakReference(@delegate.Target);
            method = @delegate.Method;
            delegateType = @delegate.GetType();
        }

        public Delegate Target
        {
            get
            {
                if (strongDelegate != null)
                {
                    return strongDelegate;
                }

                if (method.IsStatic)
                {
                    return Delegate.CreateDelegate(delegateType, null, method);
                }

                object target = weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
            }
        }
    }
}
