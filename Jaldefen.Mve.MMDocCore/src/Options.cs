using System.Collections.Generic;

namespace Jaldefen.Mve.MMDocCore
{
    /// <summary>
    /// The formats of the documentation.
    /// </summary>
    public enum OutTypes
    {
        /// <summary>A folder of XHTML pages.</summary>
        Html,
        /// <summary>A compiled HTML Help file.</summary>
        Chm,
        /// <summary>One MIME HTML archive of the pages.</summary>
        Mht,
        /// <summary>The pages with the HTML Help project files.</summary>
        Hhc,
        /// <summary>One XML file.</summary>
        Xml,
        /// <summary>One HTML file, for printing.</summary>
        SimpleHtml,
        /// <summary>A document for word processors.</summary>
        Word,
        /// <summary>An RTF document.</summary>
        Rtf
    }

    /// <summary>
    /// What to document and how.
    /// </summary>
    public class Options
    {
        private readonly List<string> libraries = new List<string>();

        public Options()
        {
            IncludeProtected = true;
            OutputName = "library-doc";
            DestinationFolder = ".";
        }

        /// <summary>The format of the documentation.</summary>
        public OutTypes DocumentationType { get; set; }

        /// <summary>The name of the output folder or file.</summary>
        public string OutputName { get; set; }

        /// <summary>The folder that gets the output.</summary>
        public string DestinationFolder { get; set; }

        /// <summary>A folder whose files are copied into the output, or null.</summary>
        public string ResourceFolder { get; set; }

        /// <summary>The title of the documentation, or null.</summary>
        public string Title { get; set; }

        /// <summary>When true, missing comments and attributes are reported.</summary>
        public bool ShowWarnings { get; set; }

        /// <summary>When false, protected members are left out.</summary>
        public bool IncludeProtected { get; set; }

        /// <summary>The libraries: paths without the .dll and .xml extensions.</summary>
        public List<string> Libraries
        {
            get { return libraries; }
        }

        /// <summary>
        /// Adds a library: the path of its .dll and .xml files, without the extension.
        /// </summary>
        public void AddLibrary(string path)
        {
            libraries.Add(path);
        }
    }
}
