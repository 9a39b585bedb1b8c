// Stand-in for System.Windows.Interactivity (not part of .NET, not served here): behaviours that
// attach to an element, and the attached Behaviors collection that attaches them.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>Something attached to one element at a time.</summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>The common part of the behaviours.</summary>
    public abstract class Behavior : DependencyObject, IAttachedObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        protected Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        DependencyObject IAttachedObject.AssociatedObject => associatedObject;

        protected DependencyObject AssociatedObjectBase => associatedObject;

        /// <summary>Attaches to the element; a behaviour is attached to one element at a time.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, associatedObject))
            {
                return;
            }

            if (associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to an element.");
            }

            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"The behavior attaches to {associatedType.Name}, not to {dependencyObject.GetType().Name}.");
            }

            associatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>Detaches from the element.</summary>
        public void Detach()
        {
            if (associatedObject == null)
            {
                return;
            }

            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>A behaviour of elements of type T.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        /// <summary>The element the behaviour is attached to.</summary>
        protected T AssociatedObject => (T)AssociatedObjectBase;
    }

    /// <summary>The behaviours of one element: adding one attaches it, removing it detaches it.</summary>
    public sealed class BehaviorCollection : ObservableCollection<Behavior>
    {
        internal DependencyObject Owner { get; private set; }

        internal void AttachTo(DependencyObject owner)
        {
            Owner = owner;
            foreach (var behavior in this)
            {
                behavior.Attach(owner);
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (Owner != null)
            {
                if (e.OldItems != null)
                {
                    foreach (Behavior behavior in e.OldItems)
                    {
                        behavior.Detach();
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (Behavior behavior in e.NewItems)
                    {
                        behavior.Attach(Owner);
                    }
                }
            }

            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            foreach (var behavior in this)
            {
                behavior.Detach();
            }

            base.ClearItems();
        }
    }

    /// <summary>The attached Behaviors collection of an element.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>The element's behaviours (created on first use, attached to the element).</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.AttachTo(obj);
            }

            return behaviors;
        }
    }
}
