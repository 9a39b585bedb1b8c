/*
 * Response object exposing a button list, a nested selection response object and an IUidRenderer.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System.Collections.Generic;

    public interface IUidRequest : IActionResponseObject
    {
        IList<IButton> Buttons { get; }

        IActionResponseObject SelectionItemResponseObject { get; }

        IUidRenderer Renderer { get; }
    }
}
