/*
 * Derives a separately named type from AccessControlNode and inherits all its behaviour. Its
 * constructor needs eight dependencies, not the four the simpler node types take, because it also
 * supplies an address space, logger, notification service and browse path builder.
 */
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class TemplateNode : AccessControlNode
    {
        /// <summary>
        /// Passes all eight arguments in the same order to the AccessControlNode constructor.
        /// </summary>
        public TemplateNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager, IAddressSpace addressSpace, ILogger logger, INotificationService notificationService, IParameterBrowsePathBuilder browsePathBuilder) 
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager, addressSpace, logger, notificationService, browsePathBuilder)
        {
        }
    }
}
