namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Interface containing balloon information.
    /// </summary>
    public interface IBalloonInfoData
    {
        /// <summary>
        /// Title/Header for the Balloon information.
        /// </summary>
        string BalloonTitle { get; set; }

        /// <summary>
        /// Balloon content
        /// </summary>
        string BalloonMessage { get; set; }
    }
}
