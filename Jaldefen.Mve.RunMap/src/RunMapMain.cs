using System;

using Jaldefen.Mve.Core;
using System.Threading;
using System.Windows.Forms;

namespace Jaldefen.Mve.RunMap
{
    class RunMapMain
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // With no map file given, only usage text is printed and nothing is started.
            if (args.Length < 1)
            {
                Console.WriteLine("Modular Virtual Environment 2 - RunMap");
                Console.WriteLine(
                    "RunMap is used to execute of MVE2 maps from command line.");
                Console.WriteLine();
                Console.WriteLine("Invalid number of arguments.");
                Console.WriteLine(
                    "Usage example: \"RunMap.exe mymap.xml [myothermap.xml ...]\"");
                Console.WriteLine();
                Console.WriteLine();

                Console.WriteLine("(c) 2004 - 2008 Example Institute");
            }
            else
            {
                // Creating a thread that will handle the GUI for the
                //simulators. See the MVE Programmer's guide to more
                //informations why form handling has to lie in one 
                //separate thread (answer is sth like: because of the way
                //VB.NET - and windows forms - handles method
                //invocation).
                Thread guiThread = new Thread(
                    delegate()
                    {
                        // The forms host must be created on this thread so every simulator window
                        // shares its message loop.
                        Globals.FormsHost = new FormsHost();
                        // Lets the GUI thread finish once its last simulator window closes, which
                        // in turn lets the final Join return.
                        Globals.FormsHost.CloseWithLastForm = true;

                        Application.Run(new RMApplicationContext(Globals.FormsHost));
                    }
                );

                // Drag and drop. We need to set the
                // apartment bit to be in STA mode.
                guiThread.SetApartmentState(ApartmentState.STA);
                guiThread.Start();

                // One runtime and one map module are reused for every file; each load replaces the
                // previous map.
                Runtime r = new Runtime();

                RMConfig configuration = new RMConfig();

                // set runtime params from configuration:
                r.DisplayModuleRunningTime = configuration.GetAppSettingsBoolValue(
                    "ShowRunningTime", false);

                MapModule mm = new MapModule();
                try
                {
                    foreach (string s in args)
                    {
                        Console.WriteLine(
                            "-------------------------------------------------------------------------------");
                        Console.WriteLine("Starting map: " + s);
                        mm.LoadFromXML(s);
                        r.Map = mm;

                        // A map without program lines is still executed once, for its set number
                        // of runs.
                        if (mm.Program.Count > 0)
                        {
                            for (int i = 0; i < mm.Program.Count; i++)
                            {
                                Console.WriteLine(
                                    "-------------------------------------------------------------------------------");
                                Console.WriteLine("Program line: " + (i + 1)
                                                  + " / " + mm.Program.Count);
                                // Program lines run in order, each with the full number of runs,
                                // e.g. 3 lines with 10 runs give 30 executions.
                                mm.gotoLine(i);
                                r.Execute(mm.NRuns);
                            }
                        }
                        else
                        {
                            r.Execute(mm.NRuns);
                        }

                        Console.WriteLine(
                            "-------------------------------------------------------------------------------");
                    }
                }
                catch (Exception e)
                {
                    // A failing map stops the remaining maps too, since the loop sits inside the
                    // try.
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    // Runs even after an error, so the log and setting are saved for partial work;
                    // the timestamped name keeps each run's log apart.
                    Globals.experimentLog.ExportXML(DateTime.Now.ToString("yyyyMMddHHmmss") + "_log.xml");
                    // save runtime params to configuration:
                    configuration.SetAppSettingsEntry("ShowRunningTime",
                                                      r.DisplayModuleRunningTime);

                    // quit after map has ended, only if there are no 
                    // forms (gui) opened.
                    if (Globals.FormsHost.ActiveFormsCount == 0)
                    {
                        Globals.FormsHost.Close();
                    }

                    Console.WriteLine("Waiting for forms...");
                    // Blocks until all simulator windows are closed, keeping the process alive
                    // while they are open.
                    guiThread.Join();
                }
            }
        }
    }
}
