/*
 * Turns the XML description that Build assembles in doc into output files: a documentation root
 * whose library elements hold type elements, each with summary, module, dataobject, port,
 * parameter and member children. The XHTML helpers render each page as one string through Page,
 * and Pages collects those strings by file name. WritePages saves them to a folder and, for HTML
 * Help, adds contents, index and project files, which WriteChm hands to an external compiler
 * inside a temporary folder. WriteMht packs the same pages and the resource files into one MIME
 * archive, while WriteAll and Rtf walk the whole tree into a single HTML page or RTF text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

using Jaldefen.Mve.Core;

namespace Jaldefen.Mve.MMDocCore
{
    /// <summary>
    /// The formats: XHTML pages, HTML Help, MIME HTML, one HTML file and RTF.
    /// </summary>
    public partial class LibrariesDoc
    {
        // The configuration of mmdoc, for the HTML Help compiler to run.
        private class CompilerConfig : AbstractConfig
        {
        }

        #region XHTML

        // The pages: index.html, a page for each library and for each type.
        private Dictionary<string, string> Pages()
        {
            // Keys are file names and values are whole XHTML pages; Dictionary.Add throws
            // ArgumentException when two names meet, for instance a library named like a type's
            // full name, or two libraries of the same name.
            Dictionary<string, string> pages = new Dictionary<string, string>();
            // The index uses file links (onePage false), so each entry points at another page of
            // this dictionary.
            pages.Add("index.html", Page(Title, w => WriteIndex(w, false)));
            foreach (XmlElement library in doc.DocumentElement.ChildNodes)
            {
                // Page calls each lambda at once, so the captured loop variable is still the
                // current library or type when its page is rendered.
                pages.Add(PageLink(library), Page(library.GetAttribute("name"), w => WriteLibrary(w, library, false)));
                foreach (XmlElement type in library.SelectNodes("type"))
                    pages.Add(PageLink(type), Page(type.GetAttribute("fullname"), w => WriteType(w, type)));
            }
            return pages;
        }

        private static string PageLink(XmlElement element)
        {
            // The element name decides which attribute is read: type "Ns.Filter" gives
            // Ns.Filter.html, while library "Filters" gives Filters.html.
            return element.GetAttribute(element.Name == "type" ? "fullname" : "name") + ".html";
        }

        private static string AnchorLink(XmlElement element)
        {
            // The anchor form of the same name for the one-page output: "Ns.Filter.html" becomes
            // "#Ns.Filter", which WriteLibrary and WriteType write, without the '#', as id
            // attributes.
            return "#" + PageLink(element).Replace(".html", "");
        }

        private static string Page(string title, Action<XmlWriter> body)
        {
            StringBuilder page = new StringBuilder();
            // The XML declaration is omitted, so the meta element below names the encoding,
            // matching the UTF-8 that callers use when they save the string.
            using (XmlWriter w = XmlWriter.Create(page, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                w.WriteDocType("html", "-//W3C//DTD XHTML 1.0 Strict//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", null);
                w.WriteStartElement("html", "http://www.w3.org/1999/xhtml");
                w.WriteStartElement("head");
                w.WriteStartElement("meta");
                w.WriteAttributeString("http-equiv", "Content-Type");
                w.WriteAttributeString("content", "text/html; charset=utf-8");
                w.WriteEndElement();
                w.WriteElementString("title", title);
                w.WriteEndElement();
                w.WriteStartElement("body");
                // The body writer adds the content; WriteEndDocument then closes every element
                // still open, body and html included, so body need not close them.
                body(w);
                w.WriteEndDocument();
            }
            // Read only after the using block has disposed the writer, which flushes its buffered
            // output into page.
            return page.ToString();
        }

        private void WriteIndex(XmlWriter w, bool onePage)
        {
            // The cast gives both branches one delegate type; anchors link within one page, file
            // names link between pages.
            Func<XmlElement, string> link = onePage ? (Func<XmlElement, string>)AnchorLink : PageLink;
            w.WriteElementString("h1", Title);
            w.WriteStartElement("ul");
            foreach (XmlElement library in doc.DocumentElement.ChildNodes)
            {
                w.WriteStartElement("li");
                Link(w, link(library), library.GetAttribute("name"));
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        private static void WriteLibrary(XmlWriter w, XmlElement library, bool onePage)
        {
            Func<XmlElement, string> link = onePage ? (Func<XmlElement, string>)AnchorLink : PageLink;
            w.WriteStartElement("h1");
            // Only the one-page output needs an id on the heading, because library pages are
            // otherwise reached by file name.
            if (onePage)
                w.WriteAttributeString("id", AnchorLink(library).Substring(1));
            w.WriteString("Library " + library.GetAttribute("name"));
            w.WriteEndElement();
            w.WriteStartElement("table");
            foreach (XmlElement type in library.SelectNodes("type"))
            {
                w.WriteStartElement("tr");
                w.WriteStartElement("td");
                Link(w, link(type), type.GetAttribute("name"));
                w.WriteEndElement();
                w.WriteElementString("td", type.GetAttribute("kind"));
                // Every type element has a summary child, since DescribeLibrary calls Summary for
                // each type even when the text is empty, so this indexer is not null.
                w.WriteElementString("td", type["summary"].InnerText);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        private static void WriteType(XmlWriter w, XmlElement type)
        {
            w.WriteStartElement("h2");
            // The id is written in both modes: on a type's own page it does no harm, and in the
            // one-page output it is the target of AnchorLink.
            w.WriteAttributeString("id", AnchorLink(type).Substring(1));
            w.WriteString(type.GetAttribute("name"));
            w.WriteEndElement();
            w.WriteElementString("p", type.GetAttribute("kind") + " " + type.GetAttribute("fullname"));
            w.WriteElementString("p", type["summary"].InnerText);
            // module and dataobject exist only on types of that kind that carry the matching
            // attribute; otherwise the indexer returns null and the section is left out.
            XmlElement module = type["module"];
            if (module != null)
            {
                w.WriteElementString("h3", "Module");
                w.WriteElementString("p", module.GetAttribute("description"));
                w.WriteElementString("p", "Author: " + module.GetAttribute("author"));
            }
            XmlElement dataObject = type["dataobject"];
            if (dataObject != null)
            {
                w.WriteElementString("h3", "Data object");
                w.WriteElementString("p", dataObject.GetAttribute("description"));
            }
            // Columns follow the attribute list and end with the text, so a port row reads, e.g.,
            // in | Source | System.Double[] | its description.
            Table(w, type, "port", "Ports", "direction", "name", "type");
            Table(w, type, "parameter", "Parameters", "name", "type");
            Table(w, type, "member", "Members", "signature");
        }

        // A table of the elements: their attributes, then their text.
        private static void Table(XmlWriter w, XmlElement type, string name, string heading, params string[] attributes)
        {
            // Selects the child elements with this name, such as every port of the type; when
            // there are none, both the heading and the table are skipped.
            XmlNodeList rows = type.SelectNodes(name);
            if (rows.Count == 0)
                return;
            w.WriteElementString("h3", heading);
            w.WriteStartElement("table");
            foreach (XmlElement row in rows)
            {
                w.WriteStartElement("tr");
                foreach (string attribute in attributes)
                    w.WriteElementString("td", row.GetAttribute(attribute));
                // Members have a summary child, whereas ports and parameters hold their
                // description as plain text, hence the fallback to InnerText.
                w.WriteElementString("td", row["summary"] != null ? row["summary"].InnerText : row.InnerText);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        private static void Link(XmlWriter w, string href, string text)
        {
            w.WriteStartElement("a");
            w.WriteAttributeString("href", href);
            w.WriteString(text);
            w.WriteEndElement();
        }

        // Everything in one page, for printing.
        private void WriteAll(XmlWriter w)
        {
            // The index and the library tables link to anchors, and the heading that WriteType
            // writes for each type carries the matching id, so every link stays inside this page.
            WriteIndex(w, true);
            foreach (XmlElement library in doc.DocumentElement.ChildNodes)
            {
                WriteLibrary(w, library, true);
                foreach (XmlElement type in library.SelectNodes("type"))
                    WriteType(w, type);
            }
        }

        #endregion

        #region HTML Help and MIME HTML

        /// <summary>
        /// With helpProject false only resources and pages are written; otherwise the contents
        /// (.hhc), index (.hhk) and project (.hhp) files follow for the HTML Help compiler.
        /// </summary>
        private void WritePages(string folder, bool helpProject)
        {
            Directory.CreateDirectory(folder);
            CopyResources(folder);
            foreach (KeyValuePair<string, string> page in Pages())
                File.WriteAllText(Path.Combine(folder, page.Key), page.Value, Encoding.UTF8);
            if (!helpProject)
                return;

            StringBuilder contents = new StringBuilder("<!DOCTYPE HTML PUBLIC \"-//IETF//DTD HTML//EN\">\n<HTML><BODY>\n<UL>\n");
            // Copied before any topic is added, so index shares only the header and the opening
            // list with contents.
            StringBuilder index = new StringBuilder(contents.ToString());
            // contents nests three levels: the title topic, the libraries in a list under it, and
            // each library's types in a list under that library; the index stays one flat list of
            // types.
            contents.Append(Topic(Title, "index.html")).Append("<UL>\n");
            foreach (XmlElement library in doc.DocumentElement.ChildNodes)
            {
                contents.Append(Topic(library.GetAttribute("name"), PageLink(library))).Append("<UL>\n");
                foreach (XmlElement type in library.SelectNodes("type"))
                {
                    contents.Append(Topic(type.GetAttribute("name"), PageLink(type)));
                    index.Append(Topic(type.GetAttribute("name"), PageLink(type)));
                }
                contents.Append("</UL>\n");
            }
            // Closes the title's list and the outer list; since each library closes its own, the
            // UL tags balance at two plus one per library.
            contents.Append("</UL>\n</UL>\n</BODY></HTML>\n");
            index.Append("</UL>\n</BODY></HTML>\n");
            string name = options.OutputName;
            File.WriteAllText(Path.Combine(folder, name + ".hhc"), contents.ToString());
            File.WriteAllText(Path.Combine(folder, name + ".hhk"), index.ToString());

            StringBuilder project = new StringBuilder("[OPTIONS]\nCompatibility=1.1 or later\n");
            project.Append("Compiled file=" + name + ".chm\nContents file=" + name + ".hhc\nIndex file=" + name + ".hhk\n");
            project.Append("Default topic=index.html\nDisplay compile progress=No\nLanguage=0x409 English (United States)\n");
            project.Append("Title=" + Title + "\n\n[FILES]\n");
            // Runs after the pages and resources are written but before the .hhp itself exists, so
            // the list holds every page and resource but not the project file; .hhc and .hhk are
            // left out here because [OPTIONS] names them.
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetExtension(file) != ".hhc" && Path.GetExtension(file) != ".hhk")
                    project.Append(Path.GetFileName(file) + "\n");
            }
            File.WriteAllText(Path.Combine(folder, name + ".hhp"), project.ToString());
        }

        private static string Topic(string name, string local)
        {
            // Name and Local are attribute values in double quotes, so both go through Escape.
            return "<LI><OBJECT type=\"text/sitemap\"><param name=\"Name\" value=\"" + Escape(name)
                   + "\"><param name=\"Local\" value=\"" + Escape(local) + "\"></OBJECT>\n";
        }

        private static string Escape(string text)
        {
            // & must be replaced first, because doing it later would turn the &lt; made from "<"
            // into &amp;lt;. Example: a<b & "c" becomes a&lt;b &amp; &quot;c&quot;.
            return text.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        // The HTML Help project, compiled by the program that the setting html-help-compiler
        // of mmdoc.exe.config names (hhc.exe when unset).
        private void WriteChm(string file)
        {
            // A GUID-named folder under the temporary path keeps separate runs apart; the finally
            // block deletes it along with everything the compiler made there.
            string folder = Path.Combine(Path.GetTempPath(), "mmdoc-" + Guid.NewGuid());
            string compiler = new CompilerConfig().GetAppSettingsEntry("html-help-compiler") ?? "hhc.exe";
            try
            {
                WritePages(folder, true);
                // The project name is quoted so that an output name with spaces stays one
                // argument; the compiler runs in folder because the project lists its files by
                // bare name.
                ProcessStartInfo start = new ProcessStartInfo(compiler, "\"" + options.OutputName + ".hhp\"")
                {
                    WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true
                };
                string report;
                try
                {
                    using (Process process = Process.Start(start))
                    {
                        // Standard output is read to the end before WaitForExit; waiting first
                        // could block both processes once the output pipe fills.
                        report = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                    }
                }
                catch (Win32Exception e)
                {
                    // Process.Start throws Win32Exception when the program can't be started, for
                    // instance when it is not found; this is rethrown as ArgumentException with
                    // the setting's name.
                    throw new ArgumentException("The HTML Help compiler '" + compiler
                        + "' can't be run (the setting html-help-compiler in mmdoc.exe.config names it): " + e.Message, e);
                }
                Console.Write(report);
                string chm = Path.Combine(folder, options.OutputName + ".chm");
                // Success is judged by the .chm file existing; the exit code is never read.
                if (!File.Exists(chm))
                    throw new ArgumentException("The HTML Help compiler '" + compiler + "' made no " + options.OutputName + ".chm");
                // The result is copied with overwrite before finally removes the temporary folder.
                File.Copy(chm, file, true);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        // One MIME HTML archive: the pages and the resource files, each a part.
        private void WriteMht(string file)
        {
            // Base64 text never contains '-' or '_', so no line inside a part body can be mistaken
            // for this boundary.
            const string boundary = "----=_NextPart_mmdoc";
            StringBuilder mht = new StringBuilder();
            mht.Append("MIME-Version: 1.0\r\nSubject: " + Title + "\r\n");
            mht.Append("Content-Type: multipart/related; boundary=\"" + boundary + "\"; type=\"text/html\"\r\n\r\n");
            // Pages come first, then every file of the resource folder, each part named by its
            // file name.
            List<KeyValuePair<string, byte[]>> parts = new List<KeyValuePair<string, byte[]>>();
            foreach (KeyValuePair<string, string> page in Pages())
                parts.Add(new KeyValuePair<string, byte[]>(page.Key, Encoding.UTF8.GetBytes(page.Value)));
            if (options.ResourceFolder != null)
            {
                foreach (string resource in Directory.GetFiles(options.ResourceFolder))
                    parts.Add(new KeyValuePair<string, byte[]>(Path.GetFileName(resource), File.ReadAllBytes(resource)));
            }
            foreach (KeyValuePair<string, byte[]> part in parts)
            {
                // Parts are typed by extension: .html files as UTF-8 HTML, everything else as
                // octet-stream.
                bool page = part.Key.EndsWith(".html");
                mht.Append("--" + boundary + "\r\n");
                mht.Append("Content-Type: " + (page ? "text/html; charset=\"utf-8\"" : "application/octet-stream") + "\r\n");
                // Content-Location gives each part its file name, so the relative links between
                // pages, such as Ns.Filter.html, resolve to the parts.
                mht.Append("Content-Transfer-Encoding: base64\r\nContent-Location: " + part.Key + "\r\n\r\n");
                // InsertLineBreaks splits the base64 text into lines of 76 characters, within
                // MIME's line length limit.
                mht.Append(Convert.ToBase64String(part.Value, Base64FormattingOptions.InsertLineBreaks) + "\r\n\r\n");
            }
            // The boundary followed by "--" ends the multipart body.
            mht.Append("--" + boundary + "--\r\n");
            // Part bodies are base64, which is plain ASCII.
            File.WriteAllText(file, mht.ToString(), Encoding.ASCII);
        }

        #endregion

        #region RTF

        private string Rtf()
        {
            // The header selects ANSI text and a font table with f0 sans serif (the default,
            // through \deff0) and f1 monospace; \fs20 sets a 10-point body, since RTF counts sizes
            // in half-points.
            StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss Arial;}{\\f1\\fmodern Courier New;}}\\fs20\n");
            // Formats are RTF control words: \b bold, \fsN size in half-points (36 is 18 point),
            // \sbN space before in twips, \liN left indent in twips (360 is a quarter inch), \i
            // italic and \f1 the monospace font.
            Paragraph(rtf, "\\b\\fs36", Title);
            foreach (XmlElement library in doc.DocumentElement.ChildNodes)
            {
                Paragraph(rtf, "\\b\\fs32\\sb360", "Library " + library.GetAttribute("name"));
                foreach (XmlElement type in library.SelectNodes("type"))
                {
                    Paragraph(rtf, "\\b\\fs28\\sb240", type.GetAttribute("name"));
                    Paragraph(rtf, "\\i", type.GetAttribute("kind") + " " + type.GetAttribute("fullname"));
                    Paragraph(rtf, "", type["summary"].InnerText);
                    XmlElement module = type["module"];
                    if (module != null)
                        Paragraph(rtf, "", "Module: " + module.GetAttribute("description") + " Author: " + module.GetAttribute("author"));
                    XmlElement dataObject = type["dataobject"];
                    if (dataObject != null)
                        Paragraph(rtf, "", "Data object: " + dataObject.GetAttribute("description"));
                    foreach (XmlElement port in type.SelectNodes("port"))
                        Paragraph(rtf, "\\li360", port.GetAttribute("direction") + " port " + port.GetAttribute("name") + " (" + port.GetAttribute("type") + "): " + port.InnerText);
                    foreach (XmlElement parameter in type.SelectNodes("parameter"))
                        Paragraph(rtf, "\\li360", "parameter " + parameter.GetAttribute("name") + " (" + parameter.GetAttribute("type") + "): " + parameter.InnerText);
                    foreach (XmlElement member in type.SelectNodes("member"))
                    {
                        // Each signature is set in the monospace font, with its summary indented
                        // twice as far (720 twips) below it.
                        Paragraph(rtf, "\\li360\\f1", member.GetAttribute("signature"));
                        // Every member element gets a summary child from Summary in
                        // DescribeLibrary.
                        Paragraph(rtf, "\\li720", member["summary"].InnerText);
                    }
                }
            }
            // Closes the group that {\rtf1 opened.
            return rtf.Append("}\n").ToString();
        }

        private static void Paragraph(StringBuilder rtf, string format, string text)
        {
            // Each paragraph is its own group, so its format ends at the closing brace and doesn't
            // carry into the next; the space ends the last control word, so text starting with a
            // digit isn't read as part of \fs36.
            rtf.Append("{\\pard" + format + " ");
            foreach (char c in text)
            {
                // Backslash and braces are RTF syntax, so each gets a backslash in front.
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c > 127)
                    rtf.Append("\\u" + (short)c + "?");
                else
                    rtf.Append(c);
            }
            // \par ends the paragraph, and the brace closes its group.
            rtf.Append("\\par}\n");
        }

        #endregion
    }
}
