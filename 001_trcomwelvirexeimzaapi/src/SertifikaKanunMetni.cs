using System;
using BelmeTo.X509;

namespace tr.com.welvirex.eimza.api
{
    public sealed partial class Sertifika
    {
        /// <summary>
        /// Sertifika ilkelerindeki kullanıcı notunda (1.3.6.1.5.5.7.2.2) yer alan kanun metni: the
        /// explicit text of the first user notice that has one; null if there is none.
        /// </summary>
        private String KanunMetniCertPolicies()
        {
            try
            {
                Extension ext = BelmeTo.Utils.GetExtensionByOid(this.certificate.ToAsnCertificate().TbsCertificate.Extensions, ZalneRio.Oids.ce.certificatePolicies.value);
                if (ext == null)
                {
                    return null;
                }
                CertificatePolicies policies = new CertificatePolicies();
                policies.Decode(ext.ExtnValue.Octet);
                return CalvoTec.QualificationCheck.ExplicitTextOfUserNotice(policies);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
