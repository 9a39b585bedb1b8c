/*
 * Maps an UndescribedUnits value to a Data element holding a single Value child and back again,
 * reading the text as an unsigned 32-bit integer.
 */
using System;
using System.Xml.Linq;
using System.Linq;

using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Data.Units;

namespace Velledex.CCS.Common.Data.Serialization.Implementation
{
    public class UndescribedUnitsSerializer : IDataSerializer
    {
        public bool IsSupported(Type dataType)
        {
            return dataType == typeof(UndescribedUnits);
        }

        public XElement Serialize(Type dataType, object data)
        {
            UndescribedUnits units;

            if (this.IsSupported(dataType) == false)
                throw new System.ArgumentException(String.Format("Data type is not supported: {0}", dataType));

            units = (UndescribedUnits)data;

            var xData = new XElement("Data");
            xData.Add(new XElement("Value", units.Value));

            return xData;
        }

        public Object Deserialize(Type dataType, XElement xSerializableData)
        {
            if (this.IsSupported(dataType) == false)
                throw new System.ArgumentException(String.Format("Data type is not supported: {0}", dataType));

            // Descendants skips the passed element itself, so the input must contain Data below
            // it; UInt32.Parse throws on negative, non-numeric or over-range text.
            return new UndescribedUnits( UInt32.Parse( xSerializableData.Descendants("Data").First().Descendants("Value").First().Value ) );
        }
    }

}
