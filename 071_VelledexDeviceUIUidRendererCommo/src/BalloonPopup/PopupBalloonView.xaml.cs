using System;
using System.Windows;
using System.Windows.Controls;

using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.BalloonPopup
{
    /// <summary>
    /// The underlying view object that is visualized while the balloon pop up is visible.
    /// </summary>
    public partial class PopupBalloonView : UserControl
    {
        #region Public members
        /// <summary>
        /// The pop up is expected to close after a fade-out animation is played. The callback will notify when this animation completes.
        /// </summary>
        public Action PopupCallback;


        /// <summary>
        /// Creates a new instance of the view.
        /// </summary>
        /// <param name="balloonInfoData">The data to be displayed.</param>
        /// <param name="popupCallback">Callback invoked when the fade-out animation completes.</param>
        public PopupBalloonView(IBalloonInfoData balloonInfoData, Action popupCallback)
        {
            this.InitializeComponent();
            // Stored before anything can complete; the Loaded storyboard only ends five seconds
            // plus one second later.
            this.PopupCallback = popupCallback;
            this.DataContext = balloonInfoData;
        }

        #endregion

        #region Private members
        /// <summary>
        /// Animation complaition handler
        /// </summary>
        private void OnFadeAnimationCompleted(object sender, EventArgs e)
        {
            // Both fade storyboards call here; while the pointer is over the balloon it stays
            // open, since MouseEnter stops the storyboards and MouseLeave restarts a shorter fade.
            if (!this.IsMouseOver)
            {
                this.PopupCallback?.Invoke();                
            }
        }
        #endregion
    }
}
