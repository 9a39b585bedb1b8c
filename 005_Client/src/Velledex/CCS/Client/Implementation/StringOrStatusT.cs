using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Text, or an AttributeStatus when the text could not be read.
    /// </summary>
    [Serializable]
    public class StringOrStatusT : ValueOrStatusT
    {
        /// <summary>The text, or the AttributeStatus record, or a Status for unusable text.</summary>
        public object GetValue()
        {
            return GetValue<string>();
        }
    }

    /// <summary>
    /// A bookmark string, or an AttributeStatus when no bookmark could be made.
    /// </summary>
    [Serializable]
    public class BookmarkDataOrStatusT : ValueOrStatusT
    {
        /// <summary>The bookmark, or the AttributeStatus record, or a Status for unusable text.</summary>
        public object GetValue()
        {
            return GetValue<string>();
        }
    }
}
