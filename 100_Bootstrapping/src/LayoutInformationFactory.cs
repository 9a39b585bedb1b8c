/*
 * Hands out a new UidLayoutInformation as the data source on every call.
 */
using Velledex.CCS.Client.Implementation;

public class LayoutInformationFactory : IDataSourceProvider
{
    public LayoutInformationBase GetDataSource()
    {
        return new UidLayoutInformation();
    }
}
