/*
 * Builds one XML description of module libraries by reflection and hands it to the writers in the
 * other half of this class. Build reads each library as a pair of files, path.dll and path.xml,
 * loads the assembly and its compiler comments, and adds a library element with a type element for
 * every exported type. Modules also get their ports, found by constructing an instance, and their
 * settable public properties as parameters; every type and shown member gets a summary looked up
 * by documentation id. The comments field caches each assembly's comment file so that inherited
 * members find their text, and doc must be built before Title or any writer is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Jaldefen.Mve.Core;
using DataObjectAttribute = Jaldefen.Mve.Core.DataObjectAttribute;
using Module = Jaldefen.Mve.Core.Module;

namespace Jaldefen.Mve.MMDocCore
{
    /// <summary>
    /// Documentation of module libraries. Build reads each library (its .dll and the compiler's
    /// .xml documentation file beside it) into one XML description, then writes that in the
    /// format of the options.
    /// </summary>
    public partial class LibrariesDoc
    {
        private readonly Options options;
        /// <summary>
        /// One parsed comment file per assembly: DescribeLibrary fills it from the .xml given with
        /// each library, and Comments fills it for other assemblies from the file beside them.
        /// </summary>
        private readonly Dictionary<Assembly, XmlDocument> comments = new Dictionary<Assembly, XmlDocument>();
        /// <summary>
        /// Rebuilt by each Build; Title and every writer read it.
        /// </summary>
        private XmlDocument doc;

        public LibrariesDoc(Options options)
        {
            this.options = options;
        }

        /// <summary>
        /// Writes the documentation; a library that can't be found or loaded is an
        /// ArgumentException.
        /// </summary>
        public void Build()
        {
            doc = new XmlDocument();
            XmlElement root = doc.CreateElement("documentation");
            doc.AppendChild(root);
            List<string> names = new List<string>();
            // Each entry is a path without extension, e.g. bin/Filters, to which .dll and .xml are
            // added.
            foreach (string library in options.Libraries)
            {
                names.Add(Path.GetFileName(library));
                // DescribeLibrary has already appended this element to the root through Element;
                // AppendChild moves an existing child to the end, where it already is, so each
                // library still appears once.
                root.AppendChild(DescribeLibrary(library));
            }
            // Set before any writer runs, because Title reads this attribute; with no configured
            // title, libraries bin/A and bin/B give "Documentation of A, B".
            root.SetAttribute("title", options.Title ?? "Documentation of " + string.Join(", ", names));

            Directory.CreateDirectory(options.DestinationFolder);
            // Html and Hhc get no extension, so output names the folder that WritePages fills;
            // every other format writes one file.
            string output = Path.Combine(options.DestinationFolder, options.OutputName + Extension(options.DocumentationType));
            switch (options.DocumentationType)
            {
                case OutTypes.Html:
                    WritePages(output, false);
                    break;
                case OutTypes.Hhc:
                    WritePages(output, true);
                    break;
                case OutTypes.Chm:
                    WriteChm(output);
                    break;
                case OutTypes.Mht:
                    WriteMht(output);
                    break;
                case OutTypes.Xml:
                    CopyResources(options.DestinationFolder);
                    doc.Save(output);
                    break;
                case OutTypes.SimpleHtml:
                    CopyResources(options.DestinationFolder);
                    File.WriteAllText(output, Page(Title, w => WriteAll(w)), Encoding.UTF8);
                    break;
                case OutTypes.Rtf:
                    CopyResources(options.DestinationFolder);
                    File.WriteAllText(output, Rtf(), Encoding.ASCII);
                    break;
                case OutTypes.Word:
                    // RTF content, which word processors open as a document.
                    CopyResources(options.DestinationFolder);
                    File.WriteAllText(output, Rtf(), Encoding.ASCII);
                    break;
            }
            Console.WriteLine("Documentation written: " + output);
        }

        private static string Extension(OutTypes type)
        {
            switch (type)
            {
                case OutTypes.Chm: return ".chm";
                case OutTypes.Mht: return ".mht";
                case OutTypes.Xml: return ".xml";
                case OutTypes.SimpleHtml: return ".html";
                case OutTypes.Rtf: return ".rtf";
                case OutTypes.Word: return ".doc";
                // The folder formats, Html and Hhc, end here with no extension.
                default: return "";
            }
        }

        private string Title
        {
            // Empty until Build has set the root's title.
            get { return doc.DocumentElement.GetAttribute("title"); }
        }

        private void CopyResources(string folder)
        {
            // Without a resource folder nothing is copied; otherwise each file overwrites one of
            // the same name in the destination.
            if (options.ResourceFolder == null)
                return;
            foreach (string file in Directory.GetFiles(options.ResourceFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        }

        private void Warn(string warning)
        {
            if (options.ShowWarnings)
                Console.WriteLine("Warning: " + warning);
        }

        #region The description of the libraries

        private XmlElement DescribeLibrary(string library)
        {
            foreach (string extension in new[] { ".dll", ".xml" })
            {
                // Both files are checked before anything loads, so a missing comment file fails
                // early and is named in the message.
                if (!File.Exists(library + extension))
                    throw new ArgumentException("The library file '" + library + extension + "' was not found.");
            }
            Assembly assembly;
            XmlDocument comments = new XmlDocument();
            try
            {
                assembly = Assembly.LoadFrom(library + ".dll");
                comments.Load(library + ".xml");
                // Stored under the loaded assembly so that Comments returns this file for
                // inherited members instead of looking beside the assembly; the local variable
                // shadows the field, hence this.comments.
                this.comments[assembly] = comments;
            }
            catch (Exception e)
            {
                // Failing to load the assembly or to parse the XML both become an
                // ArgumentException naming the library, as Build's summary states.
                throw new ArgumentException("The library '" + library + "' can't be loaded: " + e.Message, e);
            }

            XmlElement element = Element(doc.DocumentElement, "library", "name", assembly.GetName().Name);
            // Ordinal order by full name gives the same output order on every run and in every
            // culture.
            List<Type> types = new List<Type>(assembly.GetExportedTypes());
            types.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));
            foreach (Type type in types)
            {
                XmlElement t = Element(element, "type", "name", type.Name, "fullname", type.FullName, "kind", Kind(type));
                // Types use ids such as T:Ns.Filter.
                Summary(t, comments, "T:" + Id(type));
                if (t.GetAttribute("kind") == "module")
                    DescribeModule(t, type);
                if (t.GetAttribute("kind") == "data object")
                {
                    DataObjectAttribute info = (DataObjectAttribute)Attribute.GetCustomAttribute(type, typeof(DataObjectAttribute));
                    if (info == null)
                        Warn("data object " + type.FullName + " has no DataObject attribute");
                    else
                        Element(t, "dataobject", "description", info.Description);
                }
                // Its own members and those it inherits from outside the framework (mscorlib and the
                // global assembly cache), such as a module's from Module.
                foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
                {
                    string access = Access(member);
                    // NonPublic is in the flags so that protected members are returned at all, and
                    // Access then drops private and internal ones. Protected members are skipped
                    // unless IncludeProtected is set, as are members declared in the core library
                    // or in any assembly of the global cache.
                    if (access == null || (access == "protected" && !options.IncludeProtected) || member.DeclaringType.Assembly == typeof(object).Assembly
                        || member.DeclaringType.Assembly.GlobalAssemblyCache)
                        continue;
                    // kind is the lower-case member type, e.g. "method"; the signature ends with "
                    // (from Module)" when the member is inherited.
                    XmlElement m = Element(t, "member", "kind", member.MemberType.ToString().ToLowerInvariant(), "name", member.Name,
                                           "signature", access + " " + Signature(member) + (member.DeclaringType == type ? "" : " (from " + member.DeclaringType.Name + ")"));
                    // The text is looked up in the declaring assembly's comments, so an inherited
                    // member such as GetInput reads the Core library's file.
                    Summary(m, Comments(member.DeclaringType.Assembly), MemberId(member));
                }
            }
            return element;
        }

        private void DescribeModule(XmlElement t, Type type)
        {
            ModuleInfoAttribute info = (ModuleInfoAttribute)Attribute.GetCustomAttribute(type, typeof(ModuleInfoAttribute));
            // A missing ModuleInfo attribute only produces a warning; the type is still
            // documented, without a module element.
            if (info == null)
                Warn("module " + type.FullName + " has no ModuleInfo attribute");
            else
                Element(t, "module", "author", info.Author, "description", info.Description);
            // An abstract module can't be instantiated, so its ports and parameters are not
            // listed.
            if (type.IsAbstract)
                return;

            Dictionary<string, string> portInfo = new Dictionary<string, string>();
            // Keyed by port name, so a later attribute for the same port replaces an earlier one.
            foreach (PortInfoAttribute port in Attribute.GetCustomAttributes(type, typeof(PortInfoAttribute)))
                portInfo[port.Port] = port.Description;
            // Ports exist only after the module's constructor has called AddInPort and AddOutPort,
            // so one instance is made; true allows a non-public parameterless constructor. Its
            // InPorts and OutPorts are readable here through InternalsVisibleTo.
            Module module = (Module)Activator.CreateInstance(type, true);
            foreach (string direction in new[] { "in", "out" })
            {
                foreach (KeyValuePair<string, Type> port in direction == "in" ? module.InPorts : module.OutPorts)
                {
                    string description;
                    if (!portInfo.TryGetValue(port.Key, out description))
                        Warn("port '" + port.Key + "' of module " + type.FullName + " has no PortInfo attribute");
                    // A port without PortInfo is still listed, with empty text.
                    Element(t, "port", "direction", direction, "name", port.Key, "type", port.Value.FullName).InnerText = description ?? "";
                }
            }
            foreach (PropertyInfo property in type.GetProperties())
            {
                // Public properties that have a set accessor count as parameters; their
                // Description attribute, when present, gives the text.
                if (!property.CanWrite)
                    continue;
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(property, typeof(DescriptionAttribute));
                Element(t, "parameter", "name", property.Name, "type", property.PropertyType.FullName).InnerText =
                    description == null ? "" : description.Description;
            }
        }

        private static string Kind(Type type)
        {
            // The order matters: a module that also implements IDataObject counts as a module,
            // interfaces, even ones derived from IDataObject, count as interface, and enums are
            // tested before the value-type check that would call them struct.
            if (typeof(Module).IsAssignableFrom(type))
                return "module";
            if (typeof(IDataObject).IsAssignableFrom(type) && !type.IsInterface)
                return "data object";
            if (type.IsInterface)
                return "interface";
            if (type.IsEnum)
                return "enum";
            if (type.IsValueType)
                return "struct";
            return typeof(Delegate).IsAssignableFrom(type) ? "delegate" : "class";
        }

        // "public" or "protected" for a member that the documentation shows, else null.
        private static string Access(MemberInfo member)
        {
            MethodBase method = member as MethodBase;
            // A property's access comes from its getter, or from its setter when it has no getter;
            // an event's access comes from its add accessor.
            if (member is PropertyInfo)
                method = ((PropertyInfo)member).GetGetMethod(true) ?? ((PropertyInfo)member).GetSetMethod(true);
            else if (member is EventInfo)
                method = ((EventInfo)member).GetAddMethod(true);
            else if (member is FieldInfo)
            {
                FieldInfo field = (FieldInfo)member;
                // protected internal (FamilyOrAssembly) counts as protected; internal and private
                // fields give null.
                return field.IsPublic ? "public" : field.IsFamily || field.IsFamilyOrAssembly ? "protected" : null;
            }
            // Accessors such as get_X or add_E have special names and are shown through their
            // property or event, so they are dropped; operators also have special names but are
            // kept, and constructors pass because they aren't MethodInfo.
            if (method == null || (member is MethodInfo && method.IsSpecialName && !method.Name.StartsWith("op_")))
                return null;
            return method.IsPublic ? "public" : method.IsFamily || method.IsFamilyOrAssembly ? "protected" : null;
        }

        private static string Signature(MemberInfo member)
        {
            // Parameter and return types use the short Type.Name, so a method reads, e.g., "static
            // Int32 Parse(String text)" and a constructor "Filter(String name)".
            List<string> parameters = new List<string>();
            if (member is MethodBase)
            {
                foreach (ParameterInfo p in ((MethodBase)member).GetParameters())
                    parameters.Add(p.ParameterType.Name + " " + p.Name);
            }
            switch (member.MemberType)
            {
                case MemberTypes.Constructor:
                    return member.DeclaringType.Name + "(" + string.Join(", ", parameters) + ")";
                case MemberTypes.Method:
                    return (((MethodInfo)member).IsStatic ? "static " : "") + ((MethodInfo)member).ReturnType.Name + " " + member.Name + "(" + string.Join(", ", parameters) + ")";
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType.Name + " " + member.Name;
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType.Name + " " + member.Name;
                case MemberTypes.Event:
                    return "event " + ((EventInfo)member).EventHandlerType.Name + " " + member.Name;
                // Any other kind, such as a nested type, shows only its name.
                default:
                    return member.Name;
            }
        }

        // The documentation file beside an assembly, or an empty one.
        private XmlDocument Comments(Assembly assembly)
        {
            XmlDocument xml;
            // An assembly seen before keeps its parsed file; otherwise the file beside the
            // assembly is loaded, or an empty document is cached when there is none, so every
            // lookup in it finds nothing.
            if (!comments.TryGetValue(assembly, out xml))
            {
                xml = new XmlDocument();
                string file = Path.ChangeExtension(assembly.Location, ".xml");
                if (File.Exists(file))
                    xml.Load(file);
                comments.Add(assembly, xml);
            }
            return xml;
        }

        private void Summary(XmlElement element, XmlDocument comments, string id)
        {
            XmlNode summary = comments.SelectSingleNode("/doc/members/member[@name='" + id + "']/summary");
            // Whitespace runs collapse to single spaces: "\n  Adds an\n  input port.\n" becomes
            // "Adds an input port.".
            string text = summary == null ? "" : Regex.Replace(summary.InnerText, @"\s+", " ").Trim();
            if (text.Length == 0)
                Warn("no comment for " + id);
            // The summary element is added even when empty, which the writers rely on when they
            // read type["summary"] and member["summary"].
            Element(element, "summary").InnerText = text;
        }

        // The compiler's documentation id of a member, e.g. M:Ns.Type.Method(System.String).
        private static string MemberId(MemberInfo member)
        {
            // Reflection names constructors .ctor and .cctor; ids write them as #ctor and #cctor
            // so that the dot doesn't read as a separator.
            string id = Id(member.DeclaringType) + "." + (member is ConstructorInfo ? member.Name.Replace('.', '#') : member.Name);
            // Non-methods take the first letter of their member type, e.g.
            // F:Jaldefen.Mve.Core.Module.Name for a field, P: for a property and E: for an event.
            if (!(member is MethodBase))
                return member.MemberType.ToString().Substring(0, 1) + ":" + id;
            List<string> parameters = new List<string>();
            foreach (ParameterInfo p in ((MethodBase)member).GetParameters())
                parameters.Add(Id(p.ParameterType));
            // A method without parameters has no parentheses, e.g.
            // M:Jaldefen.Mve.Core.Module.Execute, while AddInPort gives
            // M:Jaldefen.Mve.Core.Module.AddInPort(System.String,System.Type).
            if (parameters.Count > 0)
                id += "(" + string.Join(",", parameters) + ")";
            // Conversion operators can differ only in their result type, so the id appends it
            // after ~.
            if (member.Name == "op_Implicit" || member.Name == "op_Explicit")
                id += "~" + Id(((MethodInfo)member).ReturnType);
            return "M:" + id;
        }

        private static string Id(Type type)
        {
            // ref and out parameter types end in @, arrays in [].
            if (type.IsByRef)
                return Id(type.GetElementType()) + "@";
            if (type.IsArray)
                return Id(type.GetElementType()) + "[]";
            // Generic parameters are written by position: `0 for the type's first, ``0 for the
            // method's first.
            if (type.IsGenericParameter)
                return (type.DeclaringMethod == null ? "`" : "``") + type.GenericParameterPosition;
            // A constructed type drops the `n arity from its definition's name and lists its
            // arguments in braces: List<String> gives
            // System.Collections.Generic.List{System.String}.
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                List<string> arguments = new List<string>();
                foreach (Type argument in type.GetGenericArguments())
                    arguments.Add(Id(argument));
                string name = Id(type.GetGenericTypeDefinition());
                return name.Substring(0, name.IndexOf('`')) + "{" + string.Join(",", arguments) + "}";
            }
            // Nested types are joined with dots: for Ns.Outer+Inner, Id(Outer) is Ns.Outer,
            // cutting off the namespace and the leading dot leaves Outer, and the result is
            // Ns.Outer.Inner.
            return (type.Namespace == null ? "" : type.Namespace + ".")
                   + (type.DeclaringType == null ? type.Name : Id(type.DeclaringType).Substring((type.Namespace ?? "").Length).TrimStart('.') + "." + type.Name);
        }

        private XmlElement Element(XmlElement parent, string name, params string[] attributes)
        {
            XmlElement element = doc.CreateElement(name);
            // attributes come as name, value pairs; the new element is appended to parent and
            // returned so that callers can set its text or add children.
            for (int i = 0; i < attributes.Length; i += 2)
                element.SetAttribute(attributes[i], attributes[i + 1]);
            return (XmlElement)parent.AppendChild(element);
        }

        #endregion
    }
}
