/*
 * A workspace and data source exposing a destination source and an online source.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Fdi.Core
{
    public interface ITransferConfigWorkspace : IWorkspace, IDataSource
    {
        IDataSource DestinationDatasource { get; }
        IOnlineDataSource OnlineDataSource { get; }
    }
}
