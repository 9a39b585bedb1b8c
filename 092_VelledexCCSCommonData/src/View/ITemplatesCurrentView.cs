namespace Velledex.CCS.Common.Data.View
{
    /// <summary>
    /// The view kind implemented by TemplatesCurrentView; callers test a view with "is ITemplatesCurrentView".
    /// </summary>
    public interface ITemplatesCurrentView : IView
    {
    }
}
