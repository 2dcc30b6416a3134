/*
 * Converts objects of type T to and from XML through XmlSerializer. Strings and XmlDocuments are
 * deserialized by turning them into text and passing it through the TextReader overload.
 * Serialization writes T to a StringWriter, trims the text and loads it into an XmlDocument. The
 * static ReadFile and WriteFile wrap this for files: they catch every error and answer with a new
 * default T or with false.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TorleVio.Framework.Support {
    /// <summary>
    /// Summary description for XmlClassSerializer.
    /// </summary>
    public class XmlClassSerializer<T> {
        #region I. Declarations
        /// <summary>
        /// Created in the constructor for typeof(T) and replaced on each serialization. Deserialize
        /// uses whichever instance is current.
        /// </summary>
        private XmlSerializer serializer = null;
        private Type type = null;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Default Constructor
        /// </summary>
        public XmlClassSerializer() {
            type = typeof(T);
            serializer = new XmlSerializer(type);
        }
        #endregion

        #region DESERIALIZATION [PUBLIC]
        /// <summary>
        /// Returns a Class <T> from a string
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public T Deserialize(String xml) {
            return this.Deserialize(new StringReader(xml));
        }
        /// <summary>
        /// Returns a Class <T> from an XmlDocument
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public T Deserialize(XmlDocument doc) {
            // Goes through the document's OuterXml text rather than reading its nodes directly.
            return this.Deserialize(new StringReader(doc.OuterXml));
        }
        /// <summary>
        /// Returns a Class <T> from an IO TextReader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public T Deserialize(TextReader reader) {
            T data = (T)serializer.Deserialize(reader);
            // Closes the reader it was given, including one supplied by the caller, which can't be
            // used afterwards.
            reader.Close();
            return data;
        }
        #endregion

        #region SERIALIZATION [PUBLIC]
        public XmlDocument Serialize(T rootclass) {
            string xml = this.StringSerialize(rootclass);
            XmlDocument doc = new XmlDocument();
            // Keeps the whitespace text nodes from the serializer's indented output, so the
            // OuterXml that WriteFile saves keeps the same layout.
            doc.PreserveWhitespace = true;
            doc.LoadXml(xml);
            return doc;
        }
        #endregion

        #region SERIALIZATION [PRIVATE]
        private string StringSerialize(T rootclass) {
            string retVal = "";
            TextWriter writer = this.WriterSerialize(rootclass);
            retVal = writer.ToString();
            writer.Close();
            //remove whitespace from beg. and end.
            return retVal.Trim();
        }
        private TextWriter WriterSerialize(T rootclass) {
            TextWriter writer = new StringWriter();
            // A new serializer is built on every call and replaces the field.
            serializer = new XmlSerializer(type);
            serializer.Serialize(writer, rootclass);
            writer.Flush();
            return writer;
        }
        #endregion

        /// <summary>
        /// Any failure, such as a missing file, an unreadable file or invalid XML, yields a new T
        /// from its public parameterless constructor. If T has no such constructor, that exception
        /// escapes the catch.
        /// </summary>
        public static T ReadFile(string file) {
            XmlClassSerializer<T> manager = new XmlClassSerializer<T>();
            string xml;
            T config;
            try {
                xml = string.Empty;
                // StreamReader detects the encoding from a byte order mark, so UTF-16 files
                // written by WriteFile read back correctly.
                using (StreamReader reader = new System.IO.StreamReader(file)) {
                    xml = reader.ReadToEnd();
                    reader.Close();
                }
                config = manager.Deserialize(xml);
            } catch {
                config = Activator.CreateInstance<T>();
            }
            return config;
        }

        /// <summary>
        /// Returns true only after the whole write finished. Any exception gives false and its
        /// details are dropped.
        /// </summary>
        public static bool WriteFile(string file, T config) {
            bool bSuccess = false;
            XmlClassSerializer<T> manager = new XmlClassSerializer<T>();
            try {
                XmlDocument doc = manager.Serialize(config);
                string xml = doc.OuterXml;
                // false means overwrite; an existing file is truncated. UTF-16, as the declaration says.
                using (StreamWriter sw = new StreamWriter(file,false,System.Text.Encoding.Unicode)) {
                    sw.Write(xml.Trim());
                    sw.Flush();
                    sw.Close();
                }
                bSuccess=true;
            } catch { };
            return bSuccess;
        }
    }
}
