/*
 * Holds the widest mix of layout children among these lists, from parameters and actions to pages,
 * tables, charts and row or column breaks, in one ParameterItem array. XmlSerializer keeps them in
 * document order, so the position of each break element among its siblings is preserved.
 */
namespace Velledex.CCS.Client.Implementation {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LayoutItemsListT : BaseTListT {
        
        private ParameterItem[] itemsField;
        
        /// <summary>
        /// Twenty element names are mapped here; an item whose runtime class is none of these types
        /// cannot be written into this list.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Parameter", typeof(ParameterT))]
        [System.Xml.Serialization.XmlElementAttribute("ColumnBreak", typeof(ColumnBreakT))]
        [System.Xml.Serialization.XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("AttributeStatus", typeof(AttributeStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("WriteAsOne", typeof(WriteAsOneT))]
        [System.Xml.Serialization.XmlElementAttribute("Action", typeof(ActionT))]
        [System.Xml.Serialization.XmlElementAttribute("Plugin", typeof(PluginT))]
        [System.Xml.Serialization.XmlElementAttribute("RowBreak", typeof(RowBreakT))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(ImageT))]
        [System.Xml.Serialization.XmlElementAttribute("Dialog", typeof(DialogT))]
        [System.Xml.Serialization.XmlElementAttribute("Window", typeof(WindowT))]
        [System.Xml.Serialization.XmlElementAttribute("ConstantItem", typeof(TextT))]
        [System.Xml.Serialization.XmlElementAttribute("Menu", typeof(MenuT))]
        [System.Xml.Serialization.XmlElementAttribute("Page", typeof(PageT))]
        [System.Xml.Serialization.XmlElementAttribute("Table", typeof(TableT))]
        [System.Xml.Serialization.XmlElementAttribute("Group", typeof(GroupT))]
        [System.Xml.Serialization.XmlElementAttribute("EditDisplay", typeof(EditDisplayT))]
        [System.Xml.Serialization.XmlElementAttribute("Chart", typeof(ChartT))]
        [System.Xml.Serialization.XmlElementAttribute("Graph", typeof(GraphT))]
        [System.Xml.Serialization.XmlElementAttribute("Grid", typeof(GridT))]
        public override ParameterItem[] Items {
            get {

                return this.itemsField;
            }
            set {

                this.itemsField = value;
            }
        }
    }
}
