namespace Velledex.Utilities.Common.ViewModels
{
    /// <summary>
    /// Marks a class as a view model.
    /// </summary>
    public interface IViewModel
    {
    }
}
