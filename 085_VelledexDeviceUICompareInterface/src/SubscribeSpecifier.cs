namespace Velledex.DeviceUI.Compare.Interfaces
{
    /// <summary>
    /// SubscribeSpecifier
    /// </summary>
    public class SubscribeSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribeSpecifier"/> class.
        /// </summary>
        public SubscribeSpecifier()
        {
        }
    }
}
