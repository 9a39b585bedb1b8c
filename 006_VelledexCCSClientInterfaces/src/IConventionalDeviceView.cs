namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// The read-only view of a conventional device; created from a ConventionalDeviceSpecifier.
    /// </summary>
    public interface IConventionalDeviceView : IView
    {
    }
}
