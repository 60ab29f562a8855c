using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// <para>Represents the length of ASN.1 type</para>
    /// 
    /// </summary>
	public class AsnLength
	{
		private int length;

		/// <summary>
		/// <para>Construct a AsnLength object.</para>
		/// </summary>
		/// <param name="l">
		/// A int that is the encoded length of a ASN.1 type. It must not be negative.
		/// </param>
		/// <returns>
		/// None .
		/// </returns>
		public AsnLength(int l)
		{
			this.Length = l;
		}
        /// <summary>
		/// <para>Construct a AsnLength object.</para>
		/// </summary>
		public AsnLength()
		{
			this.length = -1;
		}
		/// <summary>
		/// <para>Encode the AsnLength object  according to the encoding rule of ASN.1.</para>
		/// </summary>
		/// <returns>
		/// A byte array that is the encoded object according to the encoding rule of ASN.1.
		/// </returns>
		public byte[] Encode()
		{
			if (this.length > int.MaxValue || this.length < 0)
					throw new AsnOutofRangeException();

			byte[] ret;
			// Short form: lengths 0 to 127 fit in one byte with the high bit clear, e.g. 5 encodes
			// as 05.
			if (this.length < 128) {
				ret = new byte[1];
				ret[0] = (byte)this.length;
				return ret;
			}

			List<byte> l = new List<byte>();
			// Long form: leading zero bytes are skipped and the rest is written big-endian after a
			// count byte with the high bit set, e.g. 300 gives 82 01 2C.
			int i = 3;
			for (; i >= 0; i--) 
				if ((byte)(this.length >> i * 8) != 0)
					break;
	
			for (; i >= 0; i--) {
				l.Add((byte)(this.length >> i * 8));
			}

			l.Insert(0, (byte)(128 | l.Count));

			ret = l.ToArray();
			return ret;
		}
		/// <summary>
		/// <para>An integer that is the Length of the encoded object.It must not be negative.</para>
		/// </summary>
		public int Length
		{
			get
			{
				return this.length;
			}
			set
			{
				if (value > int.MaxValue || value < 0)
					throw new AsnOutofRangeException();
				this.length = value;
			}
		}
		/// <summary>
		/// <para>Decode a Stream to a AsnLength object which represents the length of a ASN.1 type.</para>
		/// </summary>
		/// <param name="str">
		/// The Value stream that stands for the Length of a ASN.1 type.For example ,
		/// Value seqence(02 03 A1 B3 4F ), the A1B34F is value,it's length is 3,the stream 
		/// represents A1B34F,it's lenth is 3. Then decode the stream to the object AsnLength.
		/// </param>
		internal void Decode(Asn1Stream str)
		{
			int tmp = str.ReadByte();
			if ((tmp & 0x80) == 0) //unsigned byte < 128.
			{
				this.length = tmp;
				return;
			}

			this.length = 0;
			// The low seven bits give how many length bytes follow; more than four cannot fit an
			// int.
			int loop = tmp & 0x7f;
			if (loop > 4)
				throw new AsnInvalidLengthValue();
			for (int i = 0; i < loop; i++)
			{
				tmp = str.ReadByte();
				this.length |= tmp;
				if (i != loop - 1)
					this.length <<= 8;
			}
			// Rejects a length that went negative from a top bit set in four bytes, or one longer
			// than the bytes left.
			if (this.length < 0 || this.length > str.Length - str.Position)
				throw new AsnInvalidLengthValue();
		}
	}
}
