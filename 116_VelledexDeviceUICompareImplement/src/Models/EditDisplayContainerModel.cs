/*
 * Wraps a UID as an edit/display container that loads its content lazily and exposes the display
 * and edit parameters as items. GetContent fetches the content once on a background task and
 * caches it in UidContent. GetItems calls GetContent first, then reads both parameter lists
 * concurrently, adding display items before edit items. Equality and hashing use the label, which
 * is read from the UID each time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Velledex.DeviceUI.Compare.Common.Models;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;

namespace Velledex.DeviceUI.Compare.Implementation.Models
{
    public class EditDisplayContainerModel : UidContainerModel
    {
        private string m_Label;

        public EditDisplayContainerModel(IUidBase uid, ILogger logger) : base(uid, logger)
        {
            m_Label = string.Empty;
        }

        /// <summary>
        /// Returns an empty string when the label query fails. The result is not stored in m_Label.
        /// </summary>
        private string GetLabel()
        {
            string lable = string.Empty;
            var labelResult = ((IUidEditDisplay)Uid).GetLabel();

            if (labelResult.Status.IsSuccessful)
                lable = labelResult.Data;

            return lable;
        }

        public override async Task<IEnumerable<IUidBase>> GetItems()
        {
            var list = new List<IUidBase>();

            var uidContent = await GetContent().ConfigureAwait(false);
            // This guard must stay, because the list getters cast UidContent and need it loaded.
            if (uidContent == null)
                return list.AsEnumerable();
            var displayItems = Task.Run(GetDisplayItemList).ConfigureAwait(false);
            var editItems = Task.Run(GetEditItemList).ConfigureAwait(false);

            // Both tasks are started before either is awaited, so the two queries overlap. A null
            // or failed result adds nothing to the list.
            var displayItemListResult = await displayItems;
            if (displayItemListResult != null && displayItemListResult.Status.IsSuccessful)
                list.AddRange(displayItemListResult.ItemsList.Select(x => x.Data));

            var editItemListResult = await editItems;
            if (editItemListResult != null && editItemListResult.Status.IsSuccessful)
                list.AddRange(editItemListResult.ItemsList.Select(x => x.Data));

            return list.AsEnumerable();
        }

        public override async Task<IUidContent> GetContent()
        {
            if (UidContent == null)
            {
                var layout = (IUidLayout<IUidEditDisplayContent>)Uid;
                var labelResult = await Task.Run(() => layout.GetContent()).ConfigureAwait(false);
                // On failure UidContent stays null, so the next call tries the fetch again.
                if (labelResult.Status.IsSuccessful)
                    UidContent = labelResult.Data;
            }

            return UidContent;
        }

        public override void Initialize()
        {
            GetLabel();
        }

        public bool Equals(EditDisplayContainerModel uidModelBaseWrapper)
        {
            return this == uidModelBaseWrapper;
        }

        public override bool Equals(object other)
        {
            return Equals(other as EditDisplayContainerModel);
        }

        public override int GetHashCode()
        {
            // While m_Label is empty, the hash comes from the current label, which matches the
            // label-based equality. Otherwise the hash is 0.
            return (string.IsNullOrEmpty(m_Label) ? GetLabel().GetHashCode() : 0);
        }

        public static bool operator ==(EditDisplayContainerModel uidModel1, EditDisplayContainerModel uidModel2)
        {
            bool rv = false;

            // The same reference, including two nulls, counts as equal. A single null never equals
            // anything.
            if (ReferenceEquals(uidModel1, uidModel2))
                return true;
            else if (ReferenceEquals(uidModel1, null))
                return false;
            else if (ReferenceEquals(uidModel2, null))
                return false;

            var uidModel1Label = uidModel1.GetLabel();
            var uidModel2Label = uidModel2.GetLabel();

            // An empty label makes two distinct instances unequal, even when both labels are
            // empty.
            if (string.IsNullOrEmpty(uidModel1Label))
                return false;
            else if (string.IsNullOrEmpty(uidModel2Label))
                return false;
            else if (uidModel1Label.Equals(uidModel2Label))
                rv = true;

            return rv;
        }

        public static bool operator !=(EditDisplayContainerModel uidModel1, EditDisplayContainerModel uidModel2)
        {
            return !(uidModel1 == uidModel2);
        }

        /// <summary>
        /// Casts UidContent, so it relies on GetContent having loaded it, as GetItems ensures.
        /// </summary>
        private ResultList<IUidParameter> GetDisplayItemList()
        {
            return ((IUidEditDisplayContent)UidContent).GetDisplayParameterList();
        }

        private ResultList<IUidParameter> GetEditItemList()
        {
            return ((IUidEditDisplayContent)UidContent).GetEditParameterList();
        }
    }
}
