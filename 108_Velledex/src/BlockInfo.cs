using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// The block a resource menu node belongs to: whether the menu is a block's (then Item is that block's
/// reference) or the device's own.
/// </summary>
public class BlockInfo
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BlockInfo"/> class.
    /// </summary>
    /// <param name="isReference">True when the menu belongs to the block given by item.</param>
    /// <param name="item">The block's reference; null for the device's own menus.</param>
    public BlockInfo(bool isReference, BlockReference item)
    {
        IsReference = isReference;
        Item = item;
    }

    /// <summary>
    /// True when the menu belongs to the block of Item.
    /// </summary>
    public bool IsReference { get; private set; }

    /// <summary>
    /// The block's reference.
    /// </summary>
    public BlockReference Item { get; private set; }
}
