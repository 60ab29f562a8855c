/*
 * Builds PKCS#1 v1.5 RSA signature blocks. GetDIPreBytes maps a digest OID or an RSA-with-digest
 * signature OID to one of the fixed DigestInfo prefix arrays. RsaPaddingPcks1_5 writes 0x00 0x01,
 * 0xFF filler, a 0x00 separator, that prefix and the hash into a key-sized buffer.
 * ComputeDigestInfo returns only the prefix and the hash, and isEqual compares two byte arrays.
 */
using System;
using BelmeTo.CMS;

namespace ZalneRio.Formating
{
    /// <summary>
    /// The Class contains useful functions relevant with Cryptography
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// These are the fixed DigestInfo prefixes, one per digest, chosen by GetDIPreBytes. The
        /// hash bytes follow each prefix directly.
        /// </summary>
        public static byte[] T_MD2 = {0x30, 0x20, 0x30, 0x0C, 0x06, 0x08, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x02, 0x05, 0x00, 0x04, 0x10};
		
		public static byte[] T_MD5 = {0x30, 0x20, 0x30, 0x0C, 0x06, 0x08, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x05, 0x05, 0x00, 0x04, 0x10};
		
		public static byte[] T_SHA1 = {0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x0E, 0x03, 0x02, 0x1A, 0x05, 0x00, 0x04, 0x14};
		
		public static byte[] T_SHA224 ={0x30, 0x2D, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x04, 0x05, 0x00, 0x04, 0x1C};
		
		public static byte[] T_SHA256 = {0x30, 0x31, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20};
		
		public static byte[] T_SHA384 = {0x30, 0x41, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x02, 0x05, 0x00, 0x04, 0x30};
		
		public static byte[] T_SHA512 = {0x30, 0x51, 0x30, 0x0D, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03, 0x05, 0x00, 0x04, 0x40};

        /// <summary>
        /// Performs RSA Padding operation as required by PKCS1
        /// </summary>
        /// <returns>Padded byte array of length keySize / 8 bytes</returns>
        public static byte[] RsaPaddingPcks1_5(string hashAlgOid, byte[] hash, int keySize)
		{
			// The buffer is as long as the key, e.g. 2048 bits gives 256 bytes, and it
			// holds the padding, the prefix and the hash.
			int keyLengthBytes=keySize/8;
			// keySize / 8 is integer division, so a key size that is not a multiple of 8 is
			// rounded down.
			byte[] paddedData=new byte[keyLengthBytes];
			
			paddedData[0]=0x00;
			paddedData[1]=0x01;

			byte[] preBytes=GetDIPreBytes(hashAlgOid);

		    int i = 0;
			int numPadData=0;
			int templatePosition=0;
			// The three fixed bytes are 0x00, 0x01 and the 0x00 separator; e.g. 256 - 3 - 19 - 32 for
			// SHA-256 gives 202 bytes of 0xFF.
			numPadData=keyLengthBytes-3-preBytes.Length-hash.Length;
			templatePosition=2;
			for(i=0;i<numPadData;i++)
			{
				paddedData[i+templatePosition]=0xFF;
			}
		

			paddedData[i+templatePosition]=0x00;


			// After the loop, i equals the filler count, so the prefix starts one byte past the
			// separator. For SHA-256 with a 2048-bit key that is 2 + 202 + 1 = 205, ending at 223.
			templatePosition=templatePosition+i+1;

			numPadData=preBytes.Length;
			for(i=0;i<numPadData;i++)
			{
				paddedData[i+templatePosition]=preBytes[i];
			}

			// The hash is copied into the last hash.Length bytes. With the counts above this
			// starts at index 224, right after the prefix, and fills the buffer to 255.
			Array.Copy(hash, 0, paddedData, keyLengthBytes - hash.Length, hash.Length);

			return paddedData;
		}

		/// <summary>
		/// Returns DigestInfo prefix as byte array according to the oid of hashing algorithm
		/// </summary>
		private static byte[] GetDIPreBytes(string hashOid)
		{
			byte[] preBytes = null;
            // Each branch accepts either the bare digest OID or the RSA signature OID built on
            // that digest.
            if (hashOid == "1.2.840.113549.2.2" || hashOid == "1.2.840.113549.1.1.2")
			{
				preBytes= T_MD2;
			}
            else if (hashOid == "1.2.840.113549.2.5" || hashOid == "1.2.840.113549.1.1.4")
			{
				preBytes= T_MD5;
			}
            else if (hashOid == "1.3.14.3.2.26" || hashOid == "1.2.840.113549.1.1.5")
			{
				preBytes= T_SHA1;
			}
            else if (hashOid == "2.16.840.1.101.3.4.2.4" || hashOid == "1.2.840.113549.1.1.14")
			{
				preBytes= T_SHA224;
			}
            else if (hashOid == "2.16.840.1.101.3.4.2.1" || hashOid == "1.2.840.113549.1.1.11")
			{
				preBytes= T_SHA256;
			}
            else if (hashOid == "2.16.840.1.101.3.4.2.2" || hashOid == "1.2.840.113549.1.1.12")
			{
				preBytes= T_SHA384;
			}
            else if (hashOid == "2.16.840.1.101.3.4.2.3" || hashOid == "1.2.840.113549.1.1.13")
			{
				preBytes= T_SHA512;
			}
			else
			{
				// Any other OID, including null, ends here, which stops both RsaPaddingPcks1_5 and
				// ComputeDigestInfo before they build anything.
				throw new Exception("desteklenmeyen özet algoritması");
			}

			return preBytes;
		}




		/// <summary>
		/// Returns false at the first length or byte difference. Two empty arrays count as equal,
		/// and a null argument throws when Length is read.
		/// </summary>
		public static bool isEqual(byte[] first,byte[] second)
		{
			if(first.Length != second.Length)
			{
				return false;
			}

			for(int i=0;i<first.Length;i++)
			{
				if(first[i] != second[i])
				{
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// Returns the prefix followed by the hash, for example 19 + 32 = 51 bytes for SHA-256.
        /// This is the same run of bytes that closes a RsaPaddingPcks1_5 block.
        /// </summary>
        public static byte[] ComputeDigestInfo(string hashOid, byte[] hash)
        {
            byte[] preBytes = GetDIPreBytes(hashOid);
            byte[] digestInfo = new byte[preBytes.Length + hash.Length];
            int i = 0;
            int numElement = 0;
            int numData = preBytes.Length;
            for (i = 0; i < numData; i++)
            {
                digestInfo[i] = preBytes[i];
            }
            numElement = i;
            numData = hash.Length;
            for (i = 0; i < numData; i++)
            {
                digestInfo[i + numElement] = hash[i];
            }
            return digestInfo;
        }
    }
}
