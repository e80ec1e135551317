/*
 * Converts Settings to and from XML text. SerializeObject builds its serializer for Settings and
 * adds an empty namespace mapping, so the root carries no xsi or xsd declarations. It returns the
 * XML or the literal "error". DeSerializeSettings expects a root element named Settings and
 * returns null on any failure, so callers must check for both markers.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Serialization;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;

namespace PST_Migrator_for_MS_Process
{
    class XML_Tasks
    {
        /// <summary>
        /// Passing anything other than a Settings instance makes Serialize throw, which is caught
        /// and turned into "error".
        /// </summary>
        public string SerializeObject(object o)
        {
            // Ref http://stackoverflow.com/questions/3340908/xmlserializer-omit-namespaces
            // https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer(v=vs.110).aspx
            // https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.serialize(v=vs.110).aspx
            // https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializernamespaces(v=vs.110).aspx
            try
            {
                string makeEmpty = "";
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(makeEmpty, makeEmpty);

                StringWriter outputStream = new StringWriter();

                XmlSerializer serializer = new XmlSerializer(typeof(Settings));

                using (var sw = new StringWriter())
                {
                    var xws = new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true };

                    using (var writer = XmlWriter.Create(sw, xws))
                    {
                        serializer.Serialize(outputStream, o, namespaces);
                        return outputStream.ToString();
                    }
                }
            }
            catch (Exception)
            {
                return "error";
            }
        }

        public Settings DeSerializeSettings(string xml)
        {
            try
            {
                // Naming the root explicitly ties parsing to an element called Settings; any other
                // root name throws, and the method returns null.
                XmlRootAttribute xRoot = new XmlRootAttribute();
                xRoot.ElementName = "Settings";
                xRoot.IsNullable = true;
                var deserializer = new XmlSerializer(typeof(Settings), xRoot);
                using (var xmlReader = new StringReader(xml))
                {
                    // The as cast also yields null if the result is not a Settings.
                    return deserializer.Deserialize(xmlReader) as Settings;
                }
            }
            catch (Exception)
            {
                return null;
            }

        }
    }

}
