using System;
using System.Windows.Forms;

namespace Jaldefen.Mve.RunMap
{
    /// <summary>
    /// ApplicationContext is used as an applicvation message loop
    /// that should end telling the program to exit if the primary window is closed and it was not replaced with other one.
    /// </summary>
    class RMApplicationContext
        : ApplicationContext
    {
        public RMApplicationContext(Form form)
        {
            MainForm = form;
        }

        /// <summary>
        /// When the main window closes while another form is active, that form takes over as main
        /// window so the loop keeps running.
        /// </summary>
        protected override void OnMainFormClosed(object sender, EventArgs e)
        {
            if (Form.ActiveForm != null)
            {
                MainForm = Form.ActiveForm;
            }
            else
            {
                // Only with no active form left does the base handler end the message loop.
                base.OnMainFormClosed(sender, e);
            }
        }
    }
}
