/*
 * Calls the entry point of the mmdoc assembly in the same process and checks its exit codes, its
 * console output and the files it writes for each output format and switch. Each test gets a fresh
 * temporary folder, deleted in Dispose. The constructor writes the help compiler entry into the
 * configuration before every test. Two undocumented types in this assembly are the targets of the
 * warning test, which documents this very assembly.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using Jaldefen.Mve.Core;
using Jaldefen.Mve.MMDoc;
using Jaldefen.Mve.Numerics;
using Xunit;

namespace Jaldefen.Mve.Tests
{
    /// <summary>
    /// Has no XML comment, no ModuleInfo attribute and no PortInfo on its port "In"; with -w each
    /// of these gives one of the warnings the warning test expects.
    /// </summary>
    public class UndocumentedModule : Module
    {
        public UndocumentedModule()
        {
            AddInPort("In", typeof(Integer));
        }

        public override void Execute()
        {
        }
    }

    /// <summary>
    /// Has no DataObject attribute, which gives the data object warning under -w.
    /// </summary>
    public class UndocumentedData : IDataObject
    {
        public void ReadData(XmlTextReader xmlTextReader) { }
        public void WriteData(XmlTextWriter xmlTextWriter) { }
        public IDataObject DeepCopy() { return this; }
        public bool CheckConsistence() { return true; }
        public string[] LibNames { get { return new string[0]; } }
    }

    /// <summary>
    /// mmdoc's Main on the project's own Strings library. The saved format lives in the
    /// configuration, so the tests run one after another.
    /// </summary>
    [Collection("configuration file")]
    public class MMDocTests : IDisposable
    {
        /// <summary>
        /// A library is given by its path without extension; the missing library test shows that
        /// mmdoc adds ".dll" itself.
        /// </summary>
        private static readonly string Strings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Jaldefen.Mve.Strings");
        /// <summary>
        /// The GUID keeps the output folders of separate test runs apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mmdoc-" + Guid.NewGuid());

        public MMDocTests()
        {
            Directory.CreateDirectory(dir);
            // Sets "html-help-compiler" to chmcmd in the configuration, the entry that the -chm
            // case relies on.
            new MMDocConfig().SetAppSettingsEntry("html-help-compiler", "chmcmd");
        }

        public void Dispose()
        {
            // A recursive delete, because the formats write whole folders as well as files.
            Directory.Delete(dir, true);
        }

        private string Out(string name)
        {
            return Path.Combine(dir, name);
        }

        // Runs mmdoc with the arguments; returns its exit code and what it printed.
        private static Tuple<int, string> MMDoc(params string[] args)
        {
            // Main prints to Console.Out, so output is swapped for a StringWriter to capture it.
            // The finally block puts the old writer back even when Invoke throws, so later tests
            // don't print into this writer.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The entry point of the assembly that holds MMDocConfig is mmdoc's Main. The args
                // array is wrapped in object[] because Main takes one string[] parameter, and the
                // int cast needs Main to return int. Exceptions thrown inside Main arrive as
                // TargetInvocationException.
                return Tuple.Create((int)typeof(MMDocConfig).Assembly.EntryPoint.Invoke(null, new object[] { args }), output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void WithoutArgumentsPrintsHelpAndWithoutLibraryNoResult()
        {
            // With no arguments at all mmdoc prints its usage and exits with 1. With switches but
            // no -l it exits with 0 and says it has nothing to produce.
            Tuple<int, string> help = MMDoc();
            Assert.Equal(1, help.Item1);
            Assert.Contains("Run: mmdoc.exe -l name_of_library [-l name_of_library...] [switches]", help.Item2);
            Tuple<int, string> none = MMDoc("-html", "-w");
            Assert.Equal(0, none.Item1);
            Assert.Contains("Program can't generate any result.", none.Item2);
        }

        [Theory]
        [InlineData("-html", "doc/Jaldefen.Mve.Strings.FileNameComposer.html")]
        [InlineData("-hhc", "doc/doc.hhp")]
        [InlineData("-chm", "doc.chm")]
        [InlineData("-mht", "doc.mht")]
        [InlineData("-xml", "doc.xml")]
        [InlineData("-lhtml", "doc.html")]
        [InlineData("-rtf", "doc.rtf")]
        [InlineData("-doc", "doc.doc")]
        public void EachFormatDocumentsTheModules(string format, string file)
        {
            // With -name ".../doc", -html and -hhc write into a folder named doc, and the other
            // formats write doc plus their extension, as the InlineData pairs show.
            Assert.Equal(0, MMDoc("-l", Strings, format, "-name", Out("doc")).Item1);
            string text = File.ReadAllText(Out(file));
            // The -hhc case checks the contents file together with one page. A -chm file whose
            // text does not start with "ITSF" becomes empty text, so the Contains check below
            // fails. Otherwise the file is read as ISO-8859-1, which turns each byte into one
            // char.
            if (format == "-hhc")
                text = File.ReadAllText(Out("doc/doc.hhc")) + File.ReadAllText(Out("doc/Jaldefen.Mve.Strings.FileNameComposer.html"));
            else if (format == "-chm")
                text = text.StartsWith("ITSF") ? File.ReadAllText(Out("doc.chm"), Encoding.GetEncoding("iso-8859-1")) : "";
            else if (format == "-mht")
            {
                Assert.Contains("Content-Location: Jaldefen.Mve.Strings.FileNameComposer.html", text);
                // Finds the MIME part of the module page and skips the blank line that ends its
                // headers (+4 for "\r\n\r\n"). The body runs up to the next blank line and is
                // decoded from base64 as UTF-8.
                int start = text.IndexOf("\r\n\r\n", text.IndexOf("Content-Location: Jaldefen.Mve.Strings.FileNameComposer.html")) + 4;
                text = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(start, text.IndexOf("\r\n\r\n", start) - start)));
            }
            Assert.Contains("FileNameComposer", text);
            // For -chm and -hhc only the module name is checked. The other formats must also hold
            // the author text, a port description and a parameter description.
            if (format != "-chm" && format != "-hhc")
            {
                Assert.Contains("Pat Example", text);
                Assert.Contains("An MveString port that determines the first part of the resulting filename.", text);
                Assert.Contains("Sets whether or not leading zeros should be added to the beginning of the number", text);
            }
        }

        [Fact]
        public void NameTitleAndResourceFolderShapeTheOutput()
        {
            Directory.CreateDirectory(Out("res"));
            File.WriteAllText(Out("res/logo.txt"), "logo");
            // -title sets the page title of index.html, and -dir copies the resource folder's
            // files into the output folder "manual".
            MMDoc("-l", Strings, "-html", "-name", Out("manual"), "-title", "Strings manual", "-dir", Out("res"));
            Assert.Contains("<title>Strings manual</title>", File.ReadAllText(Out("manual/index.html")));
            Assert.Equal("logo", File.ReadAllText(Out("manual/logo.txt")));
        }

        [Fact]
        public void WarningsTellOfMissingCommentsAndAttributes()
        {
            string tests = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Jaldefen.Mve.Tests");
            // -w turns on the warnings; the same run without -w must print no "Warning" at all.
            string output = MMDoc("-l", tests, "-xml", "-name", Out("doc"), "-w").Item2;
            Assert.Contains("Warning: no comment for T:Jaldefen.Mve.Tests.UndocumentedModule", output);
            Assert.Contains("Warning: module Jaldefen.Mve.Tests.UndocumentedModule has no ModuleInfo attribute", output);
            Assert.Contains("Warning: port 'In' of module Jaldefen.Mve.Tests.UndocumentedModule has no PortInfo attribute", output);
            Assert.Contains("Warning: data object Jaldefen.Mve.Tests.UndocumentedData has no DataObject attribute", output);
            Assert.DoesNotContain("Warning", MMDoc("-l", tests, "-xml", "-name", Out("doc")).Item2);
        }

        [Fact]
        public void MembersInheritedFromTheFrameworkAreLeftOut()
        {
            string core = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Jaldefen.Mve.Core");
            // The core library has types derived from Form. Its own OnFormClosed must appear, but
            // no member marked as coming from Form or Control, and no warning may name a System
            // member.
            string output = MMDoc("-l", core, "-xml", "-name", Out("core"), "-w").Item2;
            string xml = File.ReadAllText(Out("core.xml"));
            Assert.Contains("OnFormClosed", xml);
            Assert.DoesNotContain("(from Form)", xml);
            Assert.DoesNotContain("(from Control)", xml);
            Assert.DoesNotContain(":System.", output);
        }

        [Fact]
        public void ProtectedMembersAreLeftOutOnRequest()
        {
            // Without -noprotected the protected SetOutput appears; with it, the word "protected"
            // must not appear anywhere in the XML.
            MMDoc("-l", Strings, "-xml", "-name", Out("all"));
            MMDoc("-l", Strings, "-xml", "-name", Out("public"), "-noprotected");
            Assert.Contains("protected Void SetOutput(String name, IDataObject data)", File.ReadAllText(Out("all.xml")));
            Assert.DoesNotContain("protected", File.ReadAllText(Out("public.xml")));
        }

        [Fact]
        public void TheLastFormatIsTheNextDefault()
        {
            // The second run gives no format and still writes RTF, because the last format used is
            // saved in the configuration; that is why these tests share a collection.
            MMDoc("-l", Strings, "-rtf", "-name", Out("first"));
            MMDoc("-l", Strings, "-name", Out("second"));
            Assert.StartsWith("{\\rtf1", File.ReadAllText(Out("second.rtf")));
        }

        [Fact]
        public void AMissingLibraryIsReportedWithExitCode3()
        {
            // A library whose .dll does not exist gives exit code 3 and a message naming the full
            // .dll path, with no space after the colon.
            Tuple<int, string> result = MMDoc("-l", Out("NoSuchLibrary"), "-xml", "-name", Out("doc"));
            Assert.Equal(3, result.Item1);
            Assert.Contains("Generating wasn't successful:The library file '" + Out("NoSuchLibrary") + ".dll' was not found.", result.Item2);
        }
    }
}
