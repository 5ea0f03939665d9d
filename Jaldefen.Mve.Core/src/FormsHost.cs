using System;
using System.Windows.Forms;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// The hidden window that module windows live on; its message loop runs on the GUI thread.
    /// </summary>
    public class FormsHost : Form
    {
        private bool hadForms;

        public FormsHost()
        {
            // Shown by the message loop, but never seen.
            ShowInTaskbar = false;
            Opacity = 0;
            WindowState = FormWindowState.Minimized;
            // Close from another thread ends the message loop only once the handle exists.
            CreateHandle();
            Application.Idle += CloseAfterLastForm;
        }

        /// <summary>
        /// When true, the host closes itself when the last module window closes.
        /// </summary>
        public bool CloseWithLastForm { get; set; }

        /// <summary>
        /// The number of module windows open now.
        /// </summary>
        public int ActiveFormsCount
        {
            get
            {
                int count = 0;
                foreach (Form form in Application.OpenForms)
                {
                    if (form != this)
                        count++;
                }
                return count;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Application.Idle -= CloseAfterLastForm;
            base.OnFormClosed(e);
        }

        private void CloseAfterLastForm(object sender, EventArgs e)
        {
            if (ActiveFormsCount > 0)
                hadForms = true;
            else if (hadForms && CloseWithLastForm)
                Close();
        }
    }
}
