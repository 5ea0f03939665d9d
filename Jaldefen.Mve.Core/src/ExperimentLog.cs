using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// Keeps what modules write and each changed output, each with its map, program line and
    /// run; ExportXML writes it as XML.
    /// </summary>
    public class ExperimentLog
    {
        private class Entry
        {
            public string Map, Module, Name, Text;
            public int Line, Run;
            public IDataObject Data;
        }

        private readonly List<Entry> entries = new List<Entry>();

        // Where the runtime is now; each new entry takes it.
        internal string Map;
        internal int Line, Run;

        internal void AddOutput(string module, string port, IDataObject data)
        {
            entries.Add(new Entry { Map = Map, Line = Line, Run = Run, Module = module, Name = port, Data = data });
        }

        internal void AddLog(string module, string key, string text)
        {
            entries.Add(new Entry { Map = Map, Line = Line, Run = Run, Module = module, Name = key, Text = text ?? "" });
        }

        /// <summary>
        /// Writes the log: an &lt;output&gt; element for each changed output, with the data as
        /// its WriteData writes it, and a &lt;log&gt; element for each entry of a module.
        /// </summary>
        public void ExportXML(string fileName)
        {
            using (XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("experiment-log");
                foreach (Entry entry in entries)
                {
                    writer.WriteStartElement(entry.Text == null ? "output" : "log");
                    writer.WriteAttributeString("map", entry.Map);
                    if (entry.Line > 0)
                        writer.WriteAttributeString("line", entry.Line.ToString());
                    writer.WriteAttributeString("run", entry.Run.ToString());
                    writer.WriteAttributeString("module", entry.Module);
                    writer.WriteAttributeString(entry.Text == null ? "port" : "key", entry.Name);
                    if (entry.Text != null)
                        writer.WriteString(entry.Text);
                    else if (entry.Data != null)
                    {
                        writer.WriteAttributeString("type", entry.Data.GetType().FullName);
                        writer.WriteAttributeString("library", string.Join(" ", entry.Data.LibNames));
                        entry.Data.WriteData(writer);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
