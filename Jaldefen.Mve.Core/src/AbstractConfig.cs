using System;
using System.IO;
using System.Xml;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// Base of the programs' configurations. The settings live in the running program's own
    /// configuration file (e.g. RunMap.exe.config beside RunMap.exe), a .NET application
    /// configuration file with its &lt;configSections&gt; and &lt;appSettings&gt;; the file is made
    /// when it is missing.
    /// </summary>
    public abstract class AbstractConfig
    {
        private const string XML_APPSETTINGS = "appSettings";

        private readonly string fileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        private XmlDocument document;

        public AbstractConfig()
        {
            Init();
            Load();
        }

        /// <summary>
        /// Sets the defaults; runs before Load.
        /// </summary>
        protected virtual void Init()
        {
        }

        /// <summary>
        /// Reads the configuration file, adding the sections that MakeXmlSchema declares and the
        /// app settings where they are missing.
        /// </summary>
        protected virtual void Load()
        {
            document = new XmlDocument();
            bool changed = !File.Exists(fileName);
            if (changed)
                document.LoadXml("<configuration/>");
            else
                document.Load(fileName);

            XmlNode schema = MakeXmlSchema();
            XmlNode sections = document.DocumentElement.SelectSingleNode(schema.Name);
            if (sections == null)
            {
                sections = document.DocumentElement.PrependChild(document.CreateElement(schema.Name));
                changed = true;
            }
            foreach (XmlElement section in schema.SelectNodes("section"))
            {
                if (sections.SelectSingleNode("section[@name='" + section.GetAttribute("name") + "']") == null)
                {
                    sections.AppendChild(document.ImportNode(section, true));
                    changed = true;
                }
            }
            if (document.DocumentElement[XML_APPSETTINGS] == null)
            {
                document.DocumentElement.AppendChild(document.CreateElement(XML_APPSETTINGS));
                changed = true;
            }
            if (changed)
                Write();
        }

        /// <summary>
        /// The &lt;configSections&gt; element that declares the configuration's own sections.
        /// </summary>
        protected virtual XmlNode MakeXmlSchema()
        {
            return new XmlDocument().CreateElement("configSections");
        }

        /// <summary>
        /// Writes the configuration file.
        /// </summary>
        public virtual void Save()
        {
            Write();
        }

        /// <summary>
        /// The value of an app setting, or null when it is absent.
        /// </summary>
        public string GetAppSettingsEntry(string key)
        {
            XmlElement entry = FindEntry(GetSection(XML_APPSETTINGS), key);
            return entry == null ? null : entry.GetAttribute("value");
        }

        /// <summary>
        /// The value of an app setting as a bool, or defaultValue when it is absent.
        /// </summary>
        public bool GetAppSettingsBoolValue(string key, bool defaultValue)
        {
            string value = GetAppSettingsEntry(key);
            return value == null ? defaultValue : bool.Parse(value);
        }

        /// <summary>
        /// Sets an app setting and writes the file.
        /// </summary>
        public void SetAppSettingsEntry(string key, object value)
        {
            SetKeyValue(XML_APPSETTINGS, key, value.ToString());
        }

        /// <summary>
        /// Sets the entry with the key in the section and writes the file.
        /// </summary>
        public void SetKeyValue(string section, string key, string value)
        {
            XmlElement parent = GetSection(section);
            XmlElement entry = FindEntry(parent, key);
            if (entry == null)
            {
                entry = (XmlElement)parent.AppendChild(document.CreateElement("add"));
                entry.SetAttribute("key", key);
            }
            entry.SetAttribute("value", value);
            Write();
        }

        /// <summary>
        /// The section element of the configuration, made when missing.
        /// </summary>
        protected XmlElement GetSection(string section)
        {
            return document.DocumentElement[section]
                   ?? (XmlElement)document.DocumentElement.AppendChild(document.CreateElement(section));
        }

        /// <summary>
        /// Writes the configuration file as it is now.
        /// </summary>
        protected void Write()
        {
            document.Save(fileName);
        }

        private static XmlElement FindEntry(XmlElement section, string key)
        {
            foreach (XmlElement entry in section.SelectNodes("add"))
            {
                if (entry.GetAttribute("key") == key)
                    return entry;
            }
            return null;
        }
    }
}
