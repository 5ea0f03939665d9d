using System.Xml;

namespace Jaldefen.Mve.Core
{
    /// <summary>
    /// Data that flows between modules: it reads and writes itself as XML, copies itself and
    /// checks itself.
    /// </summary>
    public interface IDataObject
    {
        /// <summary>
        /// Reads the data from XML; the reader stands on the element that holds the data.
        /// </summary>
        void ReadData(XmlTextReader xmlTextReader);

        /// <summary>
        /// Writes the data into the element that the writer has open.
        /// </summary>
        void WriteData(XmlTextWriter xmlTextWriter);

        /// <summary>
        /// Returns a copy that shares nothing with this object.
        /// </summary>
        IDataObject DeepCopy();

        /// <summary>
        /// Checks the internal consistency of the object.
        /// </summary>
        bool CheckConsistence();

        /// <summary>
        /// Names of the libraries the object requires.
        /// </summary>
        string[] LibNames { get; }
    }
}
