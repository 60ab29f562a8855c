using System;
using System.Collections.Generic;
using System.Text;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Object identifier type  
    /// Object identifier alaný 
    /// </summary>
    public class AsnOid : AsnType
    {
        /// <summary>
        /// Constructs an object identifier instance  
        /// Object identifieri oluþturur 
        /// </summary>
        public AsnOid()
            : this(null)
        {

        }

        #region DataMembers

        /// <summary>
        /// Arcs are kept as decimal text and parsed each time the value is encoded.
        /// </summary>
        private string[] oid;

        #endregion

        #region Constructors


        /// <summary>
        /// Constructs an object identifier instance with specific value  
        /// Belirli bir deðerle Object identifieri oluþturur 
        /// </summary>
        /// <param name="o">value</param>
        public AsnOid(string o)
        {
            //"1.2.840.113549.1.1.5" en yaygýn ömek
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 6);
            if (o == null)
                oid = null;
            else
                oid = o.Split('.');

        }

        #endregion

        #region Methods

        /// <summary>
        /// used for converting given paramater to part of 7 bits integer  
        /// kodlama metodu için, int halindeki verilen deðeri kýsmi 7 bitlik parçaya çevirir
        /// </summary>
        /// <param name="input">integer value to be encoded</param>
        /// <returns>encoded version</returns>
        private byte[] getSevenBitInteger(int input)//used in proper encoding of value making it easy with AsnOid class
        {
            byte[] contentBytes;

            // Picks the number of 7-bit groups, e.g. 113549 needs 3 groups and 840 needs 2.
            if (input >= 0x10000000)
                contentBytes = new byte[5];
            else if (input >= 0x00200000)
                contentBytes = new byte[4];
            else if (input >= 0x00004000)
                contentBytes = new byte[3];
            else if (input >= 0x00000080)
                contentBytes = new byte[2];
            else
                contentBytes = new byte[1];
            for (int i = 0; i < contentBytes.Length; i++)
            {
                // Fills from the end so the lowest 7 bits land in the last byte; every byte but
                // the last gets the continuation bit, so 840 becomes 86 48.
                contentBytes[contentBytes.Length - i - 1] = (byte)((input & (0x7F << i * 7)) >> i * 7);
                if (i != 0)
                    contentBytes[contentBytes.Length - i - 1] |= 0x80;
            }
            return contentBytes;
        }

        /// <summary>
        /// helper method for decoding object identifier 
        /// obje identifier decodlama metodu. 
        /// </summary>
        /// <param name="data">Encoded value</param>
        /// <returns>decoded value</returns>
        private int getInt32(byte[] data)//helper method for decoding of Oid
        {
            int o = 0;
            for (int i = 0; i < data.Length; i++)
                o |= ((data[i] & 0x7F) << ((data.Length - i - 1) * 7));

            return o;
        }

        #endregion

        #region Interface implementations

        internal override bool AtDefault()
        {
            return false;
        }

        

        public string Value
        {
            get
            {
                if (oid == null)
                    return null;
                string retVal = "";

                foreach (String s in oid)
                    retVal += s + ".";

                // Drops the trailing dot left by the loop.
                return retVal.Remove(retVal.LastIndexOf('.'));
            }

            set
            {
                if (value == null)
                    oid = null;
                else
                {
                    string[] oidLocal = value.Split('.');

                    int first = int.Parse(oidLocal[0]);
                    int second = int.Parse(oidLocal[1]);

                    // Only the first two arcs are checked; a value needs at least two arcs or the
                    // indexing above throws.
                    if (first > 2 || first < 0 || second > 40 || second < 0)
                        throw new AsnException("Invalid Oid string");

                    oid = oidLocal;
                }
            }
        }

        /// <summary>
        /// Encoding scheme of Asn for Object Identifiers
        /// </summary>
        /// <returns>Encoded version of an instance</returns>
        public override byte[] Encode()
        {
            if (oid == null)
                throw new AsnUninitializedException();

            List<byte> contents = new List<byte>();
            // The first two arcs share one byte as first*40+second, e.g. 1.2 gives 42.
            contents.Add((byte)(int.Parse(oid[0]) * 40 + int.Parse(oid[1]))); //standard code for encoding the first byte of an OID

            for (int i = 2; i < oid.Length; i++)
                contents.AddRange(getSevenBitInteger(int.Parse(oid[i])));


            return combineEncodings(contents.ToArray());
        }

        /// <summary>
        /// Decoding encoded object identifier value 
        /// Kodlanmýþ Object identifier deðeri çözen metod
        /// </summary>
        /// <param name="octets">encoded values</param>
        /// <returns>decoded value</returns>
        internal override void Decode(Asn1Stream str)
        {
            
            List<string> retVal = new List<string>();
            byte[] tmpBytes = GenericDecode(str);

            // Decoding splits the first byte by 40, so 42 yields 1 and 2.
            retVal.Add((tmpBytes[0] / 40).ToString());
            retVal.Add((tmpBytes[0] % 40).ToString());

            // Each later arc runs until the first byte whose top bit is clear.
            for (int i = 1; i < tmpBytes.Length; )
            {
                List<byte> tmp = new List<byte>();

                for (int j = i; j < tmpBytes.Length; j++)
                {
                    tmp.Add(tmpBytes[j]);
                    i = j + 1;
                    if ((tmpBytes[j] & 0x80) == 0)
                    {
                        i = j + 1; break;
                    }
                }
                retVal.Add(getInt32(tmp.ToArray()).ToString());
            }
            oid = retVal.ToArray();
        }

        public override byte[] BerEncode()
        {
            if (oid == null)
                return combineEncodings(new byte[0]);

            List<byte> contents = new List<byte>();
            contents.Add((byte)(int.Parse(oid[0]) * 40 + int.Parse(oid[1])));

            for (int i = 2; i < oid.Length; i++)
                contents.AddRange(getSevenBitInteger(int.Parse(oid[i])));

            return combineEncodings(contents.ToArray());
        }

        #endregion

    }
}
