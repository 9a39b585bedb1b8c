using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ModbusConfigurationTool.Utility
{
    /// <summary>
    /// class to Serialize
    /// </summary>
    /// <typeparam name="T">any class as T</typeparam>
    public class Serializer<T> where T : class
    {
        /// <summary>
        /// For Serialization of class T using XMLSerializer and save to file at given location
        /// </summary>
        /// <param name="objectToSerialize">any object of class T</param>
        /// <param name="filePath">file path to store the XML file</param>
        public static void Serialize(T objectToSerialize, string filePath)
        {
            try
            {
                // The runtime type is used, so a subclass of T is written with its own members.
                XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                // The file is written as indented UTF-8 and overwritten if it exists.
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

        ///<summary>
        ///For Serialization of class T using XMLSerializer into a string
        ///</summary>
        ///<param name="objectToSerialize">any object of class T</param>
        ///<returns>XML content as string</returns>
        public static string Serialize(T objectToSerialize)
        {
            string content = string.Empty;
            try
            {
                using (StringWriter writer = new StringWriter())
                {
                    // StringWriter reports UTF-16, so the XML declaration in the returned string
                    // names utf-16.
                    XmlSerializer serializer = new XmlSerializer(objectToSerialize.GetType());
                    serializer.Serialize(writer, objectToSerialize);
                    content = writer.ToString();
                    return content;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// For Deserialization (de-XMLSerializing) from XML file to class object of type T
        /// </summary>
        /// <param name="filePath">full path of the XML file</param>
        /// <returns>object of type T</returns>
        public static T Deserialize(string filePath)
        {
            // Stays null when the file holds no object or one that is not a T.
            T returnObject = null;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Characters outside the XML character range do not stop the read.
                settings.CheckCharacters = false;
                using (XmlReader xmlReader = XmlReader.Create(filePath, settings))
                {
                    // Deserializes by typeof(T), so the root element must match T itself.
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    object fileData = serializer.Deserialize(xmlReader);
                    if (fileData != null)
                        returnObject = fileData as T;
                    xmlReader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return returnObject;
        }
    }
}
