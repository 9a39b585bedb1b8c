using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A UID element with the common Review, Validity, Visibility, Label, Help and Bookmark
    /// children.
    /// </summary>
    [Serializable]
    public abstract class SubUidElementT : SubUidT
    {
        /// <summary>"Review".</summary>
        [XmlElement("Review")]
        public ValueOrStatusT ReviewElement { get; set; }

        /// <summary>"Validity".</summary>
        [XmlElement("Validity")]
        public ValueOrStatusT ValidityElement { get; set; }

        /// <summary>"Visibility".</summary>
        [XmlElement("Visibility")]
        public ValueOrStatusT VisibilityElement { get; set; }

        /// <summary>"Label".</summary>
        [XmlElement("Label")]
        public StringOrStatusT LabelElement { get; set; }

        /// <summary>"Help".</summary>
        [XmlElement("Help")]
        public StringOrStatusT HelpElement { get; set; }

        /// <summary>"Bookmark".</summary>
        [XmlElement("Bookmark")]
        public BookmarkDataOrStatusT BookmarkElement { get; set; }

        /// <summary>The label text, its status, or null when the element has no Label.</summary>
        public object GetLabel() => LabelElement?.GetValue();

        /// <summary>The help text, its status, or null when the element has no Help.</summary>
        public object GetHelp() => HelpElement?.GetValue();

        /// <summary>The validity flag, its status, or null.</summary>
        public object GetValidity() => ValidityElement?.GetValue<bool>();

        /// <summary>The visibility flag, its status, or null.</summary>
        public object GetVisibility() => VisibilityElement?.GetValue<bool>();

        /// <summary>The review flag, its status, or null.</summary>
        public object GetReview() => ReviewElement?.GetValue<bool>();

        /// <summary>The bookmark, its status, or null.</summary>
        public object GetBookmark() => BookmarkElement?.GetValue();

        /// <summary>The label (see GetLabel).</summary>
        [XmlIgnore]
        public object DisplayName => GetLabel();

        /// <summary>The help text (see GetHelp).</summary>
        [XmlIgnore]
        public object Description => GetHelp();

        /// <summary>The review flag (see GetReview).</summary>
        [XmlIgnore]
        public object ReviewNeeded => GetReview();

        /// <summary>The validity flag (see GetValidity).</summary>
        [XmlIgnore]
        public object Validity => GetValidity();

        /// <summary>The visibility flag (see GetVisibility).</summary>
        [XmlIgnore]
        public object Visibility => GetVisibility();

        /// <summary>The bookmark (see GetBookmark).</summary>
        [XmlIgnore]
        public object Bookmark => GetBookmark();
    }
}
