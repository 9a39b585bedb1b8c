/*
 * Converts six kinds of reference identifier to and from a small XML fragment rooted at a
 * ReferenceIdentifier element, as an IDataSerializer. Serialize adds child elements based on
 * runtime type checks on the object. Deserialize picks a constructor by the requested type and
 * reads back only the children that type needs. Keys are rebuilt by parsing dotted "(id:type)"
 * text into CompoundKey elements, and item type names are parsed into ItemTypeEnum through the
 * injected wrapper.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using System.Collections.Generic;

using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.Data.Serialization.Implementation
{
    public class ReferenceIdentifierSerializer : IDataSerializer
    {
        private readonly IDotNetWrapper m_DotNetWrapper;

        /// <summary>
        /// IsSupported checks against this list, and both public methods reject any type not in it;
        /// only exact type matches count, so a subclass of a listed type is refused.
        /// </summary>
        private readonly IEnumerable<Type> m_SupportedTypes = new List<Type>()
        {
            typeof(AttributeKeywordReferenceIdentifier),
            typeof(ConfigurationReferenceIdentifier),
            typeof(ConstantItemReferenceIdentifier),
            typeof(IdedNonValueItemReferenceIdentifier),
            typeof(IdedValueItemReferenceIdentifier),
            typeof(ItemKeywordReferenceIdentifier)
        };

        public ReferenceIdentifierSerializer(IDotNetWrapper dotNetWrapper)
        {
            this.m_DotNetWrapper = dotNetWrapper;
        }

        #region IDataSerializer members

        public bool IsSupported(Type dataType)
        {
            return this.m_SupportedTypes.Any(type => type == dataType);
        }

        public XElement Serialize(Type dataType, object data)
        {
            XElement result;
            ConfigurationReferenceIdentifier cfg_rid;
            IDdAttributeAccessIdentifier dd_rid;
            IdedValueItemReferenceIdentifier item_rid;
            DdItemReferenceIdentifier undefined_rid;

            if ( this.IsSupported(dataType) == false )
                throw new ArgumentException(String.Format("Data type is not supported: {0}", dataType));

            result = new XElement("ReferenceIdentifier");

            // Each of the four checks below runs independently, so an object that matches several
            // casts gets several child elements, added in this order; an object that matches none
            // yields an empty ReferenceIdentifier element.
            cfg_rid = data as ConfigurationReferenceIdentifier;
            if (cfg_rid != null)
            {
                result.Add(new XElement("AttributeAccessKey", cfg_rid.AttributeAccessKey));
            }

            dd_rid = data as IDdAttributeAccessIdentifier;
            if ( dd_rid != null )
            {
                result.Add(new XElement("AttributeAccessKey", dd_rid.GetAttributeAccessKeyAsString()));
            }

            item_rid = data as IdedValueItemReferenceIdentifier;
            if (item_rid != null)
            {
                result.Add(new XElement("ValueAccessKey", item_rid.ToFullString()));
            }

            undefined_rid = data as DdItemReferenceIdentifier;
            if ( undefined_rid != null )
            {
                // The enum name written here is the text m_ConvertItemType parses back on read.
                result.Add(new XElement("ResolvedItemType", undefined_rid.ResolvedItemType.ToString()));
            }

            return result;
        }

        public Object Deserialize(Type dataType, XElement xSerializableData)
        {
            if ( this.IsSupported(dataType) == false )
                throw new ArgumentException(String.Format("Data type is not supported: {0}", dataType));

            // Descendants excludes the element itself, so the caller must pass a parent of the
            // ReferenceIdentifier element; First throws InvalidOperationException when none
            // exists, as do the lookups of missing children below.
            XElement xData = xSerializableData.Descendants("ReferenceIdentifier").First();

            if ( dataType == typeof(ConstantItemReferenceIdentifier) )
            {
                // Constant identifiers carry no data, so none of the XML content is read.
                return new ConstantItemReferenceIdentifier();
            }

            if ( dataType == typeof(ConfigurationReferenceIdentifier) )
            {
                XElement xKey = xData.Descendants("AttributeAccessKey").First();

                return new ConfigurationReferenceIdentifier(xKey.Value);
            }

            if ( dataType == typeof(AttributeKeywordReferenceIdentifier) )
            {
                XElement xResolvedItemType = xData.Descendants("ResolvedItemType").First();
                XElement xAttributeAccessKey = xData.Descendants("AttributeAccessKey").First();

                return new AttributeKeywordReferenceIdentifier(
                    resolvedItemType: this.m_ConvertItemType(xResolvedItemType.Value),
                    attributeAccessKey: this.m_ConvertAttributeKey(xAttributeAccessKey.Value)
                );
            }

            if ( dataType == typeof(IdedNonValueItemReferenceIdentifier) )
            {
                XElement xResolvedItemType = xData.Descendants("ResolvedItemType").First();
                XElement xAttributeAccessKey = xData.Descendants("AttributeAccessKey").First();

                return new IdedNonValueItemReferenceIdentifier(
                    resolvedItemType: this.m_ConvertItemType(xResolvedItemType.Value),
                    attributeAccessKey: this.m_ConvertAttributeKey(xAttributeAccessKey.Value)
                );
            }

            if ( dataType == typeof(ItemKeywordReferenceIdentifier) )
            {
                XElement xResolvedItemType = xData.Descendants("ResolvedItemType").First();

                return new ItemKeywordReferenceIdentifier(
                    resolvedItemType: this.m_ConvertItemType(xResolvedItemType.Value)
                );
            }

            if ( dataType == typeof(IdedValueItemReferenceIdentifier) )
            {
                XElement xResolvedItemType = xData.Descendants("ResolvedItemType").First();
                XElement xAttributeAccessKey = xData.Descendants("AttributeAccessKey").First();
                // The value key uses the same dotted "(id:type)" text as the attribute key, so
                // both go through m_ConvertAttributeKey.
                XElement xValueAccessKey = xData.Descendants("ValueAccessKey").First();

                return new IdedValueItemReferenceIdentifier(
                    resolvedItemType: this.m_ConvertItemType(xResolvedItemType.Value),
                    attributeAccessKey: this.m_ConvertAttributeKey(xAttributeAccessKey.Value),
                    valueAccessKey: this.m_ConvertAttributeKey(xValueAccessKey.Value)
                );
            }

            throw new ArgumentException(String.Format("Data type is not supported: {0}", dataType));
        }

        #endregion

        /// <summary>
        /// Turns an enum name into ItemTypeEnum via the wrapper, raising ArgumentException with the
        /// offending text when parsing fails.
        /// </summary>
        ItemTypeEnum m_ConvertItemType(string value)
        {
            ItemTypeEnum result;

            if (this.m_DotNetWrapper.EnumTryParse(value, true, out result) == false)
                throw new ArgumentException( String.Format("[{0}] is an invalid type", value) );

            return result;
        }

        /// <summary>
        /// Parses text of the form "(12:T1).(5:T2)": splitting on '.' gives two segments, and each
        /// is split on ':' and stripped of its parentheses, yielding id 12 with type name T1 and
        /// then id 5 with T2, kept in that order in the CompoundKey.
        /// </summary>
        CompoundKey m_ConvertAttributeKey(string value)
        {
            List<ReferenceIdentifierElement> converted;
            String itemID;
            String itemTypeStr;
            ItemTypeEnum itemType;
            ReferenceIdentifierElement element;
            String[] xValues;

            converted = new List<ReferenceIdentifierElement>();

            xValues = value.Split('.');

            for (int i_val = 0; i_val < xValues.Length; i_val++ )
            {
                // A segment without ':' leaves keyValue with one entry, so reading keyValue[1]
                // throws IndexOutOfRangeException; an empty input string does the same, because it
                // splits into one empty segment.
                String[] keyValue = xValues[i_val].Split(':');

                itemID      = keyValue[0].Replace("(", "");
                itemTypeStr = keyValue[1].Replace(")", "");

                if (this.m_DotNetWrapper.EnumTryParse(itemTypeStr, true, out itemType) == false)
                    throw new ArgumentException( String.Format("Invalid [{0}] type in refid", itemTypeStr) );

                // Convert.ToUInt32 throws FormatException for non-numeric ids and
                // OverflowException for values outside 0 to 4294967295.
                element = new ReferenceIdentifierElement(itemType, Convert.ToUInt32(itemID));

                converted.Add(element);
            }

            return new CompoundKey(converted);
        }
    }
}
