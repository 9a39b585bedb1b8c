/*
 * Hands out a LayoutInformationBase that serves as a data source.
 */
using Velledex.CCS.Client.Implementation;

public interface IDataSourceProvider
{
    LayoutInformationBase GetDataSource();
}
