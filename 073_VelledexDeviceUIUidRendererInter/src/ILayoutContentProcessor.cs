/*
 * Asynchronously extracts a node's items into a content layout result, using the callbacks and
 * rules in the given layout content info.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Client.Interfaces;
    using System;
    using System.Threading.Tasks;

    public interface ILayoutContentProcessor : IDisposable
    {
        Task<IContentLayoutResult> ExtractItemsAsync(IRendererLayoutContentInfo layoutContentInfo,
                                                     IUidBase uidBase);
    }
}
