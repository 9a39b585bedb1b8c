using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Fdi.Core;


/// <summary>
/// Device Icon builder class for VFD
/// </summary>
public class DeviceIconBuilder : DeviceIconBuilderBase
{
	private readonly IBlockHandleResolver _blockHandleResolver;

	/// <summary>
	/// Initializes a new instance of the <see cref="DeviceIconBuilder"/> class. 
	/// </summary>
	/// <param name="eddService">Provides access to the binary</param>
	/// <param name="blockHandleResolver">provides access to the hardware block</param>
	public DeviceIconBuilder(IEddService eddService, IBlockHandleResolver blockHandleResolver)
		: base(eddService)
	{
		SetBuilderType(typeof(FieldbusProtocol));
		_blockHandleResolver = blockHandleResolver;
	}

	/// <summary>
	/// Gets the icon for the target device.
	/// </summary>
	/// <param name="context">callhandlecontext</param>
	/// <returns>An EDD Service Reference containing information about the device icon</returns>
	public override EddServiceReference GetDeviceIcon(CallHandleContext context)
	{
		// The icon item is looked up inside the resource block, so a resource block must be
		// resolvable before this runs.
		EddServiceReference resourceBlock = _blockHandleResolver.GetResourceBlock();

		IdedNonValueItemReferenceIdentifier resourceRefId =
				new ReferenceIdentifierBuilder().MakeFullNonValueReferenceIdentifier(
					resourceBlock.EddServiceReferenceIdentifier.ResolvedItemType,
					resourceBlock.EddServiceReferenceIdentifier.AttributeAccessKey);

		// The symbol name is resolved against the call context, so the item id can differ from one
		// device description to another.
		ItemId deviceIconItemId = GetEddService().GetItemIdFromSymbolName(ConfigConstants.DeviceIcon, context);

		// When the symbol is not defined, null is returned, and callers must handle a device with
		// no icon.
		return deviceIconItemId.IsDefined ? GetEddService().GetItemById(resourceRefId, deviceIconItemId.Id, context) : null;
	}
}
