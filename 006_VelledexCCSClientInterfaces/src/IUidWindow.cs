namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A window: a layout shown in a window of its own.
    /// </summary>
    public interface IUidWindow : IUidLayoutSummary
    {
    }
}
