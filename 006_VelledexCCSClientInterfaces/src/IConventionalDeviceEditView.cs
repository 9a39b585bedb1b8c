namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// The edit view of a conventional device; created from a ConventionalDeviceSpecifier.
    /// </summary>
    public interface IConventionalDeviceEditView : IView
    {
    }
}
