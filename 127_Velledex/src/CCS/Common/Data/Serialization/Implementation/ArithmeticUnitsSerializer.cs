#region Using Directives

using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Data.Units;
using System;
using System.Linq;
using System.Xml.Linq;

#endregion

namespace Velledex.CCS.Common.Data.Serialization.Implementation
{
   /// <summary>
   /// Describes an ArithmeticUnits serializer.
   /// </summary>
   public class ArithmeticUnitsSerializer : IDataSerializer
   {
      #region IDataSerializer

      /// <summary>
      /// Determines whether a data type is supported by this serializer.
      /// </summary>
      /// <param name="dataType">The data type.</param>
      /// <returns><c>True</c> if type is supported, otherwise <c>false</c>.</returns>
      public bool IsSupported(Type dataType)
      {
         // Only the exact type matches; a subclass of ArithmeticUnits is not supported, so the
         // service will find no serializer for it.
         return dataType == typeof(ArithmeticUnits);
      }

      /// <summary>
      /// Serializes data to XML.
      /// </summary>
      /// <param name="dataType">The data type.</param>
      /// <param name="data">The data.</param>
      /// <returns>The data as a serialized XML element</returns>
      /// <exception cref="ArgumentException">Thrown if <paramref name="dataType"/> is not supported.</exception>
      public XElement Serialize(Type dataType, object data)
      {
         if (!IsSupported(dataType))
         {
            throw new ArgumentException($@"Data type is not supported: {dataType}");
         }

         // The cast throws InvalidCastException if data is not an ArithmeticUnits; a null passes
         // the cast and fails on the next line.
         var arithmeticUnitsData = (ArithmeticUnits)data;

         var xData = new XElement("Data");
         // The bool is written by LINQ to XML as "true" or "false", which bool.Parse reads back.
         xData.Add(new XElement("IsDefault", arithmeticUnitsData.IsDefault));
         xData.Add(new XElement("Value", arithmeticUnitsData.Value));

         return xData;
      }

      /// <summary>
      /// Deserializes XML serialized data.
      /// </summary>
      /// <param name="dataType">The data type.</param>
      /// <param name="xSerializableData">The X serializable data.</param>
      /// <returns>The deserialized data.</returns>
      /// <exception cref="ArgumentException">Thrown if <paramref name="dataType"/> is not supported.</exception>
      public object Deserialize(Type dataType, XElement xSerializableData)
      {
         if (!IsSupported(dataType))
         {
            throw new ArgumentException($@"Data type is not supported: {dataType}");
         }

         // Descendants searches the whole tree, so this takes the first "Data" element at any
         // depth inside the SerializableData wrapper; First throws if none exists.
         var xData = xSerializableData.Descendants("Data").First();
         var isDefault = bool.Parse(xData.Descendants("IsDefault").First().Value);
         // The value comes back as the raw element text, so it must be a string for the
         // constructor to round-trip.
         var value = xData.Descendants("Value").First().Value;

         return new ArithmeticUnits(isDefault, value);
      }

      #endregion
   }
}
