using System;
using System.Reflection;

namespace Velledex.DeviceScreens.Common.Events
{
    /// <summary>
    /// Defines the main behavior of a class that holds a reference to another object.
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// Gets the target object.
        /// </summary>
        /// <value>The delegate target.</value>
        Delegate Target { get; }
    }

    /// <summary>
    /// This class keeps a reference to an object's method.
    /// </summary>
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _delegatingObject;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateReference"/> class.
        /// </summary>
        /// <param name="delegate">The delegate to maintain a reference to. This
        /// object can later return this delegate using <see cref="DelegateReference.Target"/>.</param>
        /// <param name="keepReferenceAlive">If <see langword="true"/>, stores a strong reference
        /// to the target object in the delegate; otherwise, a weak reference is stored.</param>
        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            // A null delegate is rejected up front, so later reads of Method and Target never see
            // null.
            if (@delegate == null) throw new ArgumentNullException("delegate");

            // A strong reference keeps the subscriber alive for as long as this object lives; with
            // the weak path, the target can be collected and Target then returns null.
            if (keepReferenceAlive)
            {
                _delegate = @delegate;
                return;
            }

            // Only the method, its declaring delegate type and a weak handle to the instance are
            // kept, so a fresh delegate can be rebuilt later without pinning the target.
            _method = @delegate.Method;
            _delegatingObject = new WeakReference(@delegate.Target);
            _delegateType = @delegate.GetType();
        }

        /// <summary>
        /// Gets the target object of the delegate.
        /// </summary>
        /// <value>The target object.</value>
        public Delegate Target
        {
            get
            {
                // A strong delegate is only set when keepReferenceAlive was true, so a non-null
                // value here means the weak fields were never filled.
                if (_delegate != null)
                    return _delegate;

                return GetTarget();
            }
        }

        private Delegate GetTarget()
        {
            object target = null;

            // Static methods have no instance to lose, so they are rebuilt with a null target and
            // never come back as null.
            if (_method.IsStatic)
                return Delegate.CreateDelegate(_delegateType, target, _method);

            target = _delegatingObject.Target;

            // A null target means the subscriber has been collected; callers must treat a null
            // result as a dead subscription.
            if (target != null)
                return Delegate.CreateDelegate(_delegateType, target, _method);

            return null;
        }
    }
}
