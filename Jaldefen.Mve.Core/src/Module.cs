using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// mmdoc documents the ports of modules.
[assembly: InternalsVisibleTo("Jaldefen.Mve.MMDocCore")]

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// A module of a map: it has in and out ports of given data types, and Execute computes its
    /// outputs from its inputs and parameters (public properties).
    /// </summary>
    public abstract class Module
    {
        /// <summary>The module's id in its map.</summary>
        internal string Name;

        internal readonly Dictionary<string, Type> InPorts = new Dictionary<string, Type>();
        internal readonly Dictionary<string, Type> OutPorts = new Dictionary<string, Type>();

        /// <summary>The last data set on each out port.</summary>
        internal readonly Dictionary<string, IDataObject> Outputs = new Dictionary<string, IDataObject>();

        /// <summary>The out ports set in the current run, each with whether its data is the same as before.</summary>
        internal readonly Dictionary<string, bool> OutputsSet = new Dictionary<string, bool>();

        private readonly Dictionary<string, IDataObject> inputs = new Dictionary<string, IDataObject>();
        private readonly HashSet<string> changedInputs = new HashSet<string>();
        private bool hasRun;

        /// <summary>
        /// Adds an input port that takes data of the type.
        /// </summary>
        protected void AddInPort(string name, Type type)
        {
            InPorts.Add(name, type);
        }

        /// <summary>
        /// Adds an output port that gives data of the type.
        /// </summary>
        protected void AddOutPort(string name, Type type)
        {
            OutPorts.Add(name, type);
        }

        /// <summary>
        /// The data on an input port.
        /// </summary>
        protected IDataObject GetInput(string name)
        {
            if (!InPorts.ContainsKey(name))
                throw new MveException(this, "there is no input port '" + name + "'");
            IDataObject data;
            inputs.TryGetValue(name, out data);
            return data;
        }

        /// <summary>
        /// Sets the data of an output port.
        /// </summary>
        protected void SetOutput(string name, IDataObject data)
        {
            SetOutput(name, data, false);
        }

        /// <summary>
        /// Sets the data of an output port; same tells that the data did not change since this
        /// module's last run, so the inputs it feeds stay unchanged.
        /// </summary>
        protected void SetOutput(string name, IDataObject data, bool same)
        {
            Type type;
            if (!OutPorts.TryGetValue(name, out type))
                throw new MveException(this, "there is no output port '" + name + "'");
            if (data != null && !type.IsInstanceOfType(data))
                throw new MveException(this, "output port '" + name + "' takes " + type.FullName + ", not " + data.GetType().FullName);
            if (data != null && !data.CheckConsistence())
                throw new MveException(this, "the data for output port '" + name + "' is not consistent");
            Outputs[name] = data;
            OutputsSet[name] = same;
        }

        /// <summary>
        /// True when no input changed since this module last ran; false on its first run.
        /// </summary>
        protected bool IsAllDataSame()
        {
            return hasRun && changedInputs.Count == 0;
        }

        /// <summary>
        /// Writes an entry into the experiment log, under this module's name.
        /// </summary>
        protected void WriteLog(string key, string value)
        {
            Globals.experimentLog.AddLog(Name, key, value);
        }

        /// <summary>
        /// Computes the module's outputs.
        /// </summary>
        public abstract void Execute();

        internal bool HasInput(string name)
        {
            return inputs.ContainsKey(name);
        }

        internal void SetInput(string name, IDataObject data, bool changed)
        {
            inputs[name] = data;
            if (changed)
                changedInputs.Add(name);
        }

        /// <summary>
        /// Executes the module once; afterwards its inputs count as unchanged.
        /// </summary>
        internal void Run()
        {
            OutputsSet.Clear();
            Execute();
            changedInputs.Clear();
            hasRun = true;
        }

        /// <summary>
        /// Names the module: its id in its map and its type.
        /// </summary>
        public override string ToString()
        {
            return "module '" + Name + "' (" + GetType().FullName + ")";
        }
    }
}
