/*
 * Confirms that a root certificate appears among the signature's certificate references. It
 * matches the encoded issuer name and the serial number, then checks that reference's hash against
 * the certificate bytes.
 */
using ZalneRio;
using ZalneRio.Parsing;

namespace CalvoTec.Validation.Root.Check
{
    internal class RootCertificateReferencesChecker : RootCertificateCheckerBase
    {
        public override Result Check(byte[] data)
        {
            Result result = new Result(this, ResultCode.Success);
            BelmeTo.X509.Certificate tcert = new BelmeTo.X509.Certificate();
            tcert.Decode(data);
            byte[] issuerBytes = tcert.TbsCertificate.Issuer.Encode();
            byte[] serialNumberBytes = tcert.TbsCertificate.SerialNumber.OctetString;
            if (signatureInfo.CertificateReferences != null)
            {
                BelmeTo.ESF.OtherCertID otherCertId;
                for (int i = 0; i < signatureInfo.CertificateReferences.Count; i++)
                {
                    otherCertId = signatureInfo.CertificateReferences[i];
                    // Only the first issuer entry of each reference is compared. The first
                    // matching reference decides the outcome, and later references are not
                    // examined.
                    if (BelmeTo.Utils.AreEqual(issuerBytes, BelmeTo.AsnType.GetValue(otherCertId.IssuerSerial.Issuer[0].Encode()))
                        && BelmeTo.Utils.AreEqual(serialNumberBytes, otherCertId.IssuerSerial.SerialNumber.OctetString))
                    {
                        // If the hash check fails on a match, Failed is returned at once; no other
                        // reference with the same issuer and serial is tried.
                        result = Utils.CheckReference(otherCertId.OtherCertHash, data);
                        if (result.Code == ResultCode.Success)
                        {
                            result.Message = "Kök sertifika, sertifika referansları arasında yer alıyor.";
                            return result;
                        }
                        return ResultReturner.ReturnFailed(result, "Kök Sertifika için referans özeti geçerli değil", ResultCode.Failed);
                    }
                }
            }
            // Having no references, or finding no match, both end here with Failed.
            return ResultReturner.ReturnFailed(
                result,
                "Kök sertifika, sertifika referansları arasında yer almıyor!",
                ResultCode.Failed);
        }

        internal RootCertificateReferencesChecker(SignatureInfo signatureInfo) : base(signatureInfo) { }

    }
}
