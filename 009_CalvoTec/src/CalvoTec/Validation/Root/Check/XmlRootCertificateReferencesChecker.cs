/*
 * XML variant of the references check. The issuer name is compared as a rebuilt distinguished-name
 * string rather than as encoded bytes, and the serial number as raw octets. A hash mismatch on the
 * first match goes through ReturnFailed with no explicit code. Finding no matching reference ends
 * only in a Warning rather than Failed.
 */
using System;
using System.Text;
using ZalneRio;
using ZalneRio.Parsing;

namespace CalvoTec.Validation.Root.Check
{
    internal class XmlRootCertificateReferencesChecker : RootCertificateReferencesChecker
    {
        public override Result Check(byte[] data)
        {
            Result result = new Result(this, ResultCode.Success);
            BelmeTo.X509.Certificate tcert = new BelmeTo.X509.Certificate();
            tcert.Decode(data);
            string issuerName = toX500Name(tcert.TbsCertificate.Issuer);
            byte[] serialNumberBytes = tcert.TbsCertificate.SerialNumber.OctetString;

            if (signatureInfo.CertificateReferences != null)
            {
                for (int i = 0; i < signatureInfo.CertificateReferences.Count; i++)
                {
                    BelmeTo.ESF.OtherCertID otherCertID = signatureInfo.CertificateReferences[i];
                    // Comparing text lets two names match even when their byte encodings differ,
                    // as long as each attribute gives the same OID and the same string.
                    if (issuerName.Equals(toX500Name(otherCertID.IssuerSerial.Issuer[0].Value as BelmeTo.Name))
                        && BelmeTo.Utils.AreEqual(serialNumberBytes, otherCertID.IssuerSerial.SerialNumber.OctetString))
                    {
                        result = Utils.CheckReference(otherCertID.OtherCertHash, data);
                        if (result.Code == ResultCode.Success)
                        {
                            result.Message = "Kök sertifika, sertifika referansları arasında yer alıyor.";
                            return result;
                        }
                        return ResultReturner.ReturnFailed(result, "Kök Sertifika için referans özeti geçerli değil");
                    }
                }
            }

            return ResultReturner.ReturnFailed(
                result,
                "Kök sertifika, sertifika referansları arasında yer almıyor!",
                ResultCode.Warning);
        }

        /// <summary>
        /// Builds a comma-separated name, starting from the last RDN and ending with the first.
        /// Example: for a name whose RDNs are country and then common name, the common-name entry
        /// comes first in the string.
        /// </summary>
        private static string toX500Name(BelmeTo.Name name)
        {
            StringBuilder sb = new StringBuilder();
            RdnParser rdnParser = null;
            string oid = null;
            string value = null;
            for (int i = name.Count - 1; i >= 0; i--)
            {
                rdnParser = new RdnParser(name[i]);
                for (int j = 0; j < name[i].Count; j++)
                {
                    oid = (name[i][j].AttributeType as BelmeTo.AsnOid).Value;
                    value = rdnParser.GetString(oid);

                    sb.AppendFormat("{0}={1},", RdnParser.GetShortDNString(oid), value);
                }
            }
            // Only the trailing separator is removed. A name with no RDNs gives an empty string.
            return sb.ToString().TrimEnd(new char[] { ',', ' ' });
        }

        internal XmlRootCertificateReferencesChecker(SignatureInfo signatureInfo) : base(signatureInfo) { }


    }
}
