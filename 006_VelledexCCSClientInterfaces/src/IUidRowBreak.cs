namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A row break between the items of a layout: the next item starts a new row.
    /// </summary>
    public interface IUidRowBreak : IUidBase
    {
    }
}
