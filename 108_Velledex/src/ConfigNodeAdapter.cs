using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// A configuration node a UID is generated for (NodeContext.UidNode), with the DD item (menu) the UID shows: the
/// generators read its DD items through its configuration manager and workspace and add the references and bookmarks
/// they create to it.
/// </summary>
public interface ConfigNodeAdapter : IConfigurationReferenceNode
{
}
