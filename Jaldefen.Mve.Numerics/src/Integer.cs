using System.Xml;

using Jaldefen.Mve.Core;

namespace Jaldefen.Mve.Numerics
{
	/// <summary>
	/// A class that represents an "MVE integer": a single int encapsulated in a class that implements the <c>IDataObject</c> interface.
	/// </summary>
	[DataObject("An MVE representation of an integer. Encapsulates a single int and implements the IDataObject interface.")]
	public class Integer : IDataObject
	{
		/// <summary>
		/// The value of the integer.
		/// </summary>
		public int Value;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Integer()
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="val">The value of the integer.</param>
		public Integer(int val)
		{
			this.Value = val;
		}

		#region IDataObject Members

		/// <summary>
		/// Reads the data from XML: the number that the element holds.
		/// </summary>
		/// <param name="xmlTextReader">The XML reader.</param>
		public void ReadData(XmlTextReader xmlTextReader)
		{
			// move to the number, read it and move past it
			xmlTextReader.Read();
			this.Value = XmlConvert.ToInt32(xmlTextReader.Value);
			xmlTextReader.Read();
		}

		/// <summary>
		/// Writes data to XML.
		/// </summary>
		/// <param name="xmlTextWriter">The XML writer.</param>
		public void WriteData(XmlTextWriter xmlTextWriter)
		{
			xmlTextWriter.WriteString(XmlConvert.ToString(this.Value));
		}

		/// <summary>
		/// Returns a copy of the object.
		/// </summary>
		public IDataObject DeepCopy()
		{
			return new Integer(this.Value);
		}

		/// <summary>
		/// Checks the internal consistency of the object; every int is consistent.
		/// </summary>
		public bool CheckConsistence()
		{
			return true;
		}

		/// <summary>
		/// A string representation of the object.
		/// </summary>
		public override string ToString()
		{
			return "Integer: " + this.Value;
		}

		#endregion

		#region Equality and hash

		/// <summary>
		/// An equality test which is true if the other object is an MVE integer with the same value.
		/// </summary>
		/// <param name="obj">An object instance.</param>
		public override bool Equals(object obj)
		{
			return (obj is Integer) && ((Integer)obj).Value == this.Value;
		}

		/// <summary>
		/// Returns the hash code.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		/// <summary>
		/// Returns an array of names of libraries the object requires.
		/// </summary>
		public string[] LibNames
		{
			get
			{
				string[] libNames = {Globals.GetLibraryName(GetType())};
				return libNames;
			}
		}

		#endregion
	}
}
