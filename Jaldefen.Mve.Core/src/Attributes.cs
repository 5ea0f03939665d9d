using System;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// Author and description of a module, for its documentation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleInfoAttribute : Attribute
    {
        public ModuleInfoAttribute(string author, string description)
        {
            Author = author;
            Description = description;
        }

        public string Author { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// Description of one port of a module, for its documentation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PortInfoAttribute : Attribute
    {
        public PortInfoAttribute(string port, string description)
        {
            Port = port;
            Description = description;
        }

        public string Port { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// Description of a data object, for its documentation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataObjectAttribute : Attribute
    {
        public DataObjectAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
