/*
 * Holds source entries mixed with status entries as one ParameterItem array, read and written by
 * XmlSerializer in document order.
 */
namespace Velledex.CCS.Client.Implementation {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SourceListT : BaseTListT {
        
        private ParameterItem[] itemsField;
        
        /// <summary>
        /// Source elements become SourceT; either status element may appear in place of sources or
        /// between them.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("AttributeStatus", typeof(AttributeStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("Source", typeof(SourceT))]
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
