namespace ZalveRia
{
	/// <summary>
	/// Hexadecimal text to bytes.
	/// </summary>
	public static class Hex
	{
		public static byte[] Decode(string hex)
		{
			return Org.BouncyCastle.Utilities.Encoders.Hex.Decode(hex);
		}
	}
}
