/*
 * Wraps any object in a "SerializableData" element that holds the object's assembly-qualified type
 * name beside the XML made by one registered IDataSerializer. Deserialize reverses this by
 * resolving the stored type name and passing the whole element back to the matching serializer.
 * Both directions choose that serializer through GetSerializer, which asks each entry in the
 * shared list whether it supports the type. AddSerializer and GetSerializer take the same lock on
 * that list.
 */
#region Using Directives

using Velledex.CCS.Common.Data.Serialization.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

#endregion

namespace Velledex.CCS.Common.Data.Serialization.Implementation
{
   /// <summary>
   /// Describes a data serialization service.
   /// </summary>
   public class DataSerializationService : IDataSerializationService
   {
      #region DataSerializationService

      /// <summary>
      /// The caller's list is stored as given, not copied, so later changes the caller makes to it
      /// are seen here too.
      /// </summary>
      private readonly IList<IDataSerializer> m_Serializers;
      private readonly object m_SerializersLocker = new object();

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="serializers">The serializers.</param>
      /// <exception cref="ArgumentNullException">Thrown if paramter is null.</exception>
      public DataSerializationService(IList<IDataSerializer> serializers)
      {
         if (serializers == null)
         {
            throw new ArgumentNullException(nameof(serializers));
         }

         m_Serializers = serializers;
      }

      #endregion DataSerializationService

      #region IDataSerializationService

      /// <summary>
      /// Serializes the specified data.
      /// </summary>
      /// <param name="data">The data.</param>
      /// <returns>The serialized data.</returns>
      public XElement Serialize(object data)
      {
         if (data == null)
         {
            throw new ArgumentNullException(nameof(data));
         }

         var dataType = data.GetType();

         var xData = new XElement("SerializableData");

         // The assembly-qualified name is written so that Type.GetType in Deserialize can resolve
         // the type again from this text alone.
         xData.Add(new XElement("Type", dataType.AssemblyQualifiedName));
         var serializer = GetSerializer(dataType);
         xData.Add(serializer.Serialize(dataType, data));

         return xData;
      }

      /// <summary>
      /// Deserializes the specified data.
      /// </summary>
      /// <param name="xData">The data.</param>
      /// <returns>The deserialized data.</returns>
      public object Deserialize(XElement xData)
      {
         // Descendants searches at any depth and First takes the first match in document order; in
         // an element built by Serialize, this is the first child.
         var dataTypeName = xData.Descendants("Type").First().Value;
         var dataType = Type.GetType(dataTypeName);

         if (dataType == null)
         {
            // Type.GetType with only a name returns null, rather than throwing, when it cannot
            // resolve the name.
            throw new ArgumentException("Data type is null");
         }

         var serializer = GetSerializer(dataType);

         return serializer.Deserialize(dataType, xData);
      }

      /// <summary>
      /// Adds the serializer.
      /// </summary>
      /// <param name="serializer">The serializer.</param>
      public void AddSerializer(IDataSerializer serializer)
      {
         lock (m_SerializersLocker)
         {
            // Registering the same serializer twice is ignored, because duplicates would make the
            // SingleOrDefault lookup in GetSerializer throw for that serializer's types.
            if (!m_Serializers.Contains(serializer))
            {
               m_Serializers.Add(serializer);
            }
         }
      }

      #endregion IDataSerializationService

      #region Methods

      private IDataSerializer GetSerializer(Type dataType)
      {
         IDataSerializer dataSerializer = null;

         lock (m_SerializersLocker)
         {
            // SingleOrDefault throws InvalidOperationException if two registered serializers both
            // claim the type, so at most one may support each type. When none matches it returns
            // null, which is handled below.
            dataSerializer = m_Serializers.SingleOrDefault(s => s.IsSupported(dataType));
         }

         if (dataSerializer == null)
         {
            throw new KeyNotFoundException($@"Could not locate a serializer for type {dataType}.");
         }

         return dataSerializer;
      }

      #endregion Methods
   }
}
