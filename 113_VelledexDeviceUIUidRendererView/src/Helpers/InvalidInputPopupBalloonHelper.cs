/*
 * Shows a balloon popup on an element when its attached IsValueValid property changes to false
 * while the element's IParameterViewModel holds a non-null Value reported as not valid. The popup
 * uses the view model's balloon data and is anchored to the element, after which the view model is
 * told the value is valid again.
 */
using System;
using System.Windows;
using Velledex.DeviceUI.UidRenderer.Common.BalloonPopup;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Defines the <see cref="InvalidInputPopupBalloonHelper" />.
    /// </summary>
    public class InvalidInputPopupBalloonHelper
    {
        /// <summary>
        /// Defines the IsValueValidProperty.
        /// </summary>
        public static DependencyProperty IsValueValidProperty
            = DependencyProperty.RegisterAttached(
                "IsValueValid",
                typeof(bool),
                typeof(InvalidInputPopupBalloonHelper),
                new PropertyMetadata(OnIsValueValidChanged));

        /// <summary>
        /// The SetIsValueValid.
        /// </summary>
        /// <param name="d">The d<see cref="DependencyObject"/>.</param>
        /// <param name="m">The m<see cref="bool"/>.</param>
        public static void SetIsValueValid(DependencyObject d, bool m)
        {
            // The change callback only runs when the stored value differs from the previous one,
            // so repeated false values raise no further popups.
            d.SetValue(IsValueValidProperty, m);
        }

        /// <summary>
        /// The OnIsValueValidChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="DependencyObject"/>.</param>
        /// <param name="e">The e<see cref="DependencyPropertyChangedEventArgs"/>.</param>
        private static void OnIsValueValidChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.NewValue == DependencyProperty.UnsetValue)
                {
                    return;
                }

                // Only a change to false is acted on; true needs no message.
                if ((bool)e.NewValue)
                {
                    return;
                }

                if (!(sender is FrameworkElement element))
                {
                    return;
                }

                if (!(element.DataContext is IParameterViewModel dataGridViewModel))
                {
                    return;
                }

                // The view model's own Value decides; a null or valid Value shows nothing, even if
                // the attached property is false.
                if (dataGridViewModel.Value == null || dataGridViewModel.Value.IsValid)
                {
                    return;
                }

                ShowPopup(dataGridViewModel.PopupBalloonInfoData, element);
                // This runs after the popup is shown; if ShowPopup throws, the catch skips it.
                dataGridViewModel.SetValueValidity(true);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// The ShowPopup.
        /// </summary>
        /// <param name="balloonInfoData">The balloonInfoData<see cref="IBalloonInfoData"/>.</param>
        /// <param name="element">The element<see cref="UIElement"/>.</param>
        private static void ShowPopup(IBalloonInfoData balloonInfoData, UIElement element)
        {
            // The PopupBalloon is created only for its constructor's effects; no reference to it
            // is kept.
            new PopupBalloon(balloonInfoData, element);
        }
    }
}
