using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	/// <summary>
	/// This is an instance of the HistoricDevicesType within the Device Integration Hierarchy representing an historic device.
	/// Current devices are represented as DeviceNode nodetype.
	/// 18.1 HistoricDevicesType
	/// </summary>
	public class HistoricDeviceNode : AccessControlNode
	{
		/// <summary>
		/// Passes everything to AccessControlNode unchanged and adds no state, so access control,
		/// logging and notification behaviour come entirely from the base class.
		/// </summary>
		public HistoricDeviceNode( NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager , IAttributeProviderManager attributeProviderManager , IAddressSpace addressSpace , ILogger logger , INotificationService notificationService ,IParameterBrowsePathBuilder parameterBrowsePathBuilder  ) : base( nodeData , nodeBuilder , referenceProviderManager , attributeProviderManager , addressSpace , logger, notificationService, parameterBrowsePathBuilder )
		{
		}

	}
}
