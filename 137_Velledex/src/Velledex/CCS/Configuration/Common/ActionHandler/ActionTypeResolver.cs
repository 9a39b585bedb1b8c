/*
 * Translates an action type into the matching item type through a fixed static lookup table, and
 * throws when the action type has no entry.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;


namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class ActionTypeResolver
    {
        /// <summary>
        /// Most entries map to the item type of the same name, but Method maps to Action, the
        /// upload phases map to the read phases and the download phases map to the write phases;
        /// any action type not listed here has no item type.
        /// </summary>
        private static readonly IDictionary<ActionTypeEnum, ItemTypeEnum>
            ActionTypes = new Dictionary<ActionTypeEnum, ItemTypeEnum>
            {
                { ActionTypeEnum.Method, ItemTypeEnum.Action },
                { ActionTypeEnum.NotLocal, ItemTypeEnum.NotLocal },
                { ActionTypeEnum.Reference, ItemTypeEnum.Reference },
                { ActionTypeEnum.Shallow, ItemTypeEnum.Shallow },
                { ActionTypeEnum.Variable, ItemTypeEnum.Variable },
                { ActionTypeEnum.VariableActivate, ItemTypeEnum.VariableActivate },
                { ActionTypeEnum.VariableAdd ,ItemTypeEnum.VariableAdd },
                { ActionTypeEnum.VariableDelete, ItemTypeEnum.VariableDelete },
                { ActionTypeEnum.VariableRemove, ItemTypeEnum.VariableRemove },
                { ActionTypeEnum.PreUploadActions, ItemTypeEnum.PreReadActions },
                { ActionTypeEnum.PostUploadActions, ItemTypeEnum.PostReadActions },
                { ActionTypeEnum.PreDownloadActions, ItemTypeEnum.PreWriteActions },
                { ActionTypeEnum.PostDownloadActions, ItemTypeEnum.PostWriteActions }
            };
                  
        public static ItemTypeEnum ResolveToItemTypeEnum(ActionTypeEnum actionType)
        {
            ItemTypeEnum itemType;
            // TryGetValue is used instead of the indexer so a missing key can be reported with the
            // offending action type in the message.
            if (ActionTypes.TryGetValue(actionType, out itemType))
            {
                return itemType;
            }

            // For example, an action type absent from the table ends here with a
            // KeyNotFoundException rather than a default item type.
            throw new KeyNotFoundException(string.Format("ActionType {0} not found", actionType));
        }
    }
}
