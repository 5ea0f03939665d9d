/*
 * Loads a map of modules from XML, wires the modules together and replays the map's program.
 * LoadFromXML creates each module by reflection, applies its settings, checks the port types of
 * each connection, orders the modules so that feeders come first, and keeps the program lines.
 * gotoLine applies one line through the same Apply path, and Feed copies the outputs of a module's
 * feeders into its inputs. The modules, connections and Order exist only after LoadFromXML, so it
 * must be called first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// A map read from an XML file: modules with their parameters and input data, connections
    /// from out ports to in ports, the number of runs and a program whose lines set parameters
    /// and input data.
    /// <code>
    /// &lt;map nruns="2"&gt;
    ///   &lt;module id="n" type="Jaldefen.Mve.Strings.FileNameComposer" library="Jaldefen.Mve.Strings"&gt;
    ///     &lt;parameter name="AddLeadingZeros"&gt;true&lt;/parameter&gt;
    ///     &lt;input port="Number"&gt;&lt;data type="Jaldefen.Mve.Numerics.Integer" library="Jaldefen.Mve.Numerics"&gt;7&lt;/data&gt;&lt;/input&gt;
    ///   &lt;/module&gt;
    ///   &lt;connection from="s" out="String" to="n" in="Prefix"/&gt;
    ///   &lt;program&gt;&lt;line&gt;&lt;parameter module="n" name="NumberLength"&gt;4&lt;/parameter&gt;&lt;/line&gt;&lt;/program&gt;
    /// &lt;/map&gt;
    /// </code>
    /// </summary>
    public class MapModule
    {
        private class Connection
        {
            public Module From, To;
            public string Out, In;
        }

        private string fileName;
        private Dictionary<string, Module> modules;
        private List<Connection> connections;

        /// <summary>The modules, each after the modules that feed it.</summary>
        internal List<Module> Order;

        /// <summary>The program line applied last, from 1; 0 before any.</summary>
        internal int CurrentLine;

        /// <summary>
        /// How many times a run executes the map.
        /// </summary>
        public int NRuns { get; private set; }

        /// <summary>
        /// The map's program lines.
        /// </summary>
        public List<XmlElement> Program { get; private set; }

        internal string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// Loads a map; it replaces the map loaded before.
        /// </summary>
        public void LoadFromXML(string file)
        {
            // Every field is replaced before the try, so a failed load leaves the earlier map gone
            // and this one partly filled.
            fileName = file;
            modules = new Dictionary<string, Module>();
            connections = new List<Connection>();
            Order = new List<Module>();
            Program = new List<XmlElement>();
            CurrentLine = 0;
            NRuns = 1;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                XmlElement root = doc.DocumentElement;
                if (root.Name != "map")
                    throw new MveException(this, "the root element is <" + root.Name + ">, not <map>");
                // Without nruns the map runs once. A value that is not an integer makes XmlConvert
                // throw, and the catch below wraps that.
                if (root.HasAttribute("nruns"))
                    NRuns = XmlConvert.ToInt32(root.GetAttribute("nruns"));

                List<Module> inMapOrder = new List<Module>();
                foreach (XmlElement element in root.SelectNodes("module"))
                {
                    string id = element.GetAttribute("id");
                    // A module with no id attribute reads as the empty string, so two such modules
                    // clash here.
                    if (modules.ContainsKey(id))
                        throw new MveException(this, "there are two modules with the id '" + id + "'");
                    Type type = FindType(element);
                    if (!typeof(Module).IsAssignableFrom(type))
                        throw new MveException(this, type.FullName + " is not a module");
                    // The true argument lets a non-public parameterless constructor serve as well
                    // as a public one.
                    Module module = (Module)Activator.CreateInstance(type, true);
                    module.Name = id;
                    modules.Add(id, module);
                    inMapOrder.Add(module);
                    foreach (XmlElement setting in element.ChildNodes.OfElements())
                        Apply(module, setting);
                }

                foreach (XmlElement element in root.SelectNodes("connection"))
                {
                    Connection c = new Connection
                    {
                        From = GetModule(element.GetAttribute("from")), Out = element.GetAttribute("out"),
                        To = GetModule(element.GetAttribute("to")), In = element.GetAttribute("in")
                    };
                    Type outType = GetPortType(c.From, c.From.OutPorts, c.Out, "output");
                    Type inType = GetPortType(c.To, c.To.InPorts, c.In, "input");
                    // The out port's type must equal, derive from or implement the in port's type.
                    // For example, an in port typed IDataObject accepts any data out port, but the
                    // reverse pairing is refused.
                    if (!inType.IsAssignableFrom(outType))
                        throw new MveException(this, "the connection from " + c.From + " port '" + c.Out + "' to "
                            + c.To + " port '" + c.In + "' joins " + outType.FullName + " to " + inType.FullName);
                    connections.Add(c);
                }

                // Each pass takes the first remaining module, in map order, that no connection
                // feeds from a module still remaining. For s → n, pass one takes s and pass two
                // takes n. With a → b and b → a, or a module connected to itself, no module
                // qualifies and the cycle is reported.
                while (inMapOrder.Count > 0)
                {
                    Module next = inMapOrder.Find(m => !connections.Exists(c => c.To == m && inMapOrder.Contains(c.From)));
                    if (next == null)
                        throw new MveException(this, "the connections form a cycle");
                    Order.Add(next);
                    inMapOrder.Remove(next);
                }

                // Lines are only collected here; gotoLine applies them.
                foreach (XmlElement line in root.SelectNodes("program/line"))
                    Program.Add(line);
            }
            catch (Exception e) when (!(e is MveException))
            {
                // The filter lets MveException pass through untouched; anything else, such as an
                // XML parse error, is wrapped with this map as its source.
                throw new MveException(this, e.Message, e);
            }
        }

        /// <summary>
        /// Applies the program line i (from 0): its parameters and input data.
        /// </summary>
        public void gotoLine(int i)
        {
            // Each setting names its module in a module attribute and is otherwise applied like a
            // setting inside <module>. An index outside Program throws
            // ArgumentOutOfRangeException, which is not wrapped.
            foreach (XmlElement setting in Program[i].ChildNodes.OfElements())
                Apply(GetModule(setting.GetAttribute("module")), setting);
            // CurrentLine counts from 1, so applying index 0 sets it to 1.
            CurrentLine = i + 1;
        }

        /// <summary>
        /// Gives the module the outputs of the modules that feed it; each input must have data.
        /// </summary>
        internal void Feed(Module module)
        {
            foreach (Connection c in connections)
            {
                bool same;
                // Only ports present in the source's OutputsSet are passed on, with the negated
                // stored flag as SetInput's third argument. An output the source has not set
                // leaves the input untouched by this loop.
                if (c.To == module && c.From.OutputsSet.TryGetValue(c.Out, out same))
                    module.SetInput(c.In, c.From.Outputs[c.Out], !same);
            }
            // This check runs after all connections are applied, so an input given by data in the
            // map or in a program line also counts.
            foreach (string port in module.InPorts.Keys)
            {
                if (!module.HasInput(port))
                    throw new MveException(module, "input port '" + port + "' has no data: neither a connection nor data gives it");
            }
        }

        // Sets a <parameter name="..">value</parameter> or an <input port=".."><data ../></input>.
        private void Apply(Module module, XmlElement setting)
        {
            // An <input> is named by its port attribute and anything else by its name attribute; a
            // missing attribute reads as the empty string.
            string name = setting.GetAttribute(setting.Name == "input" ? "port" : "name");
            if (setting.Name == "input")
            {
                Type portType = GetPortType(module, module.InPorts, name, "input");
                XmlElement data = setting["data"];
                if (data == null)
                    throw new MveException(this, "the input '" + name + "' of " + module + " has no <data>");
                IDataObject value = ReadData(data);
                if (!portType.IsInstanceOfType(value))
                    throw new MveException(this, "input port '" + name + "' of " + module + " takes " + portType.FullName + ", not " + value.GetType().FullName);
                // Data given in the map or a program line always passes true as the third
                // argument.
                module.SetInput(name, value, true);
            }
            else if (setting.Name == "parameter")
            {
                // GetProperty with no binding flags finds only public properties, instance or
                // static.
                PropertyInfo property = module.GetType().GetProperty(name);
                if (property == null || !property.CanWrite)
                    throw new MveException(this, module + " has no parameter '" + name + "'");
                try
                {
                    // The converter parses the text culture-invariantly, so "true" gives a bool
                    // and "4" gives an int on any machine locale.
                    object value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(setting.InnerText);
                    property.SetValue(module, value, null);
                }
                catch (Exception e)
                {
                    // A throwing setter arrives wrapped in TargetInvocationException; unwrapping
                    // it puts the setter's own message into the MveException.
                    Exception cause = e is TargetInvocationException ? e.InnerException : e;
                    throw new MveException(this, "parameter '" + name + "' of " + module + ": " + cause.Message, cause);
                }
            }
            else
                throw new MveException(this, "<" + setting.Name + "> is neither a <parameter> nor an <input>");
        }

        private IDataObject ReadData(XmlElement element)
        {
            Type type = FindType(element);
            if (!typeof(IDataObject).IsAssignableFrom(type))
                throw new MveException(this, type.FullName + " is not a data object");
            IDataObject data = (IDataObject)Activator.CreateInstance(type, true);
            // The element is parsed again from its OuterXml, and MoveToContent leaves the reader
            // on the <data> element itself, where ReadData expects it.
            XmlTextReader reader = new XmlTextReader(new StringReader(element.OuterXml));
            reader.MoveToContent();
            data.ReadData(reader);
            return data;
        }

        private Module GetModule(string id)
        {
            Module module;
            if (!modules.TryGetValue(id, out module))
                throw new MveException(this, "there is no module '" + id + "'");
            return module;
        }

        private Type GetPortType(Module module, Dictionary<string, Type> ports, string port, string kind)
        {
            Type type;
            if (!ports.TryGetValue(port, out type))
                throw new MveException(this, module + " has no " + kind + " port '" + port + "'");
            return type;
        }

        // The type named by the element's type attribute, from the library that its library
        // attribute names: <library>.dll in the program's folder, the map's folder or a folder
        // of Globals.LibPaths.
        private Type FindType(XmlElement element)
        {
            string typeName = element.GetAttribute("type");
            string library = element.GetAttribute("library");
            Assembly assembly = null;
            // The loop does not stop at a match, so if two loaded assemblies share the name, the
            // last one is used.
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded.GetName().Name == library)
                    assembly = loaded;
            }
            if (assembly == null)
            {
                // Folders are tried in this order: the program's base folder, the map file's
                // folder, then each library path; the first folder holding <library>.dll wins.
                // Each read of LibPaths builds a new CoreConfig.
                List<string> folders = new List<string> { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(Path.GetFullPath(fileName)) };
                folders.AddRange(Globals.LibPaths);
                string path = folders.Find(folder => File.Exists(Path.Combine(folder, library + ".dll")));
                if (path == null)
                    throw new MveException(this, "the library '" + library + "' is in none of " + string.Join(", ", folders));
                assembly = Assembly.LoadFrom(Path.Combine(path, library + ".dll"));
            }
            // A null result means the library has no type by that full name.
            Type type = assembly.GetType(typeName);
            if (type == null)
                throw new MveException(this, "the library '" + library + "' has no type '" + typeName + "'");
            return type;
        }

        public override string ToString()
        {
            // This is the form used in error messages, e.g. map 'a.xml'.
            return "map '" + fileName + "'";
        }
    }

    internal static class XmlNodeListExtensions
    {
        /// <summary>
        /// Yields lazily, walking the node list only as the caller iterates.
        /// </summary>
        public static IEnumerable<XmlElement> OfElements(this XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
            {
                if (node is XmlElement)
                    yield return (XmlElement)node;
            }
        }
    }
}
