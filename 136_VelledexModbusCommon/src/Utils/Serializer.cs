/*
 * Converts objects of a reference type T to and from XML with XmlSerializer, either through a file
 * or an in-memory string. A new serializer is built on every call, and no state is kept between
 * calls. Any exception is caught and thrown again to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Velledex.Modbus.Common.Utils
{
    public class Serializer<T> where T : class
    {
        /// <summary>
        /// Serialize object to xml into given file path
        /// </summary>
        /// <param name="objectToSerialize"></param>
        /// <param name="filePath"></param>
        public static void Serialize(T objectToSerialize, string filePath)
        {
            try
            {
                // Uses the runtime type rather than T, so a derived object is written with its own
                // members; a null object fails here.
                XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                // Creates or overwrites the file, written as indented UTF-8.
                using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    serializer.Serialize(writer, objectToSerialize);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Serialize object to xml and produces xml string as output
        /// </summary>
        /// <param name="objectToSerialize"></param>
        public static string Serialize(T objectToSerialize)
        {
            string xml = string.Empty;
            try
            {
                using (StringWriter stringWriter = new StringWriter())
                {
                    XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                    // Because StringWriter reports UTF-16, the XML declaration in the returned
                    // string says utf-16 even though it is an ordinary .NET string.
                    serializer.Serialize(stringWriter, objectToSerialize);
                    xml = stringWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xml;
        }

        /// <summary>
        /// Deserialize object from given xml file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T Deserialize(string filePath)
        {
            T result = default(T);
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // With character checking off, characters the XML specification disallows are
                // accepted instead of raising an error.
                settings.CheckCharacters = false;
                using (XmlReader reader = XmlReader.Create(filePath, settings))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    object deserializeObj = ser.Deserialize(reader);
                    // If nothing is deserialized, result stays at default(T), which is null, and
                    // that is what the caller receives.
                    if (deserializeObj != null)
                    {
                        result = deserializeObj as T;
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                
                throw ex;
            }
            return result;
        }
    }
}
