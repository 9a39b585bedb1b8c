/*
 * Adds an AutoTooltip attached property for TextBlocks that show the full text as a tooltip when
 * it does not fit. Setting it true on a TextBlock that uses CharacterEllipsis trimming subscribes
 * a SizeChanged handler, and setting it false unsubscribes it. On each resize, the text is
 * measured in the block's own font and DPI. If it is wider than the rendered width, the text
 * becomes the tooltip.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public class TextBlockHelper
    {
        /// <summary>
        /// Defaults to false, so the callback runs only when a value actually changes.
        /// </summary>
        public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached("AutoTooltip", typeof(bool), typeof(TextBlockHelper), new PropertyMetadata(false, OnAutoTooltipPropertyChanged));

        public static bool GetAutoTooltip(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoTooltipProperty);
        }

        public static void SetAutoTooltip(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoTooltipProperty, value);
        }
        private static void OnAutoTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBlock textblock)
            {
                if (textblock != null)
                {
                    if ((bool)e.NewValue)
                    {
                        // Trimming is checked only when the property turns true, so setting
                        // CharacterEllipsis later never subscribes the handler.
                        if (textblock.TextTrimming == TextTrimming.CharacterEllipsis)
                            textblock.SizeChanged += OnTextBlockSizeChanged;
                    }
                    else
                    {
                        // Removing a handler that was never added leaves the event unchanged.
                        textblock.SizeChanged -= OnTextBlockSizeChanged;
                    }
                }

            }
        }

        private static void OnTextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ComputeAutoTooltip(sender as TextBlock);
        }

        private static void ComputeAutoTooltip(TextBlock textBlock)
        {
            try
            {
                Typeface typeface = null;
                if (textBlock != null)
                {
                    // Forces layout first so that ActualWidth reflects the current size before it
                    // is compared.
                    textBlock.UpdateLayout();
                    typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
                    FormattedText formattedText = new FormattedText(textBlock.Text, System.Threading.Thread.CurrentThread.CurrentCulture, textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
                    // For example, text measuring 120 in a block 100 wide gets a tooltip. Nothing
                    // here clears the tooltip when the text later fits.
                    if (formattedText.Width - textBlock.ActualWidth > 0.0)
                    {
                        ToolTipService.SetToolTip(textBlock, textBlock.Text);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from layout or measuring is logged through the service locator and
                // not rethrown.
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("TextBlockHelper:ComputeAutoTooltip. Unable to call Updatelayout due to error in Textbox", TraceEventType.Error));
            }
        }
    }
}
