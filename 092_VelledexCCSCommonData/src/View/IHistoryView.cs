namespace Velledex.CCS.Common.Data.View
{
    /// <summary>
    /// The view kind implemented by HistoryView; callers test a view with "is IHistoryView".
    /// </summary>
    public interface IHistoryView : IView
    {
    }
}
