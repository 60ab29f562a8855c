/*
 * Builds ESSCertID references to a signing certificate from one of three inputs. The first is a
 * full certificate, which gives a hash of its whole encoding plus its issuer and serial. For
 * mobile signing, a precomputed SHA-1 hash can be used alone, or together with issuer DER bytes
 * and a decimal serial string.
 */
using System;
using BelmeTo.CMS;
using BelmeTo.X509;
using Welvirex.Math;
using Org.BouncyCastle.Math;

namespace ZalneRio
{
    public class EssCertIDGenerator
    {
        public static ESSCertID GenerateESSCertId(Certificate certificate, IDigest sha1Digest)
        {

            ESSCertID essCertId = new ESSCertID();
            essCertId.CertHash.Octet = sha1Digest.Digest(certificate.Encode());
            GeneralName name = new GeneralName();
            // The issuer is stored as a GeneralName of choice 4, the directoryName alternative.
            name.SetValueAndType(certificate.TbsCertificate.Issuer, 4);
            essCertId.IssuerSerial.Issuer.Add(name);
            essCertId.IssuerSerial.SerialNumber.OctetString = certificate.TbsCertificate.SerialNumber.OctetString;
            return essCertId;
        }

        public static ESSCertID GenerateESSCertIdForMobile(Byte[] certSha1Hash)
        {
            ESSCertID certId = new ESSCertID();
            certId.CertHash.Octet = certSha1Hash;

            return certId;
        }
        public static ESSCertID GenerateESSCertIdForMobile(Byte[] certSha1Hash, Byte[] issuerName, String certSerial)
        {
            ESSCertID certId = new ESSCertID();
            certId.CertHash.Octet = certSha1Hash;

            GeneralName name = new GeneralName();

            Asn1.Name issuer = new Asn1.Name();
            issuer.Decode(issuerName);
            name.SetValueAndType(issuer, 4);
            certId.IssuerSerial.Issuer.Add(name);
            // The serial string is parsed in radix 10, and ToByteArray gives big-endian two's
            // complement, so "255" becomes the bytes 00 FF.
            BigInteger bi = new BigInteger(certSerial, 10);
            certId.IssuerSerial.SerialNumber.OctetString = bi.ToByteArray();

            return certId;
        }
    }
}
