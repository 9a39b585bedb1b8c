using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// Maps each moment at which a variable's actions run to the item kind of the variable's
    /// action list for that moment (its PRE_READ_ACTIONS, POST_WRITE_ACTIONS, ... attribute).
    /// </summary>
    public class VariableActionTypeResolver : IVariableActionResolver
    {
        private static readonly IDictionary<VariableActionType, ItemTypeEnum>
            ActionLists = new Dictionary<VariableActionType, ItemTypeEnum>
            {
                { VariableActionType.PreReadVariableAction, ItemTypeEnum.PreReadActions },
                { VariableActionType.PostReadVariableAction, ItemTypeEnum.PostReadActions },
                { VariableActionType.PreWriteVariableAction, ItemTypeEnum.PreWriteActions },
                { VariableActionType.PostWriteVariableAction, ItemTypeEnum.PostWriteActions },
                { VariableActionType.PreEditVariableAction, ItemTypeEnum.PreEditActions },
                { VariableActionType.PostEditVariableAction, ItemTypeEnum.PostEditActions },
                { VariableActionType.RefreshVariableActionOnAccess, ItemTypeEnum.RefreshActions },
                { VariableActionType.RefreshVariableAction, ItemTypeEnum.RefreshActions }
            };

        /// <summary>
        /// A moment without an action list of its own (LIMITCHECK_VALUE, PRE_USER_REQUEST) throws
        /// KeyNotFoundException, as ActionTypeResolver does for an unknown action kind.
        /// </summary>
        public ItemTypeEnum ResolveToItemTypeEnum(VariableActionType variableActionType)
        {
            ItemTypeEnum itemType;
            if (ActionLists.TryGetValue(variableActionType, out itemType))
            {
                return itemType;
            }

            throw new KeyNotFoundException(string.Format("VariableActionType {0} not found", variableActionType));
        }
    }
}
