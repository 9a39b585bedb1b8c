/*
 * Pairs a node identifier with a variable type; the constructor sets both once, and private
 * setters keep outside code from changing them.
 */
namespace Velledex.CCS.InformationModel.Data.UidModels
{
    using Velledex.CCS.Common.Data;

    public class Variable : IXyValue
    {
        public Variable(NodeId nodeId, VariableTypeEnum variableType)
        {
            this.NodeId = nodeId;
            VariableType = variableType;
        }

        public VariableTypeEnum VariableType { get; private set; }

        public NodeId NodeId { get; private set; }
    }
}
