using System;
using System.Xml;
using System.Diagnostics;

using Jaldefen.Mve.Core;

namespace Jaldefen.Mve.Strings
{
	/// <summary>
	/// A class that represents an "MVE string". An MVE string is a single string encapsulated in a class that implements the <c>IDataObject</c> interface.
	/// </summary>
	[DataObject("An MVE representation of a string. Encapsulates a single string and implements the IDataObject interface.")]
	public class MveString : IDataObject
	{
		/// <summary>
		/// The value of the string.
		/// </summary>
		public string Value;
		

		/// <summary>
		/// Default constructor.
		/// </summary>
		public MveString()
		{ }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="val">The value of the string.</param>
        public MveString(string val)
        {
            this.Value = val;
        }


#region IDataObject Members

        /// <summary>
        /// Reads the data from XML.
        /// </summary>
        /// <param name="xmlTextReader">The XML reader.</param>
		public void ReadData(XmlTextReader xmlTextReader)
		{
			// move to value tag
			xmlTextReader.Read();
			// Expects the reader to sit on the element holding the value; the first Read moves
			// onto its text or CDATA node, the second moves past it.
			this.Value = xmlTextReader.Value;
			xmlTextReader.Read();
		}

        /// <summary>
        /// Writes data to XML.
        /// </summary>
        /// <param name="xmlTextWriter">The XML writer.</param>
		public void WriteData(XmlTextWriter xmlTextWriter)
		{
			// xml data cannot contain CDATA sequence inside a string... we have no way around, it to save data successfully, string cannot contain it
            if (this.Value != null && this.Value.IndexOf("]]>") != -1)
                throw new MveException(this, "String that contains ']]>' as a substring cannot be serialized to XML");

            // A null Value is written as an empty CDATA section, so it reads back as "".
            xmlTextWriter.WriteCData(this.Value);	
		}

        /// <summary>
        /// Returns a copy of the object.
        /// </summary>
        /// <returns></returns>
		public IDataObject DeepCopy()
		{
			return new MveString(this.Value);
		}

        /// <summary>
        /// Checks the internal consistency of the object.
        /// </summary>
        /// <returns></returns>
		public bool CheckConsistence()
		{
			// A null Value is only logged; the method still returns true, so null strings pass the
			// check.
			if (this.Value == null)
				Debug.WriteLine("MveString containing null string encountered");
			
			return true;
		}

        /// <summary>
        /// A string representation of the object.
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
			return "MveString: " + this.Value ;
		}

		#endregion

		#region Equality, hash, and conversions etc.
		/// <summary>
		/// Equality test comparing the string values.
        /// <code source="Strings/StringsSample.cs" region="stringequals"/>
		/// </summary>
		/// <param name="a">An object instance.</param>
		/// <param name="b">An object instance.</param>
		public new static bool Equals( object a, object b )
		{
			// Two nulls compare as equal; a null or any non-MveString against an MveString as not
			// equal.
			if( ( a == null ) && ( b == null ) )
				return true;
			if( ( a is MveString ) && ( b is MveString ) )
			{
				return ((MveString)a).Value == ((MveString)b).Value;
			}
			return false;
		}

		/// <summary>
		/// An equality test which is true if the other object is an MVE string with the same value.
		/// <code source="Strings/StringsSample.cs" region="stringequals"/>
		/// </summary>
		/// <param name="obj">An object instance.</param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			return Equals(this,obj);
		}
		/// <summary>
		/// Returns the hash code.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// A null Value hashes as 0, as Equals handles a null Value through string comparison.
			return this.Value == null ? 0 : this.Value.GetHashCode();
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
		/// <summary>
		/// An implicit cast from the <c>MveString</c> type to the <c>string</c> type.
		/// </summary>
		/// <param name="s">The MVE string instance to be casted.</param>
		public static implicit operator string(MveString s)
		{
			// Throws when s is null, because the cast reads s.Value without a check.
			return s.Value;
		}
		/// <summary>
		/// An implicit cast from the <c>string</c> type to the <c>MveString</c> type..
		/// </summary>
		/// <param name="s">The <c>string</c> instance to be converted to an MVE string.</param>
        public static implicit operator MveString(string s)
        {
			return new MveString(s);
		}
		/// <summary>
		/// Equals operator.
		/// </summary>
		public static bool operator ==(MveString a, MveString b)
		{
			// Routes through the static Equals, so two null operands give true and none throws.
			return Equals(a, b);
		}
		/// <summary>
		/// Not equals operator.
		/// </summary>
		public static bool operator !=(MveString a, MveString b)
		{
			return !(a == b);
		}
		#endregion
	}
}
