/*
 * Registers the two enumerated-item attributes with the base mapper in both directions, from
 * string name to AttributeNameEnum and back. The external name "EnumeratedItemValue" corresponds
 * to AttributeNameEnum.EnumeratedItem, not to a member with the same name. The two dictionaries
 * must therefore be kept in step so that a name survives the round trip.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Framework.Core;

public class EnumeratedItemMappingProvider : AttributeMapperBase
{
   public EnumeratedItemMappingProvider(IPublishHandlerFactory factory, Velledex.CCS.Common.Logging.Interfaces.ILogger logger) : base(factory, logger)
   {
      this.StringToEnumAttributeMapping.Add("EnumeratedItemSet", AttributeNameEnum.EnumeratedItemSet);
      this.StringToEnumAttributeMapping.Add("EnumeratedItemValue", AttributeNameEnum.EnumeratedItem);
      this.EnumToStringAttributeMapping.Add(AttributeNameEnum.EnumeratedItemSet, "EnumeratedItemSet");
      this.EnumToStringAttributeMapping.Add(AttributeNameEnum.EnumeratedItem, "EnumeratedItemValue");
   }
}
