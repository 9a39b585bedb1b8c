namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// How an item is brought up to date when its container's content is published again, and the
    /// item's tooltip.
    /// </summary>
    public abstract partial class ItemViewModel
    {
        /// <summary>How the item is updated when its container's content is published again.</summary>
        public StateUpdateStrategy StateUpdateStrategy { get; set; }

        /// <summary>Set once an item updated <see cref="StateUpdateStrategy.OneTime"/> has been updated.</summary>
        public bool IsUpdateOneTimeCompleted { get; set; }

        /// <summary>The item's tooltip text (errors of the last update are added to it).</summary>
        public string Tooltip { get; set; }
    }
}
