namespace ZalveRia
{
	/// <summary>
	/// A verifier set up with a public key and a digest; checks one signature over the data.
	/// </summary>
	internal interface IVerifySignature
	{
		bool Verify(byte[] data, byte[] signature);
	}
}
