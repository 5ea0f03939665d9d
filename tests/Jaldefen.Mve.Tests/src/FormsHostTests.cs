/*
 * Runs Application.Run with a FormsHost on its own STA thread and shows one form there. After 100
 * ms a timer tick records host.ActiveFormsCount and then closes the form. The test expects a count
 * of 1, and expects the message loop to end once that form closes, because CloseWithLastForm is
 * true.
 */
using System.Threading;
using System.Windows.Forms;

using Jaldefen.Mve.Core;
using Xunit;

namespace Jaldefen.Mve.Tests
{
    public class FormsHostTests
    {
        [Fact]
        public void TheHostCountsModuleWindowsAndClosesWithTheLast()
        {
            // -1 stays if the tick never ran, so a missed tick fails the check on the count.
            int open = -1;
            Thread gui = new Thread(() =>
            {
                FormsHost host = new FormsHost { CloseWithLastForm = true };
                Form window = new Form();
                window.Show();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    open = host.ActiveFormsCount;
                    window.Close();
                };
                timer.Start();
                Application.Run(host);
            });
            // A background thread cannot keep the test process alive if the message loop never
            // ends and Join times out.
            gui.IsBackground = true;
            // Windows Forms needs a single-threaded apartment for its message loop.
            gui.SetApartmentState(ApartmentState.STA);
            gui.Start();
            // Join returns false after 20 seconds if Application.Run has not returned by then.
            Assert.True(gui.Join(20000), "the host did not close");
            Assert.Equal(1, open);
        }
    }
}
