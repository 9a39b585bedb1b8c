/*
 * Reads the content behind screen nodes, either from the first child of a node that carries Data
 * or directly from a layout node. Both overloads clear _uidContent before working, so the value
 * returned always belongs to the current call. Any exception thrown while reading is caught and
 * gives a null result.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    /// <summary>
    /// Extracts layout content from screen nodes. The last extracted content is kept in fields; a
    /// call that finds nothing returns null.
    /// </summary>
    public class UidContentProcessor : IUidContentProcessor
    {
        /// <summary>
        /// Holds the value returned by the latest call; it is reset to null at the start of each
        /// call and in each catch.
        /// </summary>
        private IUidContent _uidContent;
        /// <summary>
        /// Set only when layout content is read. Neither overload clears it, so it keeps the last
        /// layout content found by any earlier call.
        /// </summary>
        private IUidLayoutContent _layoutContent;

        public IUidContent GetUidContent(IUid uidNode)
        {
            if (uidNode == null) throw new ArgumentNullException("uidNode");

            try
            {
                _uidContent = null;
                ResultList<IUidBase> uidBaseNodes = uidNode.GetItems();
                // Find returns the first child whose Data is not null. Later children are never
                // examined, even when that first child's Data turns out not to be a layout.
                var elementNode = uidBaseNodes.ItemsList.Find(uidBase => uidBase.Data != null);
                // With no such child, or a child whose Data is not a layout, nothing is assigned
                // and null is returned.
                if (elementNode != null)
                {
                    // The as-cast gives null for Data of any other type, which leaves the result
                    // null.
                    IUidLayout<IUidLayoutContent> layoutNode = elementNode.Data as IUidLayout<IUidLayoutContent>;
                    if (layoutNode != null)
                    {
                        SingleResult<IUidLayoutContent> singleLayoutContent = layoutNode.GetContent();

                        // A null or failed result returns null.
                        if (singleLayoutContent != null && singleLayoutContent.Status.IsSuccessful)
                        {
                            _uidContent = singleLayoutContent.Data;
                            _layoutContent = singleLayoutContent.Data;
                        }
                        else
                        {
                            new LogEntry("Error on GetUidContent(IUid): Uid is not a LayoutContent.");
                        }
                    }
                }
            }
            catch (Exception error)
            {
                _uidContent = null;
                new LogEntry(error.Message);
            }
            return _uidContent;
        }

        public IUidContent GetUidContent(IUidBase uidBaseNode)
        {
            if (uidBaseNode == null) throw new ArgumentNullException("uidBaseNode");
            try
            {
                _uidContent = null;
                // The layout-content type is tested before the edit-display type, so a node
                // implementing both is read as layout content.
                if (uidBaseNode is IUidLayout<IUidLayoutContent>)
                {
                    SingleResult<IUidLayoutContent> singleLayoutContent = (uidBaseNode as IUidLayout<IUidLayoutContent>).GetContent();
                    _uidContent = singleLayoutContent.Data;
                    _layoutContent = singleLayoutContent.Data;
                }
                else if (uidBaseNode is IUidLayout<IUidEditDisplayContent>)
                {
                    SingleResult<IUidEditDisplayContent> singleLayoutContent = (uidBaseNode as IUidLayout<IUidEditDisplayContent>).GetContent();
                    // Edit-display content becomes the return value but leaves _layoutContent as
                    // it was.
                    _uidContent = singleLayoutContent.Data;
                }
                else
                {
                    new LogEntry("Error on UidContentProcessor(IUidBase): UidBase is not a LayoutContent.");
                }
            }
            catch (Exception error)
            {
                _uidContent = null;
                new LogEntry(error.Message);
            }

            return _uidContent;
        }
    }
}
