#region Using Directives

using Velledex.CCS.Common.Data.Serialization.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

#endregion

namespace Velledex.CCS.Common.Data.Serialization.Implementation
{
   /// <summary>
   /// Describes a primitive data serializer.
   /// </summary>
   public class PrimitiveNonFloatingPointSerializer : IDataSerializer
   {
      #region PrimitiveNonFloatingPointSerializer

      /// <summary>
      /// string sits here with the integer types because XmlSerializer handles all of them directly
      /// as element text.
      /// </summary>
      private readonly IEnumerable<Type> m_SupportedTypes = new List<Type>() { typeof(int), typeof(long), typeof(uint), typeof(ulong), typeof(string) };

      #endregion PrimitiveNonFloatingPointSerializer

      #region IDataSerializer

      /// <summary>
      /// Determines whether a data type is supported by this serializer.
      /// </summary>
      /// <param name="dataType">The data type.</param>
      /// <returns><c>True</c> if type is supported, otherwise <c>false</c>.</returns>
      public bool IsSupported(Type dataType)
      {
         return m_SupportedTypes.Any(e => e == dataType);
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

         var xData = new XElement("Data");
         using (MemoryStream memoryStream = new MemoryStream())
         {
            using (StreamWriter sw = new StreamWriter(memoryStream))
            {
               // XmlSerializer writes the value under its own root element, such as <int> or
               // <string>, which becomes the only child of "Data".
               var serializer = new XmlSerializer(dataType);
               serializer.Serialize(sw, data);
               // Reading the buffer while the writer is still open relies on the writer having
               // flushed into the stream. UTF-8 matches StreamWriter's default encoding, so
               // non-ASCII strings round-trip.
               xData.Add(XElement.Parse(Encoding.UTF8.GetString(memoryStream.ToArray(), 0, (int)memoryStream.Length)));
            }
         }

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

         object retval;
         // ToString drops the XML declaration and re-serializes only the inner element; UTF-8
         // bytes are given to the XmlSerializer to parse.
         using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xSerializableData.Descendants("Data").First().Descendants().First().ToString())))
         {
            var serializer = new XmlSerializer(dataType);
            // A null string gets an xsi:nil root from XmlSerializer, and it is read back as null.
            retval = serializer.Deserialize(memoryStream);
         }

         return retval;
      }

      #endregion IDataSerializer
   }
}
