/*
 * Holds three Type values for a kind of node, fixed at construction through private setters.
 */
using System;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    public class NodeType
    {
        public Type ParamTypeDifinitionType { get; private set; }
        public Type ParamNodeType { get; private set; }
        public Type BaseReferenceType { get; private set; }

        /// <summary>
        /// Stores the three arguments as given without checking them, so any of them may be null.
        /// </summary>
        public NodeType(Type paramTypeDifinitionType, Type paramNodeType, Type baseReferenceType)
        {
            ParamTypeDifinitionType = paramTypeDifinitionType;
            ParamNodeType = paramNodeType;
            BaseReferenceType = baseReferenceType;
        }
    }
}
