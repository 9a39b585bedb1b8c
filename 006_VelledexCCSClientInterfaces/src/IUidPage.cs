namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A page of a menu: a layout shown as one tab.
    /// </summary>
    public interface IUidPage : IUidLayoutSummary
    {
    }
}
