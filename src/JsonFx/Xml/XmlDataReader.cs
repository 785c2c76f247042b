/*
 * Deserializes XML text into objects with XmlSerializer, behind the IDataReader interface, and
 * reports its content type as application/xml. The constructor requires an XmlReaderSettings
 * instance and keeps it for every call, and CreateSettings builds a default one. Each Deserialize
 * call wraps the input in a new XmlReader and creates a new XmlSerializer for the requested type.
 */
using System;
using System.Xml;
using JsonFx.Json;
using System.IO;
using System.Xml.Serialization;

namespace JsonFx.Xml
{
    public class XmlDataReader : IDataReader
    {
        #region Constants

        public const string XmlMimeType = "application/xml";

        #endregion Constants


        #region Fields

        private readonly XmlReaderSettings Settings;

        #endregion Fields


        #region Init

        public XmlDataReader(XmlReaderSettings settings, XmlSerializerNamespaces namespaces)
        {
            // Settings is the only required argument; passing null throws ArgumentNullException.
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.Settings = settings;

            if (namespaces == null)
            {
                namespaces = new XmlSerializerNamespaces();
                namespaces.Add(String.Empty, String.Empty);
            }
        }

        #endregion Init


        #region IDataReader Members

        public string ContentType
        {
            get { return XmlDataReader.XmlMimeType; }
        }

        public object Deserialize(System.IO.TextReader input, Type type)
        {
            // MoveToContent skips leading non-content nodes such as comments, whitespace and the
            // document type, stopping at the first content node where the serializer starts
            // reading.
            XmlReader reader = XmlReader.Create(input, this.Settings);
            reader.MoveToContent();

            XmlSerializer serializer = new XmlSerializer(type);
            return serializer.Deserialize(reader);
        }

        /// <summary>
        /// Creates a new instance of XmlReaderSettings
        /// </summary>
        /// <returns></returns>
        public static XmlReaderSettings CreateSettings()
        {
            // CloseInput false leaves the caller's TextReader open after reading, and
            // DtdProcessing.Prohibit makes any document containing a DOCTYPE throw an
            // XmlException.
            return new XmlReaderSettings()
            {
                CloseInput = false,
                ConformanceLevel = ConformanceLevel.Auto,
                IgnoreComments = true,
                IgnoreWhitespace = true,
                IgnoreProcessingInstructions = true,
                DtdProcessing = DtdProcessing.Prohibit
            };
        }

        #endregion IDataReader Members
    }
}
