using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface meant to abstract away the process of creating an instance of a rule that is appropriate for the
    /// current UID layout format.
    /// </summary>
    public interface ILayoutRuleFactory
    {
        /// <summary>
        /// Creates an appropriate layout rule based on the UID layout format.
        /// </summary>
        /// <returns>Layout rule that should be used for the given layout format.</returns>
        ILayoutRule CreateLayoutRule();
    }
}
