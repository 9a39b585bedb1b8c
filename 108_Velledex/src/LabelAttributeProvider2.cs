using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

//
// Summary:
// Provides the label attribute for the given configuration reference node in the Fdi information model.
public class LabelAttributeProvider2 : ConfigurationAttributeProvider
{
   //
   // Summary:
   // Initializes a new instance of the LabelAttributeProvider2
   // class.
   //
   // Parameters:
   // publishHandlerFactory:
   // publishHandlerFactory is an instance used to publish the values of the provided attributes.
   // logger:
   // logger is an instance used to log information.
   public LabelAttributeProvider2(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
      : base(publishHandlerFactory, logger)
   {
      // Both maps hold only the label entry, so they must stay inverse to each other; adding a
      // name to one without the other breaks the round trip between text name and identifier.
      StringToEnumAttributeMapping = new Dictionary<string, AttributeNameEnum>();
      StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
      EnumToStringAttributeMapping = new Dictionary<AttributeNameEnum, string>
      {
         { AttributeNameEnum.Label, "Label" }
      };
   }
}
