/*
 * Holds parameters, WriteAsOne groups and status entries in one ParameterItem array, serialized as
 * a flat run of elements in document order.
 */
namespace Velledex.CCS.Client.Implementation {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ParameterOrWriteAsOneListT : BaseTListT {
        
        private ParameterItem[] itemsField;
        
        /// <summary>
        /// The same set as ParameterListT plus WriteAsOne; the order of these attributes does not
        /// constrain the order of elements in the XML.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WriteAsOne", typeof(WriteAsOneT))]
        [System.Xml.Serialization.XmlElementAttribute("AttributeStatus", typeof(AttributeStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("Parameter", typeof(ParameterT))]
        [System.Xml.Serialization.XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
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
