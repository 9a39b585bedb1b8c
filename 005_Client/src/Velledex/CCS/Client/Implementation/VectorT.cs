/*
 * Carries a description and a list of values, and exposes both as plain objects through
 * GetDescriptionObject and GetItemsObject, which unwrap StringOrStatusT and flatten ValueListT.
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
    public class VectorT : ParameterItem
    {

        private StringOrStatusT descriptionField;

        private ValueListT itemsField;

        public StringOrStatusT Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        public ValueListT Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <summary>
        /// Description must be set before this call, since GetValue is invoked on it directly and
        /// its result is returned as object.
        /// </summary>
        public object GetDescriptionObject()
        {
            return this.Description.GetValue();
        }

        /// <summary>
        /// Items must be non-null; the result is whatever ValueListT.FlattenItems returns, passed
        /// through as object.
        /// </summary>
        public object GetItemsObject()
        {
            return this.Items.FlattenItems();
        }
    }

}
#pragma warning restore 1591
