/*
 * Registers the DisplayFormat and EditFormat attributes in the two mapping tables inherited from
 * AttributeMapperBase, adding no other behavior.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Handles reading of the display and edit format attributes.
/// </summary>
public class FormatAttributeProvider : AttributeMapperBase
{
	#region Ctor

	public FormatAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
		:base(publishHandlerFactory, logger)
	{
		StringToEnumAttributeMapping.Add("DisplayFormat", AttributeNameEnum.DisplayFormat);
		StringToEnumAttributeMapping.Add("EditFormat", AttributeNameEnum.EditFormat);

		// The reverse entries mirror the forward ones above; adding an attribute means adding it
		// to both tables.
		EnumToStringAttributeMapping.Add(AttributeNameEnum.DisplayFormat, "DisplayFormat");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.EditFormat, "EditFormat");
	}

	#endregion
}
