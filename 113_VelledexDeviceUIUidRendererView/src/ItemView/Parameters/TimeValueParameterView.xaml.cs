/*
 * Handles hour-first time entry in DateTimeEditBox controls so that an hour typed as zero does not
 * end up as 12. On focus, the box's value is saved as formatted text, and each key release
 * captures the raw typed text. When focus is lost, both texts are reduced to an hour number. If
 * the box now holds hour 12 while the typed hour was 0, the earlier hour is restored. The focus
 * and key handlers act only on formats that start with "%h" or "hh" in any case.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Editors.Primitives;
using ActiproSoftware.Windows.Controls.Primitives;
using SciChart.Charting.Common.Extensions;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Parameters
{
    /// <summary>
    /// Interaction logic for TimeValueParameterView.xaml
    /// </summary>
    public partial class TimeValueParameterView : UserControl
    {
        /// <summary>
        /// Formatted text of the value when focus arrived or was last lost; it is held per view,
        /// not per edit box.
        /// </summary>
        private string _previousText = string.Empty;
        /// <summary>
        /// Raw text typed last, read from the embedded text box on each key release.
        /// </summary>
        private string _currentText = string.Empty;

        public TimeValueParameterView()
        {
            this.InitializeComponent();
        }

        private void DateTimeEditBox4_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (sender is DateTimeEditBox dateTimeEditBox)
            {
                if (dateTimeEditBox.Format.ToLower().StartsWith("%h") 
                    || dateTimeEditBox.Format.ToLower().StartsWith("hh"))
                {
                    var textBox = dateTimeEditBox.FindVisualChild<EmbeddedTextBox>();
                    _currentText = textBox.Text;
                }
            }
        }

        private void DateTimeEditBox4_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is DateTimeEditBox dateTimeEditBox)
            {
                int previousHours = 0, currentHours = 0;

                // The hour comes from a full time parse first and then from a bare number; if both
                // fail, previousHours stays 0.
                if (System.DateTime.TryParse(_previousText, out var previousValue))
                {
                    previousHours = previousValue.Hour;
                }
                else
                {
                    int.TryParse(_previousText, out previousHours);
                }

                // A bare number such as "0" fails the time parse and is read as an integer, which
                // is 0 if that also fails; text like "00:30" is split on the culture's time
                // separator, and its first part (empty means 0) becomes the hour.
                if (!System.DateTime.TryParse(_currentText, out _))
                {
                    int.TryParse(_currentText, out currentHours);
                }
                else
                {
                    // case valid time entry
                    var timeSeparator = System.Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator);
                    var timeList = _currentText.Split(timeSeparator);

                    var o = string.IsNullOrEmpty(timeList[0]) ? "0" : timeList[0];
                    currentHours = System.Convert.ToInt16(o);
                }

                if (dateTimeEditBox.Format.ToLower().StartsWith("hh")
                    || dateTimeEditBox.Format.ToLower().StartsWith("%h"))
                {
                    var intermediateValue = System.Convert.ToDateTime(dateTimeEditBox.IntermediateValue);

                    // an hour entered as zero is shown as 12, so revert to the previous hour
                    if (intermediateValue.Hour == 12 && currentHours == 0)
                    {
                        // Date, minute and second are taken from Value and only the hour is
                        // replaced; for example, previous "09:30", typed "00:30" and intermediate
                        // 12:30 give 09:30.
                        var minutes = System.Convert.ToDateTime(dateTimeEditBox.Value);
                        dateTimeEditBox.Value = new DateTime(minutes.Year, minutes.Month, minutes.Day, previousHours, minutes.Minute, minutes.Second);
                    }
                }

                // Saved on every focus loss whatever the format, so the next correction compares
                // against this value.
                var currentValue = System.Convert.ToDateTime(dateTimeEditBox.IntermediateValue);
                _previousText = currentValue.ToString(dateTimeEditBox.Format);
            }
        }

        private void DateTimeEditBox4_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The cast throws if the sender is not a DateTimeEditBox; only a null sender makes the
            // check below false.
            var dateTimeEditBox = (DateTimeEditBox)sender;
            if (dateTimeEditBox != null)
            {
                if (dateTimeEditBox.Format.ToLower().StartsWith("%h") 
                    || dateTimeEditBox.Format.ToLower().StartsWith("hh"))
                {
                    var previousValue = System.Convert.ToDateTime(dateTimeEditBox.IntermediateValue);
                    _previousText = previousValue.ToString(dateTimeEditBox.Format);
                }
            }
        }
    }
}
