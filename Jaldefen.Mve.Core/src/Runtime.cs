using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// Runs a map: each run executes every module once, each after the modules that feed it.
    /// </summary>
    public class Runtime
    {
        /// <summary>
        /// When true, each module's running time is printed as it runs.
        /// </summary>
        public bool DisplayModuleRunningTime { get; set; }

        /// <summary>
        /// The map to run.
        /// </summary>
        public MapModule Map { get; set; }

        /// <summary>
        /// Runs the map nRuns times; the changed outputs go into the experiment log.
        /// </summary>
        public void Execute(int nRuns)
        {
            ExperimentLog log = Globals.experimentLog;
            for (int run = 1; run <= nRuns; run++)
            {
                log.Map = Map.FileName;
                log.Line = Map.CurrentLine;
                log.Run = run;
                foreach (Module module in Map.Order)
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    try
                    {
                        Map.Feed(module);
                        module.Run();
                    }
                    catch (Exception e)
                    {
                        throw new MveException(Map, (Map.CurrentLine > 0 ? "program line " + Map.CurrentLine + ", " : "")
                            + "run " + run + ": " + e.Message, e);
                    }
                    if (DisplayModuleRunningTime)
                        Console.WriteLine("  " + module + ": " + watch.Elapsed.TotalMilliseconds.ToString("0.000") + " ms");
                    foreach (KeyValuePair<string, bool> port in module.OutputsSet)
                    {
                        IDataObject data = module.Outputs[port.Key];
                        if (!port.Value)
                            log.AddOutput(module.Name, port.Key, data == null ? null : data.DeepCopy());
                    }
                }
            }
        }
    }
}
