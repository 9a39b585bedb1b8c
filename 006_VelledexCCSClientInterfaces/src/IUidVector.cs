/*
 * A grid vector: a heading and an untyped list of values.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidVector : IUidBase
    {
        SingleResult<string> GetHeading();
        ResultList<object> GetValueList();
    }
}
