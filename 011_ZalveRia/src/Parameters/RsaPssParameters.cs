namespace ZalveRia.Parameters
{
	/// <summary>
	/// RSA public key with the RSASSA-PSS parameters of a signature.
	/// </summary>
	internal class RsaPssParameters
	{
		internal RsaKeyParameters Key { get; private set; }

		internal string HashOid { get; private set; }

		internal MgfParams Mgf { get; private set; }

		internal int SaltLength { get; private set; }

		internal int TrailerField { get; private set; }

		internal RsaPssParameters(RsaKeyParameters key, string hashOid, MgfParams mgf, int saltLength, int trailerField)
		{
			Key = key;
			HashOid = hashOid;
			Mgf = mgf;
			SaltLength = saltLength;
			TrailerField = trailerField;
		}
	}
}
