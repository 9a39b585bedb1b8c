using Velledex.DeviceUI.UidRenderer.Interfaces;

using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velledex.DeviceUI.UidRenderer.Common.BalloonPopup
{
    /// <summary>
    /// Encapsulates information to be displayed to a maintenance technician.
    /// </summary>
    public class BalloonInfoData : IBalloonInfoData, INotifyPropertyChanged
    {
        #region Private fields && Constructors

        private string _balloonTitle;
        private string _balloonMessage;

        #endregion

        #region IBalloonInfoData

        /// <summary>
        /// Gets/Sets the title for the balloon pop up.
        /// </summary>
        public string BalloonTitle
        {
            get { return _balloonTitle; }

            set
            {
                _balloonTitle = value;
                // CallerMemberName supplies "BalloonTitle", so the bound TextBlock in
                // PopupBalloonView refreshes when the title is replaced.
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets/Sets the message for the balloon pop up.
        /// </summary>
        public string BalloonMessage
        {
            get { return _balloonMessage; }

            set
            {
                _balloonMessage = value;
                // Raises even when the new message equals the old one, so every assignment
                // repaints the bound text.
                this.OnPropertyChanged();
            }
        }

        
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event notified with changes to object properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event notified with changes to object properties.
        /// </summary>
        /// <param name="propertyName">Name of changed property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Null-conditional invoke: with no binding attached there is no subscriber and nothing
            // happens.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
