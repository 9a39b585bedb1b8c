using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A layout (Menu, Window, Page, Group, Dialog, Table): the common children, its Items and the
    /// action lists.
    /// </summary>
    [Serializable]
    public abstract class LayoutT : SubUidElementT
    {
        /// <summary>"Items".</summary>
        [XmlElement("Items")]
        public LayoutItemsListT Items { get; set; }

        /// <summary>"PreEditActions".</summary>
        public ActionListT PreEditActions { get; set; }

        /// <summary>"PostEditActions".</summary>
        public ActionListT PostEditActions { get; set; }

        /// <summary>"PreReadActions".</summary>
        public ActionListT PreReadActions { get; set; }

        /// <summary>"PostReadActions".</summary>
        public ActionListT PostReadActions { get; set; }

        /// <summary>"PreWriteActions".</summary>
        public ActionListT PreWriteActions { get; set; }

        /// <summary>"PostWriteActions".</summary>
        public ActionListT PostWriteActions { get; set; }
    }

    /// <summary>"Menu".</summary>
    [Serializable]
    public class MenuT : LayoutT
    {
    }

    /// <summary>"Page".</summary>
    [Serializable]
    public class PageT : LayoutT
    {
    }

    /// <summary>"Group".</summary>
    [Serializable]
    public class GroupT : LayoutT
    {
    }

    /// <summary>"Dialog".</summary>
    [Serializable]
    public class DialogT : LayoutT
    {
    }

    /// <summary>"Table".</summary>
    [Serializable]
    public class TableT : LayoutT
    {
    }
}
