/*
 * Groups parameter node identifiers in one relation; the given sequence is stored uncopied and
 * unchecked.
 */
namespace Velledex.CCS.InformationModel.Data
{
    using System.Collections.Generic;

    public class WriteAsOneRelation
    {
        public WriteAsOneRelation(IEnumerable<NodeId> parameterNodeIds)
        {
            this.ParameterNodeIds = parameterNodeIds;
        }

        public IEnumerable<NodeId> ParameterNodeIds { get; private set; }
    }
}
