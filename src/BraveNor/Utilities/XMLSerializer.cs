/*
 * Converts objects to XML strings and back with XmlSerializer. The Serialize overloads funnel into
 * one that writes through an XmlWriter into an ExtentedStringWriter, so the declaration names the
 * chosen encoding; options cover indenting, omitting the declaration and dropping the default
 * namespace attributes. The string-based Deserialize overloads return default(T) for null or
 * whitespace input, and otherwise read the string back through a memory stream.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BraveNor.Utilities
{
    public class DeclarationObj
    {
        public string Encoding { get; set; }
        public string Standalone { get; set; }
        public string Version { get; set; }
    }

    public static class XMLSerializer
    {
        /// <summary>
        /// Defaults to UTF-8, no indent and no xsi/xsd namespace attributes.
        /// </summary>
        public static string Serialize<T>(T item)
        {
            return Serialize(item, true, false);
        }

        public static string Serialize<T>(T item, bool excludeNameSpace, bool indent = false)
        {
            return Serialize(item, Encoding.UTF8, excludeNameSpace, indent);
        }

        public static string Serialize<T>(T item, Encoding encoding, bool excludeNameSpace = false, bool indent = false, bool omitXmlDeclaration = false)
        {
            // A plain StringWriter reports UTF-16, and an XmlWriter over a TextWriter takes the
            // declared encoding from the writer rather than from settings, so this subclass makes
            // the declaration match the encoding.
            using (ExtentedStringWriter stringwriter = new ExtentedStringWriter(encoding))
            {
                var settings = new XmlWriterSettings()
                {
                    Indent = indent,
                    Encoding = encoding,
                    OmitXmlDeclaration = omitXmlDeclaration
                };

                using (var xmlWriter = XmlWriter.Create(stringwriter, settings))
                {
                    var xmlSerializer = new XmlSerializer(typeof(T));
                    XmlSerializerNamespaces namespaces = null;

                    if (excludeNameSpace)
                    {
                        namespaces = new XmlSerializerNamespaces();
                        // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                        // adding its default xmlns:xsi and xmlns:xsd attributes; passing null
                        // keeps them.
                        namespaces.Add("", "");
                    }

                    xmlSerializer.Serialize(xmlWriter, item, namespaces);
                    return stringwriter.ToString();
                }
            }
        }

        public static string SerializeWithType<T>(T item, Encoding encoding, bool excludeNameSpace = false, bool indent = false, bool omitXmlDeclaration = false)
        {
            using (ExtentedStringWriter stringwriter = new ExtentedStringWriter(encoding))
            {
                var settings = new XmlWriterSettings()
                {
                    Indent = indent,
                    Encoding = encoding,
                    OmitXmlDeclaration = omitXmlDeclaration
                };

                using (var xmlWriter = XmlWriter.Create(stringwriter, settings))
                {
                    // Uses the runtime type rather than T, so an object passed as a base type is
                    // written with its own members; a null item throws NullReferenceException
                    // here.
                    var xmlSerializer = new XmlSerializer(item.GetType());
                    XmlSerializerNamespaces namespaces = null;

                    if (excludeNameSpace)
                    {
                        namespaces = new XmlSerializerNamespaces();
                        namespaces.Add("", "");
                    }

                    xmlSerializer.Serialize(xmlWriter, item, namespaces);
                    return stringwriter.ToString();
                }
            }
        }

        public static T Deserialize<T>(string xmlString)
        {
            if (string.IsNullOrWhiteSpace(xmlString))
            {
                return default(T);
            }

            // Encoding.Unicode turns the string into UTF-16 little-endian bytes without a byte
            // order mark.
            using (MemoryStream memStm = new MemoryStream(Encoding.Unicode.GetBytes(xmlString)))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                return (T)xmlSerializer.Deserialize(memStm);
            }
        }

        public static T Deserialize<T>(string xmlString, Encoding encoding)
        {
            if (string.IsNullOrWhiteSpace(xmlString))
            {
                return default(T);
            }

            using (MemoryStream memStm = new MemoryStream(encoding.GetBytes(xmlString)))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                return (T)xmlSerializer.Deserialize(memStm);
            }
        }

        public static T DeserializeWithoutEncoding<T>(string xmlString)
        {
            if (string.IsNullOrWhiteSpace(xmlString))
            {
                return default(T);
            }

            using (var stream = new MemoryStream())
            {
                // Not disposed, since that would also close the memory stream; its default
                // encoding is UTF-8. Flush and the rewind below make the written bytes readable
                // from the start.
                var writer = new StreamWriter(stream);
                writer.Write(xmlString);
                writer.Flush();
                stream.Position = 0;

                var xmlSerializer = new XmlSerializer(typeof(T));
                return (T)xmlSerializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Reads from the stream's current position; the stream is not disposed here.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Non-generic form for a type known only at run time; the caller casts the result.
        /// </summary>
        public static object Deserialize(Stream stream, Type type)
        {
            var serializer = new XmlSerializer(type);
            return serializer.Deserialize(stream);
        }
    }

    /// <summary>
    /// Only the Encoding property differs from StringWriter; the text is still held in memory as a
    /// .NET string.
    /// </summary>
    public sealed class ExtentedStringWriter : StringWriter
    {
        private readonly Encoding stringWriterEncoding;

        public ExtentedStringWriter(Encoding desiredEncoding)
        {
            stringWriterEncoding = desiredEncoding;
        }

        /// <summary>
        /// Appends into the caller's StringBuilder instead of a new one.
        /// </summary>
        public ExtentedStringWriter(StringBuilder builder, Encoding desiredEncoding) : base(builder)
        {
            stringWriterEncoding = desiredEncoding;
        }

        public override Encoding Encoding
        {
            get { return stringWriterEncoding; }
        }
    }
}
