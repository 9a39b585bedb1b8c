using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Interface to manage secured password data for PasswordBox content.
    /// </summary> 
    public static class PasswordHelper
    {
        /// <summary>
        /// Bindable mirror of PasswordBox.Password, which is not a dependency property and so
        /// cannot be bound directly.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper), new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, Attach));

        /// <summary>
        /// Guard flag set while PasswordChanged writes back into Password, so the change callback
        /// does not reassign the box and move the caret.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordHelper));

        /// <summary>
        /// Sets the data to secure content.
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="value"></param>
        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        /// <summary>
        /// Retrieve flag value on focusing the content.
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        /// <summary>
        /// Retrieve decsecured data .
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        /// <summary>
        /// Sets the decsecured data.
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="value"></param>
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        /// <summary>
        /// Sets the updating flag value to update the value to binding variable.
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="value"></param>
        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        /// <summary>
        /// Property changed implementation for secured data to update the decsecured data to the respective binding variable.
        /// </summary>
        /// <param name="d">source</param>
        /// <param name="e">event arguments</param>
        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = d as PasswordBox;

            if (passwordBox == null) return;

            // Unhooked around the assignment so setting Password from the binding does not raise
            // PasswordChanged and notify the view model of a change the user did not make.
            passwordBox.PasswordChanged -= PasswordChanged;

            if (GetIsUpdating(passwordBox) == false)
                passwordBox.Password = (string)e.NewValue;

            // Re-subscribing here also hooks the box even if Attach was never set, once a Password
            // value arrives; the preceding removal keeps it to a single subscription.
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as PasswordBox;

            if (passwordBox == null)
                return;

            // Setting Attach to false removes the PasswordChanged handler; the PreviewTextInput
            // handler added on true is never removed.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }
            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
                passwordBox.PreviewTextInput += passwordBox_PreviewTextInput;
            }
        }

        private static void passwordBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            
        }

        /// <summary>
        /// Value changed and attach flag enabled, secure the decsecured data and sets to update flag.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            IParameterViewModel viewmodel = null;
            var passwordBox = sender as PasswordBox;
            // Order matters: the flag must be true while SetPassword runs so
            // OnPasswordPropertyChanged skips writing back, then cleared so later source changes
            // reach the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);

            var element = sender as FrameworkElement;

            if(element != null)
            {
                viewmodel = element.DataContext as IParameterViewModel;
            }

            // Runs on every change, including the programmatic one from the binding when the box
            // was hooked only through Attach.
            if (viewmodel?.AssessEditBehaviorCommand != null)
            {
                viewmodel.AssessEditBehaviorCommand.Execute(null);
            }
        }
    }
}
