/*
 * Wraps a single layout item in a root UidLayoutInformation element. XmlSerializer picks the
 * item's class from the child element's name, so the document names one parameter, control,
 * container or link rather than a list of them.
 */
namespace Velledex.CCS.Client.Implementation {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(IsNullable=false)]
    public class UidLayoutInformation : LayoutInformationBase {
        
        /// <summary>
        /// This is a single item rather than an array, unlike the list classes.
        /// </summary>
        private ParameterItem itemField;
        
        /// <summary>
        /// Link and MemberParameter are accepted here but in none of the list classes, while
        /// ColumnBreak, RowBreak, ConstantItem and AttributeStatus are not accepted here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Parameter", typeof(ParameterT))]
        [System.Xml.Serialization.XmlElementAttribute("Chart", typeof(ChartT))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(ImageT))]
        [System.Xml.Serialization.XmlElementAttribute("MemberParameter", typeof(MemberParameterT))]
        [System.Xml.Serialization.XmlElementAttribute("Action", typeof(ActionT))]
        [System.Xml.Serialization.XmlElementAttribute("Plugin", typeof(PluginT))]
        [System.Xml.Serialization.XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("Grid", typeof(GridT))]
        [System.Xml.Serialization.XmlElementAttribute("Graph", typeof(GraphT))]
        [System.Xml.Serialization.XmlElementAttribute("Dialog", typeof(DialogT))]
        [System.Xml.Serialization.XmlElementAttribute("Group", typeof(GroupT))]
        [System.Xml.Serialization.XmlElementAttribute("Menu", typeof(MenuT))]
        [System.Xml.Serialization.XmlElementAttribute("Page", typeof(PageT))]
        [System.Xml.Serialization.XmlElementAttribute("Table", typeof(TableT))]
        [System.Xml.Serialization.XmlElementAttribute("Window", typeof(WindowT))]
        [System.Xml.Serialization.XmlElementAttribute("Link", typeof(LinkT))]
        [System.Xml.Serialization.XmlElementAttribute("WriteAsOne", typeof(WriteAsOneT))]
        [System.Xml.Serialization.XmlElementAttribute("EditDisplay", typeof(EditDisplayT))]
        public override ParameterItem Item {
            get {

                return this.itemField;
            }
            set {

                this.itemField = value;
            }
        }
    }
}
