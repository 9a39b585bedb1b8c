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
    public class LinkItemT : ParameterItem
    {

        private ParameterItem itemField;

        /// <summary>
        /// XmlSerializer reads whichever listed element appears, such as Menu into MenuT, and
        /// writes Item under the name that matches its runtime type; a ParameterItem subtype not
        /// listed here cannot be serialized through this property.
        /// </summary>
        [XmlElementAttribute("Dialog", typeof(DialogT))]
        [XmlElementAttribute("Menu", typeof(MenuT))]
        [XmlElementAttribute("Page", typeof(PageT))]
        [XmlElementAttribute("Plugin", typeof(PluginT))]
        [XmlElementAttribute("Group", typeof(GroupT))]
        [XmlElementAttribute("Link", typeof(LinkT))]
        [XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
        [XmlElementAttribute("Table", typeof(TableT))]
        [XmlElementAttribute("Window", typeof(WindowT))]
        [XmlElementAttribute("AttributeStatus", typeof(AttributeStatusT))]
        [XmlElementAttribute("Action", typeof(ActionT))]
        [XmlElementAttribute("EditDisplay", typeof(EditDisplayT))]
        public ParameterItem Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

}
#pragma warning restore 1591
