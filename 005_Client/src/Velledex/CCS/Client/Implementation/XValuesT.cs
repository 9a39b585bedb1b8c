/*
 * Holds x values as one ValueListT under a serializable ParameterItem; with no XmlElement
 * attribute, XmlSerializer uses the property name XValues as the element name.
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
    public class XValuesT : ParameterItem
    {

        private ValueListT xValuesField;

        public ValueListT XValues
        {
            get
            {
                return this.xValuesField;
            }
            set
            {
                this.xValuesField = value;
            }
        }
    }


}
#pragma warning restore 1591
