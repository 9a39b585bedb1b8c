/*
 * Holds a replaceable button list that can be set, cleared or reset to its defaults.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System.Collections.Generic;

    public interface IContainDynamicButtons
    {
        IList<IButton> DynamicButtons { get; }
        
        void SetDefaultButtons();

        void SetButtons(IList<IButton> buttons);

        void ClearButtons();
    }

}
