using System;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// An error of a module, a map or a data object; its message names the sender.
    /// </summary>
    public class MveException : Exception
    {
        public MveException(object sender, string message)
            : this(sender, message, null)
        {
        }

        public MveException(object sender, string message, Exception innerException)
            : base(sender + ": " + message, innerException)
        {
        }
    }
}
