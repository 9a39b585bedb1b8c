/*
 * Executes the bound Command with the released Key on each PreviewKeyUp of the attached UIElement,
 * without a CanExecute check and without marking the event handled.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velledex.DeviceScreens.Common
{
    public class PreviewKeyUpBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(PreviewKeyUpBehavior));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyUp += OnPreviewKeyUp;
            base.OnAttached();
        }

        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (Command != null)
            {
                // Key.System means Alt was involved, so the actual key is read from SystemKey
                // instead.
                Key keyToUse = (e.Key == Key.System) ? e.SystemKey : e.Key;
                Command.Execute(keyToUse);
                return;
            }
        }
    }
}
