/*
 * Publish result that carries one IUidBase link value, plus the inherited publish fields.
 */
namespace Velledex.CCS.Client.Interfaces.Results
{
    public class PublishLinkResult : PublishModelResult
    {
        public IUidBase LinkValue { get; set; }
    }
}
