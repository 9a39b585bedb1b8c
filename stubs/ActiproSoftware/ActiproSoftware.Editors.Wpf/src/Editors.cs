// Stand-in for ActiproSoftware.Windows.Controls.Editors (Actipro is not served here): the masked
// text box and the numeric and date-time edit boxes as plain WPF controls holding their values;
// an edit box shows its value in an embedded text box and takes the value typed there.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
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
    /// An edit box of a value of type T: the committed Value, shown in the format in an embedded
    /// text box; the value being typed (IntermediateValue); a typed value is committed when the
    /// text box loses the focus (text that is no T is dropped and the value shown again).
    /// </summary>
    public abstract class PartEditBoxBase<T> : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(PartEditBoxBase<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            nameof(Format), typeof(string), typeof(PartEditBoxBase<T>), new PropertyMetadata(null, (d, e) => ((PartEditBoxBase<T>)d).ShowValue()));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(PartEditBoxBase<T>), new PropertyMetadata(false));

        private readonly EmbeddedTextBox textBox = new EmbeddedTextBox();

        /// <summary>The text last shown for the value: text that differs from it was typed.</summary>
        private string shownText = string.Empty;

        protected PartEditBoxBase()
        {
            Focusable = false;
            Content = textBox;
            textBox.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding(nameof(IsReadOnly)) { Source = this });
            textBox.TextChanged += (sender, e) =>
            {
                if (TryParse(textBox.Text, out T typed))
                {
                    IntermediateValue = typed;
                }
            };
            textBox.LostFocus += (sender, e) =>
            {
                if (textBox.Text != shownText && TryParse(textBox.Text, out T typed))
                {
                    Value = typed;
                }

                ShowValue();
            };
        }

        public T Value { get => (T)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }

        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

        /// <summary>The value as typed so far (the committed value until something is typed).</summary>
        public T IntermediateValue { get; set; }

        /// <summary>The parts of the box: here one, the text of the embedded text box.</summary>
        public EditBoxPart[] Parts => new[] { new EditBoxPart(textBox.Text) };

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (PartEditBoxBase<T>)d;
            box.IntermediateValue = (T)e.NewValue;
            box.ShowValue();
        }

        private void ShowValue()
        {
            shownText = (Value as IFormattable)?.ToString(Format, CultureInfo.CurrentCulture) ?? string.Empty;
            textBox.Text = shownText;
        }

        /// <summary>Text as a T (a Nullable of a number or date, in the current culture); empty text is none.</summary>
        private static bool TryParse(string text, out T value)
        {
            value = default(T);
            try
            {
                value = (T)Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException)
            {
                return false;
            }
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
