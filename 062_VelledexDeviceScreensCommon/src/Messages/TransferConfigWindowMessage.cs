using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Messages
{
    /// <summary>
    /// Launch <c>ATG.View.Common.ATG.Populator.WindowView</c>
    /// </summary>
    public class TransferConfigWindowMessage : CommonWindowMessage
    {
        /// <summary>
        /// Set this for online transfer configuration
        /// </summary>
        public IView View { get; set; }
    }
}
