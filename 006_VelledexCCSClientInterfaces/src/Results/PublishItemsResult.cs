/*
 * Publish result that carries a settable ResultList of IUidBase items, plus the inherited publish
 * fields.
 */
namespace Velledex.CCS.Client.Interfaces.Results
{
    public class PublishItemsResult : PublishModelResult
    {
        public ResultList<IUidBase> Items { get; set; }
    }
}
