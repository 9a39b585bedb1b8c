using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Velledex.DeviceUI.UidRenderer.Common.BalloonPopup
{
    /// <summary>
    /// Custom pop up balloon interface displayed to the mentenance technician. By default this popup appears with the balloon prongs
    /// poiting towards the left, thus impacting the available screen estate to its right.
    /// The popup is re-alligned such that the prongs are presented towards the direction in which better screen estate is available.
    /// </summary>
    public class PopupBalloon: Popup
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the popup.
        /// </summary>
        /// <param name="balloonInfoData">The underlying data to be displayed.</param>
        /// <param name="placementTarget">The UI element that is expected to be the parent of the popup.</param>
        public PopupBalloon(IBalloonInfoData balloonInfoData, UIElement placementTarget)
        {
            // Checked first because OnOpened measures against PlacementTarget and casts it to
            // FrameworkElement.
            if (placementTarget == null)
            {
                throw new ArgumentNullException("placementTarget");
            }

            // The view receives the close callback so its fade storyboards can close this popup
            // once opacity reaches zero.
            this.Child = new PopupBalloonView(balloonInfoData, OnFadeAnimationCompleted);
            // Needed so the transparent corners around the callout paths and the Fade animation
            // render instead of black.
            this.AllowsTransparency = true;
            this.PopupAnimation = PopupAnimation.Fade;
            this.PlacementTarget = placementTarget;
            // Stays open on outside clicks; closing happens only through OnFadeAnimationCompleted.
            this.StaysOpen = true;
            this.Placement = PlacementMode.Bottom;
            // Set last, after Child and PlacementTarget exist, because opening triggers OnOpened,
            // which reads both.
            this.IsOpen = true;     
      }
        #endregion

        #region Overridden methods
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            if (this.PlacementTarget != null)
            {
                var popupView = (PopupBalloonView)this.Child;
                // Offset of the balloon's top-left relative to the target; negative Y means WPF
                // flipped it above the target for lack of room, negative X means it was pushed
                // left.
                var point = this.Child.TranslatePoint(new Point(0, 0), this.PlacementTarget);
                var showBalloonBelowPlacementTarget = true;

                // The prongs point up when the balloon is below its target and down when it is above it.
                if (point.Y < 0)
                {
                    popupView.CallOutUpLeft.Visibility = Visibility.Hidden;
                    popupView.CallOutUpRight.Visibility = Visibility.Hidden;
                    showBalloonBelowPlacementTarget = false;
                }
                else
                {
                    popupView.CallOutBottomLeft.Visibility = Visibility.Hidden;
                    popupView.CallOutBottomRight.Visibility = Visibility.Hidden;
                }

                // ActualWidth is already valid here because the popup has been laid out by the
                // time OnOpened runs.
                var popupWidth = (this.Child as FrameworkElement).ActualWidth;
                var targetWidth = (this.PlacementTarget as FrameworkElement).ActualWidth;
                var changeAlignRightSide = false;

                // Default alignment is "left" i.e. prongs appear on the left.
                // Change alignment based on pop up position and available screen estate.
                if (point.X < 0)
                {
                    changeAlignRightSide = true;
                }

                if (changeAlignRightSide)
                {
                    if (showBalloonBelowPlacementTarget)
                    {
                        popupView.CallOutUpRight.Visibility = Visibility.Visible;
                        // Right margin places the prong under the target's centre. Example: popup
                        // 300, point.X -100, target 80 gives 300 - (100 + 40) = 160.
                        popupView.CallOutUpRight.Margin = new Thickness(0, 0, popupWidth - (Math.Abs(point.X) + (targetWidth / 2)), -1.25);
                        popupView.CallOutUpLeft.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        popupView.CallOutBottomRight.Visibility = Visibility.Visible;
                        popupView.CallOutBottomRight.Margin = new Thickness(0, -1.25, popupWidth - (Math.Abs(point.X) + (targetWidth / 2)), 0);
                        popupView.CallOutBottomLeft.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    if (showBalloonBelowPlacementTarget)
                    {
                        popupView.CallOutUpLeft.Visibility = Visibility.Visible;
                        // Left margin puts the prong at the target's centre. Example: target 80,
                        // point.X 10 gives 40 + 10 = 50.
                        popupView.CallOutUpLeft.Margin = new Thickness((targetWidth / 2) + (point.X), 0, 0, -1.25);
                        popupView.CallOutUpRight.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        popupView.CallOutBottomLeft.Visibility = Visibility.Visible;
                        popupView.CallOutBottomLeft.Margin = new Thickness((targetWidth / 2) + (point.X), -1.25, 0, 0);
                        popupView.CallOutBottomRight.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        #endregion

        #region Private methods


        /// <summary>
        /// Abrupt close of popup from code behind..
        /// </summary>
        private void OnFadeAnimationCompleted()
        {
            // Fires only after the view's fade storyboard finishes, so the close follows the full
            // fade.
            this.IsOpen = false;
        }
        #endregion
    }
}
