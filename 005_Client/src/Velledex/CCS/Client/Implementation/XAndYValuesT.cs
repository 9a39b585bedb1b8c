/*
 * Pairs two ValueListT lists as one item, serialized as XValues and YValues child elements named
 * after the properties; each list holds its own mix of constants, parameters, images and status
 * entries.
 */
namespace Velledex.CCS.Client.Implementation {
    using System.Xml.Serialization;

    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class XAndYValuesT : ParameterItem {
        
        private ValueListT xValuesField;
        
        private ValueListT yValuesField;
        
        public ValueListT XValues {
            get {

                return this.xValuesField;
            }
            set {

                this.xValuesField = value;
            }
        }
        
        public ValueListT YValues {
            get {

                return this.yValuesField;
            }
            set {

                this.yValuesField = value;
            }
        }
    }
}
