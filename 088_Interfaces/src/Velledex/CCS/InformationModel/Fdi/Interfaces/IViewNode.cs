using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Configuration.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This interface is designed to provide context from a SET where 
    /// the current edit context is from and what the ConfigurationManager and 
    /// AccessContext and IMSIEnvironment the current SET was obtained from.
    /// </summary>
    public interface IViewNode : INode
    {
        /// <summary>
        /// The configuration manager the current set was obtained from.
        /// </summary>
        IConfigurationManager ConfigurationManager { get; }
        /// <summary>
        /// The access control node holding the current edit context for this set.
        /// </summary>
        IAccessControlNode AccessControlNode { get; }
    }
}
