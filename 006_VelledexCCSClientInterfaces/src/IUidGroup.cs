namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A group: a layout shown as a framed part of its page or window.
    /// </summary>
    public interface IUidGroup : IUidLayoutSummary
    {
    }
}
