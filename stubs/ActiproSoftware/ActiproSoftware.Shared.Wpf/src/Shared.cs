// Stand-in for Actipro's shared WPF types (Actipro is not served here).
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls.Primitives")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Data")]

namespace ActiproSoftware.Windows
{
    /// <summary>The old and new value of a double property that changed.</summary>
    public class DoublePropertyChangedRoutedEventArgs : RoutedEventArgs
    {
        public DoublePropertyChangedRoutedEventArgs(RoutedEvent routedEvent, object source, double oldValue, double newValue)
            : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double OldValue { get; }

        public double NewValue { get; }
    }

    /// <summary>Handles a change of a double property.</summary>
    public delegate void DoublePropertyChangedRoutedEventHandler(object sender, DoublePropertyChangedRoutedEventArgs e);
}

namespace ActiproSoftware.Windows.Controls.Primitives
{
    /// <summary>The namespace of Actipro's shared control primitives (no member is used here).</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace ActiproSoftware.Windows.Data
{
    /// <summary>The namespace of Actipro's data helpers (no member is used here).</summary>
    internal static class NamespaceDoc
    {
    }
}
