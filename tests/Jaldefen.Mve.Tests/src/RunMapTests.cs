/*
 * Each test starts RunMap.exe under mono in a fresh temporary folder, writes map XML files there,
 * and checks what the program prints and the single log file it leaves behind. The constructor
 * creates the folder and Dispose deletes it, so nothing from one test reaches the next. Map builds
 * the map text from a short body, RunMap runs the program and returns its output and error text,
 * and Log loads the result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

using Xunit;

namespace Jaldefen.Mve.Tests
{
    /// <summary>
    /// RunMap.exe as its users start it: under Mono, in a folder of its own, on maps made here.
    /// The tests share RunMap.exe.config, so they run one after another.
    /// </summary>
    public class RunMapTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance, and so each test, a folder of its own.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "runmap-" + Guid.NewGuid());

        public RunMapTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Deletes recursively, removing the maps and the log with the folder.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Qualifies module types and adds the library attribute, so that type="StringSource"
        /// id="s" becomes type="Jaldefen.Mve.Strings.StringSource" library="Jaldefen.Mve.Strings"
        /// id="s". The nruns value is inserted without escaping.
        /// </summary>
        internal static string Map(string body, string nruns = "1")
        {
            return "<map nruns=\"" + nruns + "\">" + body.Replace("<module type=\"", "<module type=\"Jaldefen.Mve.Strings.")
                .Replace("\" id=", "\" library=\"Jaldefen.Mve.Strings\" id=") + "</map>";
        }

        /// <summary>
        /// One StringSource starting at "a", and a program whose two lines set its value to "b" and
        /// then "c".
        /// </summary>
        private const string TwoLines = "<module type=\"StringSource\" id=\"s\"><parameter name=\"Value\">a</parameter></module>"
            + "<program><line><parameter module=\"s\" name=\"Value\">b</parameter></line>"
            + "<line><parameter module=\"s\" name=\"Value\">c</parameter></line></program>";

        private string[] RunMap(params string[] maps)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RunMap.exe");
            // The exe path is quoted but the map names are joined with plain spaces, so a name
            // must not contain a space.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", maps))
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                string err = process.StandardError.ReadToEndAsync().Result;
                string output = process.StandardOutput.ReadToEnd();
                // WaitForExit returns false after 60 seconds, which fails the test with this
                // message; index 0 of the result is standard output and index 1 is standard error.
                Assert.True(process.WaitForExit(60000), "RunMap did not end");
                return new[] { output, err };
            }
        }

        private void Write(string name, string map)
        {
            File.WriteAllText(Path.Combine(dir, name), map);
        }

        private XmlDocument Log()
        {
            // The folder must hold exactly one file ending in _log.xml.
            string[] logs = Directory.GetFiles(dir, "*_log.xml");
            Assert.Single(logs);
            XmlDocument log = new XmlDocument();
            log.Load(logs[0]);
            return log;
        }

        [Fact]
        public void WithoutArgumentsPrintsUsage()
        {
            Assert.Contains("Usage example: \"RunMap.exe mymap.xml [myothermap.xml ...]\"", RunMap()[0]);
        }

        [Fact]
        public void RunsEachProgramLineNRunsTimesWritesTheLogAndEnds()
        {
            Write("m.xml", Map(TwoLines, "2"));
            string output = RunMap("m.xml")[0];
            Assert.Contains("Starting map: m.xml", output);
            Assert.Contains("Program line: 2 / 2", output);
            // Each line changes the value once; the second run of a line repeats it unchanged.
            XmlNodeList outputs = Log().SelectNodes("//output[@module='s']");
            Assert.Equal(2, outputs.Count);
            Assert.Equal("2 1 c", ((XmlElement)outputs[1]).GetAttribute("line") + " " + ((XmlElement)outputs[1]).GetAttribute("run") + " " + outputs[1].InnerText);
        }

        [Fact]
        public void ABrokenMapIsReportedAndTheMapsAfterItAreSkipped()
        {
            Write("good.xml", Map(TwoLines));
            Write("bad.xml", Map("<module type=\"NoSuchModule\" id=\"x\"/>"));
            // The bad map is placed between two good ones, so the third map shows whether
            // processing stops.
            string[] result = RunMap("good.xml", "bad.xml", "good.xml");
            Assert.Contains("map 'bad.xml': the library 'Jaldefen.Mve.Strings' has no type 'Jaldefen.Mve.Strings.NoSuchModule'", result[1]);
            // Only the output after the first mention of bad.xml is searched, so the first good
            // map's start is allowed; if bad.xml is never printed, IndexOf gives -1 and Substring
            // throws.
            Assert.DoesNotContain("Starting map: good.xml", result[0].Substring(result[0].IndexOf("bad.xml")));
            // The log holds only the first map's two outputs, one for each program line.
            Assert.Equal(2, Log().SelectNodes("//output").Count);
        }

        [Fact]
        public void ShowRunningTimePrintsModuleTimesAndIsWrittenBack()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RunMap.exe.config");
            // Null records that no config file existed, so the finally block deletes the file
            // rather than restoring it.
            string before = File.Exists(config) ? File.ReadAllText(config) : null;
            File.WriteAllText(config, "<configuration><appSettings><add key=\"ShowRunningTime\" value=\"true\"/></appSettings></configuration>");
            try
            {
                Write("m.xml", Map(TwoLines));
                Assert.Contains("  module 's' (Jaldefen.Mve.Strings.StringSource): ", RunMap("m.xml")[0]);
                // The capital "True" and the self-closing form show that RunMap saved the setting
                // back to the file.
                Assert.Contains("<add key=\"ShowRunningTime\" value=\"True\" />", File.ReadAllText(config));
            }
            finally
            {
                if (before == null)
                    File.Delete(config);
                else
                    File.WriteAllText(config, before);
            }
        }
    }
}
