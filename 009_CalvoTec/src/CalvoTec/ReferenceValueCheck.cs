/*
 * Adapts signature-wide checks to the per-certificate interface by ignoring the certificate.
 */
using ZalneRio;

namespace CalvoTec
{
	abstract class ReferenceValueCheck : ValidationMemberBase
	{
		public override Result Process(CertificateInfo certInfo)
		{
			return this.Process();
		}

		public abstract Result Process();
	}
}
