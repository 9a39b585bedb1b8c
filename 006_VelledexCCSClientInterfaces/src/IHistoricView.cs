namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A historic record of a device's configuration, opened read-only; created from a HistoricSpecifier.
    /// </summary>
    public interface IHistoricView : IView
    {
    }
}
