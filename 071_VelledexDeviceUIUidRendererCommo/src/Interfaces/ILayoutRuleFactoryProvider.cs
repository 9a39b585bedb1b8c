using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface meant to abstract away the process of retrieving an instance of a layout rule factory.
    /// </summary>
    public interface ILayoutRuleFactoryProvider
    {
        /// <summary>
        /// Gets the layout rule factory.
        /// </summary>
        /// <param name="layoutFormat">Format of layout to get factory for.</param>
        /// <returns>The instance of a <see cref="ILayoutRuleFactory"/>.</returns>
        ILayoutRuleFactory GetLayoutRuleFactory(LayoutFormat layoutFormat);
    }
}
