namespace ZalveRia
{
	/// <summary>
	/// Signature algorithm checks and byte comparison for the verifiers.
	/// </summary>
	internal static class Utils
	{
		/// <summary>
		/// rsaEncryption (as CMS names the signature algorithm) or an RSA PKCS#1 v1.5 signature
		/// with a digest.
		/// </summary>
		internal static bool IsRsaPkcs1(string oid)
		{
			switch(oid)
			{
				case "1.2.840.113549.1.1.1":
				case "1.2.840.113549.1.1.4":
				case "1.2.840.113549.1.1.5":
				case "1.2.840.113549.1.1.11":
				case "1.2.840.113549.1.1.12":
				case "1.2.840.113549.1.1.13":
				case "1.2.840.113549.1.1.14":
					return true;
				default:
					return false;
			}
		}

		internal static bool IsRsaPss(string oid)
		{
			return oid=="1.2.840.113549.1.1.10";
		}

		internal static bool isEqual(byte[] first, byte[] second)
		{
			return Org.BouncyCastle.Utilities.Arrays.AreEqual(first, second);
		}
	}
}
