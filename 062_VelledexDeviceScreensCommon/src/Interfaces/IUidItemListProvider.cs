/*
 * Declares a contract that returns sequences of IUidBase items for a menu source type, built from
 * a UID with a layout format or from a layout, synchronously or as a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IUidItemListProvider
    {
        IEnumerable<IUidBase> GetUidItemList(IUid uid, MenuSourceType menuSourceType, LayoutFormat layoutFormat);
        IEnumerable<IUidBase> GetUidItemListFromLayout(IUidLayout uidLayout, MenuSourceType menuSourceType);
        Task<IEnumerable<IUidBase>> GetUidItemListFromLayoutAsync(IUidLayoutContent uidLayout, MenuSourceType menuSourceType);
    }
}
