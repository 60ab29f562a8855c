/*
 * Builds ESSCertIDv2 structures. GenerateESSCertId hashes a full certificate with the given digest
 * and fills the issuer and serial number from that certificate. The mobile overloads take a hash
 * computed elsewhere and use a fixed default algorithm OID when none is given. Some of them also
 * add the issuer and serial number, taken from encoded name bytes and a decimal serial string.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace ZalneRio
{
    public class EssCertIDv2Generator
    {


        public static ESSCertIDv2 GenerateESSCertId(Certificate certificate, IDigest digest)
        {
            ESSCertIDv2 essCertIdv2 = new ESSCertIDv2();
            essCertIdv2.HashAlgorithm.Algorithm.Value = digest.Algorithm.Algorithm.Value;
            // The hash covers the whole encoded certificate, not only its TBS part.
            essCertIdv2.CertHash.Octet = digest.Digest(certificate.Encode());
            GeneralName generalName = new GeneralName();
            // The certificate's issuer Name goes into a GeneralName with selector 4 and becomes
            // the only entry in IssuerSerial's issuer list.
            generalName.SetValueAndType(certificate.TbsCertificate.Issuer, 4);
            essCertIdv2.IssuerSerial.Issuer.Add(generalName);
            essCertIdv2.IssuerSerial.SerialNumber.OctetString = certificate.TbsCertificate.SerialNumber.OctetString;
            return essCertIdv2;
        }


        public static ESSCertIDv2 GenerateESSCertIdForMobile(byte[] certHash)
        {
            return GenerateESSCertIdForMobile(certHash, "2.16.840.1.101.3.4.2.1");
        }

        /// <summary>
        /// Fills only the algorithm OID and the supplied hash, leaving IssuerSerial empty. The hash
        /// is not checked against the algorithm.
        /// </summary>
        public static ESSCertIDv2 GenerateESSCertIdForMobile(byte[] certHash, string digestor)
        {
            ESSCertIDv2 essCertIdv2 = new ESSCertIDv2();
            essCertIdv2.HashAlgorithm.Algorithm.Value = digestor;
            essCertIdv2.CertHash.Octet = certHash;
            return essCertIdv2;

        }

        public static ESSCertIDv2 GenerateESSCertIdForMobile(byte[] certHash, byte[] issuerName, string certSerial)
        {
            return GenerateESSCertIdForMobile(certHash, "2.16.840.1.101.3.4.2.1", issuerName, certSerial);
        }

        public static ESSCertIDv2 GenerateESSCertIdForMobile(byte[] certHash, string digestor, byte[] issuerName, string certSerial)
        {
            ESSCertIDv2 essCertIdv2 = new ESSCertIDv2();
            essCertIdv2.HashAlgorithm.Algorithm.Value = digestor;
            essCertIdv2.CertHash.Octet = certHash;

            GeneralName generalName = new GeneralName();
            Name name = new Name();
            name.Decode(issuerName);
            generalName.SetValueAndType(name, 4);
            essCertIdv2.IssuerSerial.Issuer.Add(generalName);


            // The serial string is parsed in base 10 and converted to a two's-complement byte
            // array. For example, "255" gives the bytes 00 FF, because a leading zero is added
            // when the top bit is set.
            Org.BouncyCastle.Math.BigInteger serial = new Org.BouncyCastle.Math.BigInteger(certSerial, 10);
            essCertIdv2.IssuerSerial.SerialNumber.OctetString = serial.ToByteArray();
            return essCertIdv2;
        }
    }
}
