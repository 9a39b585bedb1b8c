/*
 * Holds the values of a list, mixing constants, parameters, images and status entries, and
 * flattens them into plain objects by constructing each constant.
 */
namespace Velledex.CCS.Client.Implementation {
    using System.Collections.Generic;
    using System.Xml.Serialization;

    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ValueListT : BaseTListT {
        
        private ParameterItem[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("AttributeStatus", typeof(AttributeStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("ConstantItem", typeof(SerializableDataOrStatusT))]
        [System.Xml.Serialization.XmlElementAttribute("Parameter", typeof(ParameterT))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(ImageT))]
        [System.Xml.Serialization.XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
        public override ParameterItem[] Items {
            get {

                return this.itemsField;
            }
            set {

                this.itemsField = value;
            }
        }
        
        public override object FlattenItems() {
            // The base result is reworked only when it is a List<ParameterItem>; any other result,
            // null included, is returned as is.
            object retVal = base.FlattenItems();
            List<ParameterItem> items = retVal as List<ParameterItem>;
            if ((items != null)) {
                List<object> values = new List<object>();
                // Order is kept one for one: for [ConstantItem, Parameter] the result is
                // [constructed value, the same ParameterT object].
                foreach (ParameterItem i in items) {
                    SerializableDataOrStatusT item = i as SerializableDataOrStatusT;
                    if ((item != null)) {
                        values.Add(item.Construct());
                    }
                    else {
                        values.Add(i);
                    }
                }
                retVal = values;
            }

            return retVal;
        }
    }
}
