/*
 * Handles attributes whose wrapper value needs no enum translation, passing each value through as
 * received. The constructor registers a long list of attribute names, covering labels, help text,
 * actions, refresh relations, value limits and more, and AttributeNames reports all of them. There
 * is no lookup table here, so unlike the enum-mapping resolvers it never throws for an unknown
 * value.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class NonEnumerableAttributeValueResolver : IAttributeValueResolver
    {
        private IEnumerable<AttributeNameEnum> attributeNames;

        public IEnumerable<AttributeNameEnum> AttributeNames
        {
            get
            {
                return attributeNames;
            }

            private set
            {
                attributeNames = value;
            }
        }

        public NonEnumerableAttributeValueResolver()
        {
            // Listing an attribute here means its wrapper value is handed on unchanged. The value
            // must therefore already be in the form the configuration side expects, and an
            // attribute that needs conversion to a configuration enum needs a mapping resolver
            // instead.
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.Autocollect,
                AttributeNameEnum.Block,
                AttributeNameEnum.Child,
                AttributeNameEnum.ChildCount,
                AttributeNameEnum.DefaultValue,
                AttributeNameEnum.DisplayFormat,
                AttributeNameEnum.EditFormat,
                AttributeNameEnum.Emphasis,
                AttributeNameEnum.EnumeratedItemSet,
                AttributeNameEnum.Help,
                AttributeNameEnum.Label,
                AttributeNameEnum.MaxValue,
                AttributeNameEnum.MinValue,
                AttributeNameEnum.Options,
                AttributeNameEnum.PostEditAction,
                AttributeNameEnum.PostEditActionCount,
                AttributeNameEnum.PostReadAction,
                AttributeNameEnum.PostReadActionCount,
                AttributeNameEnum.PreEditAction,
                AttributeNameEnum.PreEditActionCount,
                AttributeNameEnum.RefreshActions,
                AttributeNameEnum.RefreshItems,
                AttributeNameEnum.RefreshRelationCount,
                AttributeNameEnum.RelationRefreshlist,
                AttributeNameEnum.ScalingFactor,
                AttributeNameEnum.VariableSize,
                AttributeNameEnum.Validity,
                AttributeNameEnum.TypeDefinition,
                AttributeNameEnum.Value,
                AttributeNameEnum.HandlingActions,
                AttributeNameEnum.ConstantUnits,
                AttributeNameEnum.Definition,
                AttributeNameEnum.Uuid
            };

        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            // Returns the same reference it was given, with no cast or check, so null and values
            // of any type pass straight through.
            return eddWrapperAttributeValue;
        }
    }
}
