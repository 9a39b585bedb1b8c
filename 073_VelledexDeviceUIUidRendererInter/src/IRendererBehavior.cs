namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This interface defines the renderer behavior, used to control the main functions of the
    /// renderer regardless of the item view model type.
    /// </summary>
    public interface IRendererBehavior
    {
        /// <summary>
        /// When true, input outside the allowed range is accepted.
        /// </summary>
        bool ShouldAllowValueOutOfRangeInputs { get; set; }

        /// <summary>
        /// Controls whether user methods may be run.
        /// </summary>
        bool ShouldAllowUserMethodsToRun { get; set; }

        /// <summary>
        /// Read only; only the implementation decides whether UIPs may run.
        /// </summary>
        bool ShouldAllowUipsToRun { get; }

        /// <summary>
        /// Whether a chart source reads its parameters and axis limits again when its data is
        /// initialized.
        /// </summary>
        bool RefreshChartOnInitData { get; set; }
    }
}
