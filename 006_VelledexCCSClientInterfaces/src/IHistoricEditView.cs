namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A historic record of a device's configuration opened for editing; created from a HistoricSpecifier.
    /// </summary>
    public interface IHistoricEditView : IView
    {
    }
}
