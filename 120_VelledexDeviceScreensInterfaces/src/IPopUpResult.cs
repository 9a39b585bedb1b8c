namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// OPen RD pop up result
    /// </summary>
    public interface IPopUpResult
    {
        /// <summary>
        /// Gets or sets the interaction result.
        /// Tells if the user clicked on Yes,no,cancel button in pop up.
        /// </summary>
        UserInteractionResult InteractionResult
        {
            // None is the default value, so a result nobody set reads as no button pressed.
            get;
            set;
        }
    }
}
