/*
 * Publish result that carries a settable list of relations parameters, plus the inherited publish
 * fields.
 */
namespace Velledex.CCS.Client.Interfaces.Results
{
    public class PublishLeftParameterListResult : PublishModelResult
    {
        public ResultList<IRelationsParameter> RelationsParameterList { get; set; }
    }
}
