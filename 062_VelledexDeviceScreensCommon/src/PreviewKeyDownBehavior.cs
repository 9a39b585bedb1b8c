/*
 * Attaches to a UIElement and forwards each PreviewKeyDown to a bindable ICommand, passing the
 * pressed Key as the command parameter; nothing happens while Command is null.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Velledex.DeviceScreens.Common
{
    public class PreviewKeyDownBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(PreviewKeyDownBehavior));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            base.OnAttached();
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Command != null)
            {
                // With Alt held WPF reports Key.System and puts the real key in SystemKey, so
                // Alt+F4 executes the command with Key.F4.
                Key keyToUse = (e.Key == Key.System) ? e.SystemKey : e.Key;
                Command.Execute(keyToUse);
                return;
            }
            return;
        }
    }
}
