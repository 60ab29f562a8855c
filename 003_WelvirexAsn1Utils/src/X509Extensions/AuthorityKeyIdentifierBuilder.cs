using System;
using BelmeTo.X509;
using ZalneRio;
using Welvirex.CryptoHW;
using Welvirex.CryptoHW.Digestion;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class AuthorityKeyIdentifierBuilder : ExtensionBuilder
    {
        private byte[] kid;

        public AuthorityKeyIdentifierBuilder(bool isCritical, SubjectPublicKeyInfo issuerSpki)
        {
            // With no common device instance, SHA-1 runs through .NET. Otherwise it runs on the
            // device. Both hash only the public key bit string, not the whole
            // SubjectPublicKeyInfo.
            if (CommonDevice.Instance == null)
            {
                DotNetSha1Digestor digestor = new DotNetSha1Digestor();
                kid = digestor.Digest(issuerSpki.SubjectPublicKey.OctetString);
            }
            else
            {
                Sha1Digestor sha1 = new Sha1Digestor(CommonDevice.Instance);
                kid = sha1.Digest(issuerSpki.SubjectPublicKey.OctetString);
            }
        }


        public AuthorityKeyIdentifierBuilder(bool isCritical, Byte[] subjectKeyIdentifierExtensionOctets)
        {
            SubjectKeyIdentifier skid = new SubjectKeyIdentifier();
            // The bytes are decoded as a SubjectKeyIdentifier, so the caller passes that
            // extension's value octets, and its octets are reused as the identifier unchanged.
            skid.Decode(subjectKeyIdentifierExtensionOctets);
            kid = skid.Octet;
        }


        public AuthorityKeyIdentifierBuilder(bool isCritical, CertificateInfo ci, bool keyId, bool authorityCertIssuer, bool authorityCertSerialNumber)
        {
            Sha1Digestor sha1 = new Sha1Digestor(CommonDevice.Instance);
            // The key is reached by converting the CertificateInfo to an ASN.1 certificate.
            // Hashing always uses the common device here.
            kid = sha1.Digest(ci.ToAsnCertificate().TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);
        }


        protected override string Oid
        {
            get { return "2.5.29.35"; }
        }

        /// <summary>
        /// Only KeyIdentifier is filled in.
        /// </summary>
        protected override byte[] GetEncoded()
        {
            AuthorityKeyIdentifier aif = new AuthorityKeyIdentifier();
            aif.KeyIdentifier.Octet = kid;
            return aif.Encode();
        }
    }
}
