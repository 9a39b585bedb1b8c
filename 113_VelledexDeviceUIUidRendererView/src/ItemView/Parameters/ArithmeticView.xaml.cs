using System;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Editors.Primitives;
using ActiproSoftware.Windows.Controls.Primitives;
using Velledex.CCS.Common.Logging.Interfaces;   
using SciChart.Charting.Common.Extensions;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Parameters
{
    /// <summary>
    /// Interaction logic for ArithmeticView.xaml
    /// </summary>
    public partial class ArithmeticView
    {
        ArithmeticParameterViewModel _arithmeticVm;

        public ArithmeticView()
        {
            InitializeComponent();
        }

        private void ViewUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context leaves the field null, which later makes the key handler skip
            // the width and precision check.
            _arithmeticVm = DataContext as ArithmeticParameterViewModel;

            if (_arithmeticVm != null)
            {
                // This passes the new data context value cast to bool, so it throws when the new
                // value is not a bool.
                _arithmeticVm.IsKeyboardFocusWithin = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Manually handle key input.
        /// We don't want to allow editboxes to increase number of digits input.
        /// </summary>
        /// <param name="sender">The target</param>
        /// <param name="e">Key event arguments</param>
        private void DoubleEditBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            string input;
            double? value;
            EmbeddedTextBox textBox;
            try
            {
                // Only double edit boxes are expected here
                if (!(sender is DoubleEditBox)) e.Handled = true;
                var editBox = (DoubleEditBox)sender;
                if (editBox == null) return;

                // Don't let shifted keys be typed
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = true;
                    return;
                }

                // Don't let letters or the space bar be typed
                if ((e.Key >= Key.A && e.Key <= Key.Z) || e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }

                // Keeps only the last character of the key name, e.g. D7 and NumPad7 both give
                // "7".
                input = e.Key.ToString().Substring(e.Key.ToString().Length - 1, 1);

                // Both the period key and the numpad decimal key input a decimal point
                if (e.Key == Key.OemPeriod || e.Key == Key.Decimal) input = ".";

                // Understand numpad subtract for negative values
                if (e.Key == Key.OemMinus || e.Key == Key.Subtract) input = "-";

                // Only digits go on to the regex check; an allowed "." or "-" returns earlier
                // without it.
                bool isDigit = (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);

                // Anything else than digits, decimal point and hyphen is not allowed
                if (!isDigit && input != "." && input != "-")
                {
                    e.Handled = true;
                    return;
                }

                value = editBox.Value;

                // Don't allow input if already contains a period (decimal point)
                if (value.ToString().Contains(".") && (e.Key == Key.OemPeriod || e.Key == Key.Decimal))
                {
                    e.Handled = true;
                    return;
                }

                // Don't allow input if already contains a hyphen
                if (value.ToString().Contains("-") && input == "-")
                {
                    e.Handled = true;
                    return;
                }

                if (!isDigit || _arithmeticVm == null) return;

                textBox = editBox.FindVisualChild<EmbeddedTextBox>();
                // Builds the text as it would be after the keystroke, by replacing any selection
                // with the digit at the caret, so the pattern tests the result rather than the key alone.
                var newText = editBox.Parts[0].StringValue.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, input);
                int keyPrecision;
                // A number in the edit mask format takes priority; the mask parts precision is
                // used only when none can be parsed.
                if (!int.TryParse(_arithmeticVm.FormatMaskHelper.ExtractNumberFromFormatPart(_arithmeticVm.EditMaskFormat), out keyPrecision)) keyPrecision = _arithmeticVm.FormatMaskParts.MaskPrecision;

                int keyPrecisionLength = _arithmeticVm.FormatMaskParts.MaskWidth;

                if (!(Regex.IsMatch(newText, RegexPatternText(keyPrecision, keyPrecisionLength)))) //Restrict inputs
                {
                    e.Handled = true;
                }
            }
            catch (Exception exception)
            {
                var paramLogEntry = new ParameterLogEntry(string.Format("DoubleEditBox_OnKeyDown: exception encountered. Exception: {0}", exception), TraceEventType.Error);
                UidRendererServiceLocator.Instance.Logger.Log(paramLogEntry);
            }
        }
        #region Arithmetic KeyInput Text Model - Get Model for Regx
        private string RegexPatternText(int precision, int maskWidth)
        {

            var separator = Convert.ToChar(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            // Matches an optional minus, then up to maskWidth digits, optionally followed by the
            // culture's decimal separator and up to precision digits. A leading separator with no
            // integer digits is also allowed. For example, with width 3 and precision 2, "-123.45"
            // and ".5" match but "1234" does not.
            return string.Format(@"^-?([0-9]{{0,{0}}}|([0-9]{{0,{1}}}\{2})|([0-9]{{0,{3}}}\{4}[0-9]{{0,{5}}})|(\{6}[0-9]{{0,{7}}}))$", maskWidth, maskWidth, separator, maskWidth, separator, precision, separator, precision);
        }
        #endregion
    }
}
