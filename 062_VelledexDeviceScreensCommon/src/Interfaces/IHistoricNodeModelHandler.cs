namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Node model handler of a historic (read-only) node.
    /// </summary>
    public interface IHistoricNodeModelHandler : INodeModelHandler
    {
    }
}
