using ZalneRio;

namespace ZalveRia.Parameters
{
	/// <summary>
	/// Mask generation function of RSASSA-PSS: its OID and the digest it runs on.
	/// </summary>
	internal class MgfParams
	{
		internal string MgfOid { get; private set; }

		internal IDigest Digest { get; private set; }

		internal MgfParams(string mgfOid, IDigest digest)
		{
			MgfOid = mgfOid;
			Digest = digest;
		}
	}
}
