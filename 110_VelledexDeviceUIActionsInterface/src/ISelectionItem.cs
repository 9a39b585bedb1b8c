/*
 * Response object listing SelectionItem choices, with a settable unsigned index for the chosen
 * one.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System.Collections.Generic;

    using Velledex.CCS.Common.Actions;

    public interface ISelectionItem : IActionResponseObject
    {
        uint SelectedIndex { get; set; }
        IEnumerable<SelectionItem> Selections { get; }
    }
}
