/*
 * Converts objects to and from XML text with XmlSerializer. SerializeObject writes any object by
 * its runtime type, and DeSerializeSettings reads XML back into a Settings instance.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PST_Migrator_for_MS_Process
{
    class XML_Tasks
    {
        #region Settings
        /// <summary>
        /// Uses o.GetType(), so a subclass instance is written as its own type; a null argument
        /// throws before anything is written.
        /// </summary>
        public string SerializeObject(object o)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());
            StringWriter textWriter = new StringWriter();
            XmlWriter xmlWriter = XmlWriter.Create(textWriter);
            xmlSerializer.Serialize(xmlWriter, o);

            return textWriter.ToString();
        }
        /// <summary>
        /// Malformed XML, or a root element that does not match Settings, makes Deserialize throw
        /// InvalidOperationException, which is not caught here.
        /// </summary>
        public Settings DeSerializeSettings(string xml)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Settings));
            StringReader stringReader = new StringReader(xml);
            Settings set = (Settings)xmlSerializer.Deserialize(stringReader);

            //Cleanup classes just being used
            stringReader.Close();

            return set;
        }
        #endregion Settings

    }
}
