/*
 * Groups a parameter list with a bookmark under a SubUidT, and unwraps both through
 * GetItemsObject, which flattens the list, and GetBookmarkObject, which reads the bookmark's
 * value.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
#pragma warning disable 1591

namespace Velledex.CCS.Client.Implementation
{
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    public class WriteAsOneT : SubUidT
    {

        private ParameterListT itemsField;

        private BookmarkDataOrStatusT bookmarkField;

        public ParameterListT Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        public BookmarkDataOrStatusT Bookmark
        {
            get
            {
                return this.bookmarkField;
            }
            set
            {
                this.bookmarkField = value;
            }
        }

        /// <summary>
        /// Items must be non-null; the result is ParameterListT.FlattenItems passed through as
        /// object.
        /// </summary>
        public object GetItemsObject()
        {
            return this.Items.FlattenItems();
        }

        /// <summary>
        /// Bookmark must be set before this call, since GetValue is invoked on it directly.
        /// </summary>
        public object GetBookmarkObject()
        {
            return this.Bookmark.GetValue();
        }
    }

}
#pragma warning restore 1591
