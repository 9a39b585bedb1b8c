namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A column break between the items of a layout: the next item starts a new column.
    /// </summary>
    public interface IUidColumnBreak : IUidBase
    {
    }
}
