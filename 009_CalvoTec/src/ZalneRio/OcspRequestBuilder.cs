/*
 * Builds an encoded OCSP request with one CertID for Certificate, which must be set first. Both
 * the issuer name hash and the issuer key hash use the SHA-1 OID. The issuer certificate is
 * downloaded when configuration enables it. If that is off or returns null, a local root source is
 * asked instead, and the method throws when neither yields one.
 */
using BelmeTo;
using BelmeTo.X509;
using System;

namespace ZalneRio
{
    public class OcspRequestBuilder : IRequestBuilder
    {
        private Certificate certificate;

        public Certificate Certificate
        {
            get { return certificate; }
            set { certificate = value; }
        }

        public byte[] BuildRequest()
        {
            CertID certId = new CertID();
            DotNetDigestFactory digestFactory = new DotNetDigestFactory();
            IDigest digester = digestFactory.GetInstance(new DigestParameters("1.3.14.3.2.26"));
            certId.SerialNumber.OctetString = certificate.TbsCertificate.SerialNumber.OctetString;
            // The name hash covers the encoded issuer Name taken from the subject certificate
            // itself, so no issuer certificate is needed for it.
            certId.IssuerNameHash.Octet = digester.Digest(certificate.TbsCertificate.Issuer.Encode());

            CertificateInfo certInfo = null;
            if (ZalneRio.Config.WelvirexConfig.DefaultConfig.DownloadESHSCert)
                  certInfo = new CertificateInfo(certificate).DownloadIssuerCert(ZalneRio.Config.WelvirexConfig.DefaultConfig.GetCertProxy());
            if(certInfo==null)
                certInfo =  new CalvoTec.Validation.Root.RootSource().GetIssuerCert(this.certificate);

            if (certInfo == null)
                throw new Exception("Kök Sertifika Bulunamadı.");

            Certificate certIssuer = certInfo.ToAsnCertificate();
            // The key hash covers only the issuer's SubjectPublicKey bytes, not the surrounding
            // algorithm identifier.
            certId.IssuerKeyHash.Octet = digester.Digest(certIssuer.TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);
            certId.HashAlgorithm.Algorithm.Value = "1.3.14.3.2.26";

            Request req = new Request();
            // The CertID is moved into the request by encoding it and decoding it into ReqCert.
            req.ReqCert.Decode(certId.Encode());
            OCSPRequest ocspRequest = new OCSPRequest();
            ocspRequest.TbsRequest.RequestList.Add(req);
            return ocspRequest.Encode();
        }
    }
}
