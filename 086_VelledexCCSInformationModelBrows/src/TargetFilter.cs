/*
 * Accepts a reference when the type definition of its target node is an instance of the held
 * object type's runtime class or of a subclass. The held instance serves only for its runtime
 * type: an AliasType filter matches TopLevelFgAliasType and VariableAliasType targets.
 */
using System;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.BrowseFiltering
{
    public class TargetFilter : IFilter
    {
        private BaseObjectType _typeDefinition;
        public BaseObjectType TypeDefinition
        {
            get => _typeDefinition; set => _typeDefinition = value;
        }

        public TargetFilter()
        {

        }

        public TargetFilter(BaseObjectType typeDefinition)
        {
            if (typeDefinition == null)
            {
                throw new ArgumentNullException("typeDefinition", "Object type is null");
            }
            TypeDefinition = typeDefinition;
        }

        public bool Validate(ReferenceInfo referenceInfo)
        {
            
            if (referenceInfo == null)
            {
                throw new ArgumentNullException("referenceInfo", "ReferenceInfo is null");
            }
            // A null type definition on the node yields false.
            return TypeDefinition.GetType().IsInstanceOfType(referenceInfo.NodeInfo.TypeDefinition);
        }
    }
}
