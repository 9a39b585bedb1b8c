namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Defines the interface of a limit object that is represented within the rendering framework.
    /// </summary>
    public interface ILimitViewModel
    {
        /// <summary>
        /// Starting value of the limit.
        /// </summary>
        double StartValue { get; set; }

        /// <summary>
        /// End value of the limit.
        /// </summary>
        double EndValue { get; set; }

        /// <summary>
        /// Color of the limit region.
        /// </summary>
        uint Background { get; set; }

        /// <summary>
        /// Limit label.
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// Help text on the limit.
        /// </summary>
        string Help { get; set; }

        /// <summary>
        /// Limit vertical axis.
        /// </summary>
        IAxisViewModel VerticalAxis { get; set; }

        /// <summary>
        /// Whether the limit should be visible
        /// </summary>
        bool Visibility { get; set; }
    }
}
