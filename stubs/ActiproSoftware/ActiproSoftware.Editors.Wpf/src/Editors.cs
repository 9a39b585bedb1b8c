// Stand-in for ActiproSoftware.Windows.Controls.Editors (Actipro is not served here): the masked
// text box and the numeric and date-time edit boxes as plain WPF controls holding their values.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Editors.Primitives;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors.Primitives")]

namespace ActiproSoftware.Windows.Controls.Editors.Primitives
{
    /// <summary>The text box inside an edit box.</summary>
    public class EmbeddedTextBox : TextBox
    {
    }

    /// <summary>A part of an edit box and its text.</summary>
    public class EditBoxPart
    {
        public EditBoxPart(string stringValue)
        {
            StringValue = stringValue;
        }

        public string StringValue { get; }
    }

    /// <summary>
    /// An edit box of a value of type T: the committed Value, the value being typed
    /// (IntermediateValue), and the format the value is shown with.
    /// </summary>
    public abstract class PartEditBoxBase<T> : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(PartEditBoxBase<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            nameof(Format), typeof(string), typeof(PartEditBoxBase<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(PartEditBoxBase<T>), new PropertyMetadata(false));

        public T Value { get => (T)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }

        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

        /// <summary>The value as typed so far (the committed value until something is typed).</summary>
        public T IntermediateValue { get; set; }

        /// <summary>The parts of the box: here one, the value as typed so far.</summary>
        public EditBoxPart[] Parts => new[] { new EditBoxPart(Convert.ToString(IntermediateValue, CultureInfo.CurrentCulture) ?? string.Empty) };

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PartEditBoxBase<T>)d).IntermediateValue = (T)e.NewValue;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Editors
{
    /// <summary>A box for doubles.</summary>
    public class DoubleEditBox : PartEditBoxBase<double?>
    {
    }

    /// <summary>A box for 64-bit integers.</summary>
    public class Int64EditBox : PartEditBoxBase<long?>
    {
    }

    /// <summary>A box for dates and times.</summary>
    public class DateTimeEditBox : PartEditBoxBase<DateTime?>
    {
    }

    /// <summary>
    /// A text box whose text must match its mask (a regular expression); text that does not is
    /// marked invalid.
    /// </summary>
    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            nameof(Mask), typeof(string), typeof(MaskedTextBox), new PropertyMetadata(null, (d, e) => ((MaskedTextBox)d).Validate()));

        public static readonly DependencyProperty IsTextValidProperty = DependencyProperty.Register(
            nameof(IsTextValid), typeof(bool), typeof(MaskedTextBox), new PropertyMetadata(true));

        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }

        public bool IsTextValid { get => (bool)GetValue(IsTextValidProperty); private set => SetValue(IsTextValidProperty, value); }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Validate();
        }

        private void Validate()
        {
            IsTextValid = string.IsNullOrEmpty(Mask) || Regex.IsMatch(Text ?? string.Empty, "^(" + Mask + ")$", RegexOptions.None, TimeSpan.FromSeconds(1));
        }
    }
}
