/*
 * Picks one file from a directory by a zero-based index and outputs its path as a string. Execute
 * reads the directory only when Reload is set, DirName has changed, or IsAllDataSame reports
 * changed input. In that case it sorts the file paths, takes the entry at the "File number" input
 * and caches it. Otherwise it sends the cached result again with the extra flag set.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using Jaldefen.Mve.Core;
using Jaldefen.Mve.Numerics;
using System.Windows.Forms.Design;

namespace Jaldefen.Mve.Strings
{
    /// <summary>
    /// Lists directory contents.
    /// </summary>
    internal class DirectoryLister : Module
    {
        #region Parameters

        /// <summary>
        /// Starts true, so the first Execute always reads the directory.
        /// </summary>
        private bool paramsChanged = true;
        /// <summary>
        /// Name of the directory.
        /// </summary>
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DirName
        {
            set
            {
                this.dirName = value;
                // Only DirName raises the flag; changing Reload does not.
                this.paramsChanged = true;
            }
            get
            {
                return this.dirName;
            }
        }


        private string dirName = "";

        /// <summary>
        /// Set to true to reload the directory contents on every execution, even if all other parameters stay the same.
        /// </summary>
        public bool Reload
        {
            set
            {
                this.reload = value;
            }
            get
            {
                return this.reload;
            }
        }

        private bool reload = false;

        #endregion

        #region ports
        private string[] files;
        private MveString result;
        #endregion ports
        /// <summary>
        /// Constructor.
        /// </summary>
        public DirectoryLister()
        {

            AddInPort("File number", typeof(Integer));
            AddOutPort("File name", typeof(MveString));
        }
        /// <summary>
        /// Executes the module.
        /// </summary>
        public override void Execute()
        {
            bool requiredChanged = reload || this.paramsChanged || this.IsAllDataSame() == false;
            if (requiredChanged)
            {
                this.files = Directory.GetFiles(this.dirName);
                int i = ((Integer)GetInput("File number")).Value;


                // The index is zero-based, so with 3 files i may be at most 2, and i = 3 throws.
                if (i >= files.Length)
                    throw new MveException(this, "The directory contains less than " + i + " files.");

                // Directory.GetFiles does not guarantee an order, so sorting keeps the same index
                // pointing at the same file.
                Array.Sort(files);
                this.result = new MveString(this.files[i]);
                SetOutput("File name", this.result);
                // Cleared only after success, so a failed run retries on the next execution.
                this.paramsChanged = false;
                WriteLog("Directory", this.DirName);
            }
            else
            {
                // Reuses the last result without reading the directory again.
                SetOutput("File name", this.result, true);
            }

        }

    }
}
