/*
 * Gets UID content from either a full UID node or a base UID node.
 */
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IUidContentProcessor
    {
        IUidContent GetUidContent(IUid uidNode);

        IUidContent GetUidContent(IUidBase uidBaseNode);
    }
}
