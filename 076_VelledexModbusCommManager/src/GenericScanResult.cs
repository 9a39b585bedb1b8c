using System;
using System.Collections.Generic;

namespace Velledex.Modbus.CommManager
{
    public class GenericScanResult
    {
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlRootAttribute("Network", Namespace = "", IsNullable = false)]
        public class GenericNetwork
        {
            private System.Collections.Generic.List<GenericConnectionPoint> _ConnectionPoint;

            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute("ConnectionPoint", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
            public System.Collections.Generic.List<GenericConnectionPoint> ConnectionPoint
            {
                get
                {
                    return this._ConnectionPoint;
                }
                set
                {
                    this._ConnectionPoint = value;
                }
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        public class GenericConnectionPoint
        {
            private GenericIdentification _Identification;
            private string _Address;

            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
            public GenericIdentification Identification
            {
                get
                {
                    return this._Identification;
                }
                set
                {
                    this._Identification = value;
                }
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Address")]
            public string Address
            {
                get
                {
                    return this._Address;
                }
                set
                {
                    this._Address = value;
                }
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        public class GenericIdentification
        {
            private string _Manufacturer;
            private string _DeviceModel;
            private string _SerialNumber;
            private string _Tag;
            private ushort _DeviceRevision;

            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Manufacturer")]
            public string Manufacturer
            {
                get
                {
                    return this._Manufacturer;
                }
                set
                {
                    this._Manufacturer = value;
                }
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "DeviceModel")]
            public string DeviceModel
            {
                get
                {
                    return this._DeviceModel;
                }
                set
                {
                    this._DeviceModel = value;
                }
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "SerialNumber")]
            public string SerialNumber
            {
                get
                {
                    return this._SerialNumber;
                }
                set
                {
                    this._SerialNumber = value;
                }
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Tag")]
            public string Tag
            {
                get
                {
                    return this._Tag;
                }
                set
                {
                    this._Tag = value;
                }
            }

            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "DeviceRevision")]
            public ushort DeviceRevision
            {
                get
                {
                    return this._DeviceRevision;
                }
                set
                {
                    this._DeviceRevision = value;
                }
            }
        }
    }
}
