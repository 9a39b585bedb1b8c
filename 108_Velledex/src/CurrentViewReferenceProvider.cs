using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Implementation.Actions;

/// <summary>
/// Handles references between nodes. This class adds the "Current" link between the
/// DeviceTypeModel node and the CurrentView node, allowing the CCS to use the reference
/// to find the view.
/// </summary>
public class CurrentViewReferenceProvider : ViewReferenceProvider<CurrentViewNode>
{
	/// <summary>
	/// "Current" is handed to the base as the reference name linking the device type to its view.
	/// </summary>
	public CurrentViewReferenceProvider(IUnsolicitedUiDeviceActionManager unsolicitedUiDeviceActionManager) : base("Current", unsolicitedUiDeviceActionManager)
	{ }

	// we need to create a templates view since that is what ViewServices knows about and it
	// is the only currently supported view format
	protected override IView CreateView(SystemId systemId)
	{
		// Every call builds a new view object for the given system id.
		return new TemplatesCurrentView(systemId);
	}
}
