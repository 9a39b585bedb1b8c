using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// This class is used monitor the changes happening in one of the properties of the element in the view using attached property on the elementObject.
    /// Usage: 
    ///     <uidRendererWPF:UidRendererDynamicVariableView Width="250" Height="25" acm:ElementPropertyChangeDetectorHelper.ElementPropertyToDetect="{Binding Path=ModifiedValue,Mode=TwoWay}"  HorizontalAlignment="Center" UidObject="{Binding UIDObject}" ></uidRendererWPF:UidRendererDynamicVariableView>
    /// </summary>
    public class ElementPropertyChangeDetectorHelper
    {
        /// <summary>
        /// The metadata callback is wired here, so every change of the attached value, bound or set
        /// in code, reaches OnElementPropertyToDetectChanged.
        /// </summary>
        public static DependencyProperty ElementPropertyToDetectProperty;
        private static readonly object lockObject;
        static ElementPropertyChangeDetectorHelper()
        {
            lockObject = new object();
            ElementPropertyToDetectProperty = DependencyProperty.RegisterAttached("ElementPropertyToDetect", typeof(object), typeof(ElementPropertyChangeDetectorHelper), new PropertyMetadata(OnElementPropertyToDetectChanged));
        }

        /// <summary>
        /// Sets the value of the ElementPropertyToDetect attached property on the element.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="m"></param>
        public static void SetElementPropertyToDetect(DependencyObject d, object m)
        {
            d.SetValue(ElementPropertyToDetectProperty, m);
        }

        /// <summary>
        /// This event is fired when the ElementPropertyToDetect property of the attached element(its an attached property) is modified.
        /// It gets fired by default when the dependency properties are created.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="eventArgs"></param>
        private static void OnElementPropertyToDetectChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Every exception is swallowed, so a failing AssessEditBehavior leaves no trace and
            // never reaches the binding that changed the value.
            try
            {
                FrameworkElement FrameworkElement = dependencyObject as FrameworkElement;
                if (FrameworkElement != null)
                {
                    IParameterViewModel ParameterViewModel = FrameworkElement.DataContext as IParameterViewModel;
                    if (ParameterViewModel != null)
                    {
                        lock (lockObject)
                        {
                            // Only the element the user is editing reacts; value changes on
                            // unfocused elements are ignored.
                            if (FrameworkElement.IsKeyboardFocusWithin)   // Only if the focus is within the framework element.
                            {
                                // Elements in Invalid, Unavailable or ReadOnly state are never
                                // asked to reassess their edit behaviour.
                                if (ParameterViewModel.State != ItemState.Invalid
                                    && ParameterViewModel.State != ItemState.DataUnavailable
                                    && ParameterViewModel.State != ItemState.ReadOnly)
                                {
                                    // The command is only checked for null; AssessEditBehavior is
                                    // called directly rather than through the command.
                                    if (ParameterViewModel.AssessEditBehaviorCommand != null)
                                    {
                                        //Forcing it here..for min /max value reset situation
                                        ParameterViewModel.AssessEditBehavior();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
