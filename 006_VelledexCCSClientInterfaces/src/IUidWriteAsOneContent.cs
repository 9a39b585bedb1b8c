/*
 * Content whose only data is a list of UID parameters.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;
    public interface IUidWriteAsOneContent : IUidContent
    {
        ResultList<IUidParameter> GetParameterList();
    }
}
