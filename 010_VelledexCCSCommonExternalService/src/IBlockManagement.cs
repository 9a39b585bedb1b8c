/*
 * Declares a contract for listing the blocks of a system and for building a default menu for a
 * block type and profile number.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BlockInfoManager;
#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public interface IBlockManagement
    {
        IEnumerable<BlockInfo> GetBlocks(SystemId systemId);

        /// <summary>
        /// The caller supplies the source of parameters and actions through defaultMenuSupport.
        /// </summary>
        Menu GetDefaultMenu(BlockTypeEnum blockType, UInt32 profileNumber, CallContext context, IDefaultMenuSupport defaultMenuSupport);
    }
}
