using System;
using System.IO;

namespace BelmeTo
{
	/// <summary>
	/// Represents the input stream which the library decode.
	/// 
	/// </summary>
	internal class Asn1Stream : MemoryStream
	{
		/// <summary>
		/// <para>Construct an instance of Asn1Stream.</para>
		/// <para>It contains the encodings of ASN.1 value.Data enter Asn1Stream object</para>
		/// <para>from the constructor of all implement AsnType.</para>
		/// </summary>
		/// <param name="bytes">a byte array that is the data which have been encoded accordint to ASN.1 BASIC ENCODING RULE.	
		/// </param>
		/// <returns>
		/// None.
		/// </returns>
		public Asn1Stream(byte[] bytes)
			: base(bytes, false) { }

		/// <summary>
		/// <para>Read a byte according to the encoding rule of ASN.1.</para>
		/// </summary>
		/// <returns>
		/// A byte according to the encoding rule of ASN.1.
		/// </returns>
		public byte ReadByte()
		{
			// At end of stream the base read returns -1: reading past the data throws an
			// AsnException (callers catch those) instead of returning a sentinel.
			int b = base.ReadByte();
			if (b < 0)
				throw new Exceptions.AsnOutofRangeException();
			return (byte)b;
		}
	}
}
