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
   /// Describes a primitive floating point data serializer.
   /// </summary>
   public class PrimitiveFloatingPointSerializer : IDataSerializer
   {
      #region PrimitiveFloatingPointSerializer

      /// <summary>
      /// Only float and double; decimal is not handled here or by the non-floating-point
      /// serializer.
      /// </summary>
      private readonly IEnumerable<Type> m_SupportedTypes = new List<Type>() { typeof(float), typeof(double) };

      #endregion PrimitiveFloatingPointSerializer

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
      /// <exception cref="ArgumentException">Thrown if <paramref name="dataType"/> is not supported or bytes could not be retrieved.</exception>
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
               byte[] dataBytes;
               // BitConverter gives 8 bytes for a double and 4 for a float, in machine byte order,
               // so the stored bytes read back correctly only on a machine with the same
               // endianness.
               if (dataType == typeof(double))
               {
                  dataBytes = BitConverter.GetBytes((double)data);
               }
               else if (dataType == typeof(float))
               {
                  dataBytes = BitConverter.GetBytes((float)data);
               }
               else
               {
                  dataBytes = null;
               }

               if (dataBytes == null)
               {
                  throw new ArgumentException($@"Cannot get bytes for data {data} with type: {dataType}");
               }

               // The raw bytes are serialized as a byte[] rather than as the number, so the exact
               // bit pattern, including NaN and negative zero, is kept instead of a text form.
               var serializer = new XmlSerializer(dataBytes.GetType());
               serializer.Serialize(sw, dataBytes);
               // The buffer is read before the writer is disposed; this works only if the writer
               // has flushed into the stream by this point. ASCII decoding is enough because the
               // byte array is written as base64 text.
               xData.Add(XElement.Parse(Encoding.ASCII.GetString(memoryStream.ToArray(), 0, (int)memoryStream.Length)));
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
      /// <exception cref="ArgumentException">Thrown if <paramref name="dataType"/> is not supported or bytes could not be retrieved.</exception>
      public object Deserialize(Type dataType, XElement xSerializableData)
      {
         if (!IsSupported(dataType))
         {
            throw new ArgumentException($@"Data type is not supported: {dataType}");
         }

         object retval;
         // Descendants().First() takes the first element under "Data", which is the root written
         // by Serialize, and re-encodes it as ASCII for the XmlSerializer.
         using (MemoryStream memoryStream = new MemoryStream(Encoding.ASCII.GetBytes(xSerializableData.Descendants("Data").First().Descendants().First().ToString())))
         {
            var dataBytes = new XmlSerializer(typeof(byte[])).Deserialize(memoryStream) as byte[];

            if (dataType == typeof(double))
            {
               retval = BitConverter.ToDouble(dataBytes, 0);
            }
            else if (dataType == typeof(float))
            {
               retval = BitConverter.ToSingle(dataBytes, 0);
            }
            else
            {
               retval = null;
            }

            // retval is a boxed value in both supported branches, so this only catches the
            // unreachable unsupported case.
            if (retval == null)
            {
               throw new ArgumentException($@"Cannot convert bytes {dataBytes} to data with type: {dataType}");
            }
         }

         return retval;
      }

      #endregion IDataSerializer
   }
}
