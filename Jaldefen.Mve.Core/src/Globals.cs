using System;
using System.Threading;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// What the whole program shares: the host of module windows, the experiment log and the
    /// library folders.
    /// </summary>
    public static class Globals
    {
        private static readonly ManualResetEvent formsHostSet = new ManualResetEvent(false);
        private static FormsHost formsHost;

        /// <summary>
        /// The experiment log of this run of the program.
        /// </summary>
        public static ExperimentLog experimentLog = new ExperimentLog();

        /// <summary>
        /// The hidden window that module windows live on. The GUI thread sets it; a read waits
        /// until it is set.
        /// </summary>
        public static FormsHost FormsHost
        {
            get
            {
                formsHostSet.WaitOne();
                return formsHost;
            }
            set
            {
                formsHost = value;
                formsHostSet.Set();
            }
        }

        /// <summary>
        /// The library folders that map loading searches, from the core configuration.
        /// </summary>
        public static string[] LibPaths
        {
            get { return new CoreConfig().LibPaths; }
        }

        /// <summary>
        /// The name of the library (assembly) that holds a type.
        /// </summary>
        public static string GetLibraryName(Type type)
        {
            return type.Assembly.GetName().Name;
        }
    }
}
