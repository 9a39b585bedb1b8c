using System.Linq;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// DefaultBlockMenuNode
    /// </summary>
    /// <description>
    /// NOTE: < T> Aggregates: (M) DefaultBlockMenuUid The Default BlockMenu
    /// defines the menu structure shown from the BlockBrowser when menus are
    /// enabled. Whilst any manufacturer may use this tool to create a
    /// DefaultBlockMenu, the DE (DevelopmentEdition) should enable the
    /// configuration of default menus. The DefaultBlockMenu does not enforce
    /// access restrictions. Runtime menu construction should take must-do-not
    /// into account as part of making this determination.
    /// </description>
    public class DefaultBlockMenuNode : ConfigurationNode
    {
        /// <summary>
        /// Adds nothing beyond ConfigurationNode, so no access restriction is enforced here and
        /// callers building menus must apply it themselves. The System.Linq import goes unused in
        /// this file.
        /// </summary>
        public DefaultBlockMenuNode(NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}
