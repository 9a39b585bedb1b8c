using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Represents a resolver that resolves attibutes for the device object.
/// </summary>
public class DeviceIconProvider : DeviceIconBuilderBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceIconProvider"/> class.
    /// </summary>
    /// <param name="eddService">
    /// The service that gets Attributes from EDD.
    /// </param>
    public DeviceIconProvider(IEddService eddService)
        : base(eddService)
    {
        // This provider serves only HART devices.
        this.SetBuilderType(typeof(HartProtocol));
    }

    /// <summary>
    /// This method is used to get Device Icon.
    /// </summary>
    /// <param name="context">The call handle context.</param>
    /// <returns>Returns EddServiceReference.</returns>
    public override EddServiceReference GetDeviceIcon(CallHandleContext context)
    {
        // The icon is looked up by its well-known symbol name, so a description without that
        // symbol has no icon.
        ItemId icon = this.GetEddService().GetItemIdFromSymbolName(ConfigConstants.DeviceIcon, context);

        if (icon.IsDefined)
        {
            return this.GetEddService().GetItemById(new ConfigurationReferenceIdentifier(), icon.Id, context);
        }

        // Null means the device defines no icon.
        return null;
    }
}
