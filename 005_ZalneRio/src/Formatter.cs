/*
 * Forwards a hash and its algorithm OID to Utils.ComputeDigestInfo, passing the OID first so the
 * caller's argument order is swapped.
 */
using System.Security.Cryptography;
namespace ZalneRio
{
    public static class Formatter
    {
		public static byte[] GetDigestInfo(byte[] hash, string hashAlgOid)
		{
			return ZalneRio.Formating.Utils.ComputeDigestInfo(hashAlgOid, hash);
		}
	}
}
