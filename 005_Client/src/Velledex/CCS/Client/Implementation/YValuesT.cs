/*
 * Holds y values as one ValueListT under a serializable ParameterItem; with no XmlElement
 * attribute, XmlSerializer uses the property name YValues as the element name.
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
    public class YValuesT : ParameterItem
    {

        private ValueListT yValuesField;

        public ValueListT YValues
        {
            get
            {
                return this.yValuesField;
            }
            set
            {
                this.yValuesField = value;
            }
        }
    }

}
#pragma warning restore 1591
