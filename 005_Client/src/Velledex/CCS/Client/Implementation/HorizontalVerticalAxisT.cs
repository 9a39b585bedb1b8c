/*
 * Serializable ParameterItem holding one child in Item, which may be an attribute status, an
 * element status or an axis.
 */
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
    public class HorizontalVerticalAxisT : ParameterItem
    {

        private ParameterItem itemField;

        /// <summary>
        /// XmlSerializer maps the element name to a type, such as Axis to AxisT, and writes Item
        /// under the name of its runtime type; other ParameterItem subtypes are not accepted here.
        /// </summary>
        [XmlElementAttribute("AttributeStatus", typeof(AttributeStatusT))]
        [XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
        [XmlElementAttribute("Axis", typeof(AxisT))]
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
