namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A dialog: a layout shown as a modal window.
    /// </summary>
    public interface IUidDialog : IUidLayoutSummary
    {
    }
}
