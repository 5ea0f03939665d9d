/*
 * Builds map XML from pieces, writes it to a file and runs it through MapModule and Runtime line
 * by line. The experiment log is then exported and read back as short text entries. Each test owns
 * a temporary folder with a "maps" subfolder, which Dispose deletes. The log is global, so entries
 * are filtered by the map's file path, and entries from other tests' maps are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using Jaldefen.Mve.Core;
using Jaldefen.Mve.Numerics;
using Jaldefen.Mve.Strings;
using Xunit;

namespace Jaldefen.Mve.Tests
{
    /// <summary>
    /// Maps of the Strings modules run through the core as RunMap joins it: load, run each
    /// program line NRuns times, export the experiment log. The log is shared, so these tests
    /// run one after another.
    /// </summary>
    [Collection("configuration file")]
    public class MapTests : IDisposable
    {
        /// <summary>
        /// A data element for a fixed input value; string.Format fills {0} with the number or
        /// string.
        /// </summary>
        private const string Int = "<data type=\"Jaldefen.Mve.Numerics.Integer\" library=\"Jaldefen.Mve.Numerics\">{0}</data>";
        private const string Str = "<data type=\"Jaldefen.Mve.Strings.MveString\" library=\"Jaldefen.Mve.Strings\">{0}</data>";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "map-" + Guid.NewGuid());
        private readonly string maps;

        public MapTests()
        {
            // FullName is the absolute path, which the error test expects at the start of every
            // message.
            maps = Directory.CreateDirectory(Path.Combine(dir, "maps")).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // Runs the map as RunMap does; returns its log entries as "line run module name=value".
        private List<string> Run(string body, string nruns = "1")
        {
            // A fresh GUID name per call keeps the log filter below to this one map.
            string file = Path.Combine(maps, Guid.NewGuid() + ".xml");
            File.WriteAllText(file, RunMapTests.Map(body, nruns));
            MapModule mm = new MapModule();
            mm.LoadFromXML(file);
            Runtime r = new Runtime { Map = mm };
            // gotoLine selects a program line, then Execute runs it NRuns times; a map with no
            // program lines is still run once, for NRuns runs.
            for (int i = 0; i < mm.Program.Count; i++)
            {
                mm.gotoLine(i);
                r.Execute(mm.NRuns);
            }
            if (mm.Program.Count == 0)
                r.Execute(mm.NRuns);

            Globals.experimentLog.ExportXML(file + ".log");
            XmlDocument log = new XmlDocument();
            log.Load(file + ".log");
            List<string> entries = new List<string>();
            // Each entry reads "line run module port=value" or uses key in place of port. When the
            // map has no program lines, the line attribute is empty and TrimStart drops the
            // leading space, giving for example "1 s String=img".
            foreach (XmlElement e in log.DocumentElement.SelectNodes("*[@map='" + file + "']"))
            {
                entries.Add((e.GetAttribute("line") + " " + e.GetAttribute("run") + " " + e.GetAttribute("module") + " "
                             + e.GetAttribute("port") + e.GetAttribute("key") + "=" + e.InnerText).TrimStart());
            }
            return entries;
        }

        /// <summary>
        /// A FileNameComposer "n" with fixed Number and Suffix (".png") inputs and its Prefix fed
        /// by the output of StringSource "s". Extra parameter elements go in through attributes.
        /// </summary>
        private static string Composer(string attributes, string number)
        {
            return "<module type=\"FileNameComposer\" id=\"n\">" + attributes
                   + "<input port=\"Number\">" + string.Format(Int, number) + "</input>"
                   + "<input port=\"Suffix\">" + string.Format(Str, ".png") + "</input></module>"
                   + "<connection from=\"s\" out=\"String\" to=\"n\" in=\"Prefix\"/>";
        }

        private const string Source = "<module type=\"StringSource\" id=\"s\"><parameter name=\"Value\">img</parameter></module>";

        /// <summary>
        /// A DirectoryLister "d" on the test folder; index feeds its "File number" input.
        /// </summary>
        private string Lister(string attributes, string index)
        {
            return "<module type=\"DirectoryLister\" id=\"d\"><parameter name=\"DirName\">" + dir + "</parameter>" + attributes
                   + "<input port=\"File number\">" + string.Format(Int, index) + "</input></module>";
        }

        [Fact]
        public void FileNameComposerJoinsPrefixNumberAndSuffixWithOrWithoutLeadingZeros()
        {
            List<string> log = Run(Source + Composer("", "7")
                + "<program><line/><line><parameter module=\"n\" name=\"AddLeadingZeros\">true</parameter>"
                + "<parameter module=\"n\" name=\"NumberLength\">4</parameter></line></program>");
            Assert.Equal(new[] { "1 1 s String=img", "1 1 n Filename=img7.png", "2 1 n Filename=img0007.png" }, log);
        }

        [Fact]
        public void ModulesRunAfterTheModulesThatFeedThemAndRepeatNoUnchangedResult()
        {
            // The composer stands first in the map; three runs give each output once.
            Assert.Equal(new[] { "1 s String=img", "1 n Filename=img12345.png" },
                Run(Composer("<parameter name=\"AddLeadingZeros\">true</parameter>", "12345") + Source, "3"));
        }

        [Fact]
        public void DirectoryListerGivesTheIthFileOfTheSortedListing()
        {
            // The files are written out of order; the listing is sorted, and index 1 is the second
            // name, b.txt.
            foreach (string name in new[] { "c.txt", "a.txt", "b.txt" })
                File.WriteAllText(Path.Combine(dir, name), name);
            Assert.Equal(new[] { "1 d Directory=" + dir, "1 d File name=" + Path.Combine(dir, "b.txt") }, Run(Lister("", "1")));

            // With three files, index 3 is out of range and fails with the module named in the
            // message.
            MveException e = Assert.Throws<MveException>(() => Run(Lister("", "3")));
            Assert.Contains("module 'd' (Jaldefen.Mve.Strings.DirectoryLister): The directory contains less than 3 files.", e.Message);
        }

        [Fact]
        public void ReloadListsTheDirectoryOnEveryRunOfEveryProgramLine()
        {
            const string lines = "<program><line/><line/></program>";
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            // With Reload, the directory is listed on every run of every line: 2 lines × 3 runs =
            // 6 entries. Without it, one entry.
            Assert.Equal(6, Run(Lister("<parameter name=\"Reload\">true</parameter>", "0") + lines, "3").FindAll(s => s.Contains("Directory=")).Count);
            Assert.Single(Run(Lister("", "0") + lines, "3").FindAll(s => s.Contains("Directory=")));
        }

        /// <summary>
        /// One case for each kind of map error: a bad parameter value, an unknown type, a missing
        /// module, a missing port, mismatched port types, a cycle, and a required input left empty
        /// at run time.
        /// </summary>
        [Theory]
        [InlineData("<module type=\"FileNameComposer\" id=\"n\"><parameter name=\"NumberLength\">0</parameter></module>",
            "parameter 'NumberLength' of module 'n' (Jaldefen.Mve.Strings.FileNameComposer): module 'n' (Jaldefen.Mve.Strings.FileNameComposer): Number length must be greater or equal to one")]
        [InlineData("<module type=\"Nothing\" id=\"x\"/>", "the library 'Jaldefen.Mve.Strings' has no type 'Jaldefen.Mve.Strings.Nothing'")]
        [InlineData("<module type=\"StringSource\" id=\"s\"/><connection from=\"s\" out=\"String\" to=\"t\" in=\"Prefix\"/>", "there is no module 't'")]
        [InlineData("<module type=\"StringSource\" id=\"s\"/><module type=\"FileNameComposer\" id=\"n\"/><connection from=\"s\" out=\"Text\" to=\"n\" in=\"Prefix\"/>",
            "module 's' (Jaldefen.Mve.Strings.StringSource) has no output port 'Text'")]
        [InlineData("<module type=\"StringSource\" id=\"s\"/><module type=\"FileNameComposer\" id=\"n\"/><connection from=\"s\" out=\"String\" to=\"n\" in=\"Number\"/>",
            "joins Jaldefen.Mve.Strings.MveString to Jaldefen.Mve.Numerics.Integer")]
        [InlineData("<module type=\"FileNameComposer\" id=\"n\"/><module type=\"FileNameComposer\" id=\"m\"/><connection from=\"n\" out=\"Filename\" to=\"m\" in=\"Prefix\"/>"
                    + "<connection from=\"m\" out=\"Filename\" to=\"n\" in=\"Suffix\"/>", "the connections form a cycle")]
        [InlineData(Source + "<module type=\"FileNameComposer\" id=\"n\"/><connection from=\"s\" out=\"String\" to=\"n\" in=\"Prefix\"/>",
            "run 1: module 'n' (Jaldefen.Mve.Strings.FileNameComposer): input port 'Number' has no data")]
        public void AMapErrorSaysWhatAndWhere(string body, string message)
        {
            MveException e = Assert.Throws<MveException>(() => Run(body));
            Assert.StartsWith("map '" + maps, e.Message);
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void AStringWithTheEndOfCDataCannotBeWritten()
        {
            // "]]>" would end the CDATA section, so WriteData throws and quotes the string.
            XmlTextWriter writer = new XmlTextWriter(new StringWriter());
            MveException e = Assert.Throws<MveException>(() => new MveString("a]]>b").WriteData(writer));
            Assert.Equal("MveString: a]]>b: String that contains ']]>' as a substring cannot be serialized to XML", e.Message);
        }

        [Fact]
        public void AStringSourceWithoutValueGivesAnEmptyStringThatTheLogKeeps()
        {
            // A StringSource without a Value gives an empty string. The log keeps it as "String=",
            // and the composer gives just "7.png".
            Assert.Equal(new[] { "1 s String=", "1 n Filename=7.png" }, Run("<module type=\"StringSource\" id=\"s\"/>" + Composer("", "7")));
        }

        [Fact]
        public void NullMveStringReferencesCompareEqual()
        {
            // Uses MveString's own == and !=; a null left operand must compare without throwing.
            MveString none = null;
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.False(new MveString("a") == null);
        }

        [Fact]
        public void IntegersCompareAndCopyByValue()
        {
            // DeepCopy returns a new Integer, so changing the copy leaves i at 5; Equals compares
            // Value, so a new Integer(5) equals i.
            Integer i = new Integer(5);
            Integer copy = (Integer)i.DeepCopy();
            copy.Value = 6;
            Assert.Equal(new Integer(5), i);
            Assert.NotEqual(i, copy);
        }

        [Fact]
        public void ConfigurationIsWrittenThroughToTheFile()
        {
            CoreConfig config = new CoreConfig();
            // The setter writes through to the configuration file, so a fresh CoreConfig reads
            // back the int 12 as the string "12".
            config.SetAppSettingsEntry("test-key", 12);
            config.LibPaths = new[] { dir, "/x" };
            try
            {
                Assert.Equal("12", new CoreConfig().GetAppSettingsEntry("test-key"));
                Assert.Null(config.GetAppSettingsEntry("no-such-key"));
                // A missing key reads as null, and the bool getter returns the default it is
                // given.
                Assert.True(config.GetAppSettingsBoolValue("no-such-key", true));
                // Setting LibPaths also updates Globals.LibPaths and writes a lib-paths section
                // into the configuration file.
                Assert.Equal(new[] { dir, "/x" }, Globals.LibPaths);
                Assert.Contains("<section name=\"lib-paths\"", File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
            }
            finally
            {
                // Resets the paths in finally, so later tests don't see them in the shared
                // configuration.
                config.LibPaths = new string[0];
            }
        }
    }
}
