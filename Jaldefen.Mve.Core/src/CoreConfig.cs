/*
 * Keeps library folders as the add entries of a lib-paths section in the configuration file, whose
 * declaration MakeXmlSchema hands to AbstractConfig.Load to add when missing; LibPaths reads and
 * replaces those entries.
 */
using System.Collections.Generic;
using System.Xml;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// The core's configuration: the folders where maps look for libraries.
    /// </summary>
    public class CoreConfig
        : AbstractConfig
    {
        private const string XML_LIBPATHS = "lib-paths";

        protected override XmlNode MakeXmlSchema()
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(
                "<configSections>"
                + "<section name=\"" + XML_LIBPATHS + "\" type=\"System.Configuration.NameValueSectionHandler\"/>"
                + "</configSections>");
            return xdoc.DocumentElement;
        }

        /// <summary>
        /// Library folders, kept in the section lib-paths of the configuration file.
        /// </summary>
        public string[] LibPaths
        {
            get
            {
                List<string> paths = new List<string>();
                foreach (XmlElement entry in GetSection(XML_LIBPATHS).SelectNodes("add"))
                    paths.Add(entry.GetAttribute("value"));
                return paths.ToArray();
            }
            set
            {
                // Clears the old entries, so setting replaces the list rather than merging into
                // it.
                GetSection(XML_LIBPATHS).RemoveAll();
                // Keys run path0, path1, ...; each SetKeyValue already writes the file.
                for (int i = 0; i < value.Length; i++)
                    SetKeyValue(XML_LIBPATHS, "path" + i, value[i]);
                // Needed for an empty array, where no SetKeyValue runs to save the cleared
                // section.
                Write();
            }
        }
    }
}
