/*
 * Captures a layout element's attributes, child items and six action lists for the client's layout
 * content interface. The constructor converts each one once through the result converter and
 * stores the outcome as an object; the getters unpack those objects as SingleResult or ResultList
 * values, so reads never go back to the layout. The item and action collections pass through
 * FlattenItems before conversion.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// The content of a layout (Menu, Window, Page, Group, Dialog, Table): its values, its items
    /// as UID objects and its action lists, converted once.
    /// </summary>
    public class LayoutContent : UidContentBase, IUidLayoutContent
    {
        private readonly object label;
        private readonly object help;
        private readonly object validity;
        private readonly object review;
        private readonly object items;
        private readonly object preEditActions;
        private readonly object postEditActions;
        private readonly object preReadActions;
        private readonly object postReadActions;
        private readonly object preWriteActions;
        private readonly object postWriteActions;
        private readonly object visibility;

        public LayoutContent(LayoutT layout, IUidResultConverter resultConverter, IModelContext modelContext, SystemId systemId)
            : base(layout, resultConverter, modelContext)
        {
            label = GetResultConverter().ConvertFromFunc(layout.GetLabel, modelContext, systemId);
            help = GetResultConverter().ConvertFromFunc(layout.GetHelp, modelContext, systemId);
            validity = GetResultConverter().ConvertFromFunc(layout.GetValidity, modelContext, systemId);
            review = GetResultConverter().ConvertFromFunc(layout.GetReview, modelContext, systemId);
            // The null-conditional lets a missing Items collection reach the converter as null
            // instead of throwing here; the converter decides how a null becomes a result.
            items = GetResultConverter().ConvertFromFunc(() => layout.Items?.FlattenItems(), modelContext, systemId);
            // Each action list is wrapped in a lambda so that the converter runs the FlattenItems
            // call itself, as it does for the plain getters; a missing list is passed on as null.
            preEditActions = GetResultConverter().ConvertFromFunc(() => layout.PreEditActions?.FlattenItems(), modelContext, systemId);
            postEditActions = GetResultConverter().ConvertFromFunc(() => layout.PostEditActions?.FlattenItems(), modelContext, systemId);
            preReadActions = GetResultConverter().ConvertFromFunc(() => layout.PreReadActions?.FlattenItems(), modelContext, systemId);
            postReadActions = GetResultConverter().ConvertFromFunc(() => layout.PostReadActions?.FlattenItems(), modelContext, systemId);
            preWriteActions = GetResultConverter().ConvertFromFunc(() => layout.PreWriteActions?.FlattenItems(), modelContext, systemId);
            postWriteActions = GetResultConverter().ConvertFromFunc(() => layout.PostWriteActions?.FlattenItems(), modelContext, systemId);
            visibility = GetResultConverter().ConvertFromFunc(layout.GetVisibility, modelContext, systemId);
        }

        /// <summary>
        /// Each getter unpacks the snapshot made in the constructor; repeated calls convert the
        /// same stored object again rather than rereading the layout.
        /// </summary>
        public SingleResult<string> GetLabel() => GetResultConverter().ConvertToSingleResult<string>(label);

        public SingleResult<string> GetHelp() => GetResultConverter().ConvertToSingleResult<string>(help);

        public SingleResult<bool> GetValidity() => GetResultConverter().ConvertToSingleResult<bool>(validity);

        public SingleResult<bool> GetReview() => GetResultConverter().ConvertToSingleResult<bool>(review);

        /// <summary>
        /// Items are unpacked as IUidBase, the common UID type, while the action lists below are
        /// unpacked as IUidAction.
        /// </summary>
        public ResultList<IUidBase> GetItems() => GetResultConverter().ConvertToResultList<IUidBase>(items);

        /// <summary>
        /// Pre and post variants for edit, read and write each have their own stored field and
        /// getter; changing one touches only its field, its constructor line and its getter.
        /// </summary>
        public ResultList<IUidAction> GetPreEditActionList() => GetResultConverter().ConvertToResultList<IUidAction>(preEditActions);

        public ResultList<IUidAction> GetPostEditActionList() => GetResultConverter().ConvertToResultList<IUidAction>(postEditActions);

        public ResultList<IUidAction> GetPreReadActionList() => GetResultConverter().ConvertToResultList<IUidAction>(preReadActions);

        public ResultList<IUidAction> GetPostReadActionList() => GetResultConverter().ConvertToResultList<IUidAction>(postReadActions);

        public ResultList<IUidAction> GetPreWriteActionList() => GetResultConverter().ConvertToResultList<IUidAction>(preWriteActions);

        public ResultList<IUidAction> GetPostWriteActionList() => GetResultConverter().ConvertToResultList<IUidAction>(postWriteActions);

        public SingleResult<bool> GetVisibility() => GetResultConverter().ConvertToSingleResult<bool>(visibility);
    }
}
