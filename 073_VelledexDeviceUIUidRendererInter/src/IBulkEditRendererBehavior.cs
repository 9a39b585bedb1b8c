namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Adds control over whether transfer checkboxes are shown, on top of the base renderer
    /// behaviour.
    /// </summary>
    public interface IBulkEditRendererBehavior : IRendererBehavior
    {
        //flag indicates the visibility and disablitly of transfer check buttons
        //the main usage of this flag is to set the visibity of transfer buttons on level where no wrapping of transfer check bos
        bool ShouldShowCanTransferButtons { get; }
    }
}
