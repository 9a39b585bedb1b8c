/*
 * Publish result that carries one relations parameter result, plus the inherited publish fields.
 */
namespace Velledex.CCS.Client.Interfaces.Results
{
    public class PublishLeftParameterResult : PublishModelResult
    {
        public SingleResult<IRelationsParameter> RelationsParameter { get; set; }
    }
}
