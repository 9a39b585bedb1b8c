/*
 * Registers one attribute, BitEnumeratedItemSet, in the name-to-enum and enum-to-name tables
 * inherited from AttributeMapperBase; the class adds no other behavior.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Handles reading of the bit enumerated item set attribute.
/// </summary>
public class BitEnumeratedItemSetAttributeProvider : AttributeMapperBase
{
	#region Ctor

	public BitEnumeratedItemSetAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
		:base(publishHandlerFactory, logger)
	{
		// Forward and reverse entries must carry the same text, so a name turned into an enum
		// value turns back unchanged.
		StringToEnumAttributeMapping.Add("BitEnumeratedItemSet", AttributeNameEnum.BitEnumeratedItemSet);
		EnumToStringAttributeMapping.Add(AttributeNameEnum.BitEnumeratedItemSet, "BitEnumeratedItemSet");
	}

	#endregion
}
