using Velledex.CCS.Common.Contexts;

/// <summary>
/// Builds the resource-file menu window of a resource menu node (the UID XML of a menu the device's resource file
/// describes) with what its read depended on.
/// </summary>
public interface ValueResolver
{
    AttributeValueBox GetResourceMenu(ConfigurationNode3 node, CallContext callContext);
}
