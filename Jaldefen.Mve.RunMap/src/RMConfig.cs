/*
 * Configuration for the map runner: it gives the base class an empty configSections schema and
 * exposes library paths, read from the global values and written through a core configuration
 * object made in Init.
 */
using System.Xml;

namespace Jaldefen.Mve.RunMap
{
    public class RMConfig
        : Mve.Core.AbstractConfig
    {
        private const string XML_LIBPATHS = "lib-paths";

        private Mve.Core.CoreConfig coreConfig;

        protected override void Init()
        {
            coreConfig = new Mve.Core.CoreConfig();
        }

        /// <summary>
        /// The schema is an empty configSections element, so no custom sections are declared.
        /// </summary>
        protected override System.Xml.XmlNode MakeXmlSchema()
        {
            XmlDocument xdoc = new XmlDataDocument();

            xdoc.LoadXml(
                "<configSections>"
                + "</configSections>"
             );

            return xdoc.DocumentElement;
        }

        #region Configuration

        // ======================
        // = Configuration XPath rules

        internal string[] LibPaths
        {
            get { return Mve.Core.Globals.LibPaths; }
            // Setting needs Init to have run first, since coreConfig is only assigned there.
            set
            {
                coreConfig.LibPaths = value;
            }
        }

        // = Configuration XPath rules
        // ======================
        #endregion
    }
}
