/*
 * Builds decoded ASN.1 objects from raw DER bytes, chosen by the generic type T. Certificates,
 * CRLs and basic OCSP responses are simply decoded. The three reference types (CRL, OCSP and
 * certificate identifiers) decode their source and also hash the raw input bytes with an IDigest.
 * They then copy selected fields into the reference type by encoding each field and decoding it
 * into the target. When no digestor is given, one is built from the configured default digest
 * algorithm.
 */
using System;
using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.Extras;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;

namespace Welvirex.Asn1Utils
{
    public class ArchiveFactory<T> where T : AsnType, new()
    {
        /// <summary>
        /// The default digestor is built even when T is a plain decoded type that never uses it, so
        /// an unsupported configured algorithm throws for every type.
        /// </summary>
        public static T CreateData(Byte[] rawData)
        {
            return CreateData(rawData, CreateDigestor(WelvirexConfig.DefaultConfig.DefaultDigestAlgorithm));
        }


        /// <summary>
        /// Dispatch compares T against each supported type exactly, so a subclass of a listed type
        /// reaches the final throw.
        /// </summary>
        public static T CreateData(Byte[] rawData, IDigest digestor)
        {
            Type t = typeof(T);

            if (t.Equals(typeof(CrlValidatedID)))
            {
                // The cast goes through AsnType because C# will not convert a concrete class
                // straight to the type parameter T, but it will convert from the shared base.
                return (T)(AsnType)createCrlValidatedID(rawData, digestor);
            }
            else if (t.Equals(typeof(OcspResponsesID)))
            {
                return (T)(AsnType)createOcspResponsesID(rawData, digestor);
            }
            else if (t.Equals(typeof(OtherCertID)))
            {
                return (T)(AsnType)createOtherCertID(rawData, digestor);
            }
            else if (t.Equals(typeof(CertificateList)))
            {
                return (T)(AsnType)createCertificateList(rawData);
            }
            else if (t.Equals(typeof(BasicOCSPResponse)))
            {
                return (T)(AsnType)createBasicOCSPResponse(rawData);
            }
            else if (t.Equals(typeof(Certificate)))
            {
                return (T)(AsnType)createCertificate(rawData);
            }
            else
            {
                throw new Exception("Unknown attribute type for factory: " + t.ToString());
            }
        }


        private static CertificateList createCertificateList(Byte[] rawCrlData)
        {
            CertificateList crl = new CertificateList();
            crl.Decode(rawCrlData);

            return crl;
        }

        private static BasicOCSPResponse createBasicOCSPResponse(Byte[] rawOcspData)
        {
            BasicOCSPResponse bocsp = new BasicOCSPResponse();
            bocsp.Decode(rawOcspData);

            return bocsp;
        }

        private static Certificate createCertificate(Byte[] rawCertData)
        {
            Certificate cert = new Certificate();
            cert.Decode(rawCertData);

            return cert;
        }

        /// <summary>
        /// The hash covers exactly the bytes passed in, so two encodings of the same object give
        /// different hashes. The algorithm OID is copied from the digestor so that the stored value
        /// and the named algorithm always agree.
        /// </summary>
        private static OtherHashAlgAndValue createOtherHashAlgAndValue(Byte[] rawData, IDigest digestor)
        {
            OtherHashAlgAndValue otherHash = new OtherHashAlgAndValue();
            otherHash.HashValue.Octet = digestor.Digest(rawData);
            otherHash.HashAlgorithm.Algorithm.Value = ((AlgorithmIdentifier)digestor.Algorithm).Algorithm.Value;

            return otherHash;
        }

        private static CrlValidatedID createCrlValidatedID(Byte[] rawCrlData, IDigest digestor)
        {
            CertificateListLite crl  = new CertificateListLite();
            // The lite CRL type is only decoded to reach the to-be-signed fields. The hash is
            // still taken over the full raw bytes.
            crl.Decode(rawCrlData);

            CrlValidatedID crlValidatedId = new CrlValidatedID();

            OtherHashAlgAndValue otherHash = createOtherHashAlgAndValue(rawCrlData, digestor);
            // The hash record is stored under choice type 16. The other two reference builders use
            // the same value.
            crlValidatedId.CrlHash.SetValueAndType(otherHash, 16);
            crlValidatedId.CrlIdentifier.CrlIssuedTime.Value = crl.TbsCertList.ThisUpdate.Value;
            // Encoding the issuer and decoding it into the target field copies the Name into the
            // identifier's own field type.
            crlValidatedId.CrlIdentifier.Crlissuer.Decode(crl.TbsCertList.Issuer.Encode());
            crlValidatedId.CrlIdentifier.CrlNumber.Decode(crl.TbsCertList.CrlExtensions["2.5.29.20"].ExtnValue.Octet);

            return crlValidatedId;
        }


        private static OcspResponsesID createOcspResponsesID(Byte[] rawOcspData, IDigest digestor)
        {
            BasicOCSPResponse bocsp = createBasicOCSPResponse(rawOcspData);

            OcspResponsesID ocspResponseID = new OcspResponsesID();

            OtherHashAlgAndValue otherHash = createOtherHashAlgAndValue(rawOcspData, digestor);
            ocspResponseID.OcspRepHash.SetValueAndType(otherHash, 16);
            // The responder ID and production time are copied by re-encoding them, so the full
            // response is decoded first only to reach these two fields.
            ocspResponseID.OcspIdentifier.OcspResponderID.Decode(bocsp.TbsResponseData.ResponderID.Encode());
            ocspResponseID.OcspIdentifier.ProducedAt.Decode(bocsp.TbsResponseData.ProducedAt.Encode());


            return ocspResponseID;
        }


        private static OtherCertID createOtherCertID(Byte[] rawCertData, IDigest digestor)
        {
            Certificate cert = createCertificate(rawCertData);
            OtherCertID otherCertId = new OtherCertID();

            OtherHashAlgAndValue otherHash = createOtherHashAlgAndValue(rawCertData, digestor);

            otherCertId.OtherCertHash.SetValueAndType(otherHash, 16);

            GeneralName gn = new GeneralName();
            // The certificate issuer Name becomes a GeneralName with choice type 4 and is the only
            // entry added to IssuerSerial.Issuer.
            gn.SetValueAndType(cert.TbsCertificate.Issuer, 4);
            otherCertId.IssuerSerial.Issuer.Add(gn);

            otherCertId.IssuerSerial.SerialNumber.Decode(cert.TbsCertificate.SerialNumber.Encode());

            return otherCertId;
        }

        /// <summary>
        /// Maps the supported enum values (Md5, Sha1, Sha224, Sha256) to the .NET-backed digestors.
        /// Any other value throws.
        /// </summary>
        private static IDigest CreateDigestor(DigestAlgorithmTypes tip)
        {
            switch (tip)
            {
                case DigestAlgorithmTypes.Md5:
                    return new DotNetMd5Digestor();
                case DigestAlgorithmTypes.Sha1:
                    return new DotNetSha1Digestor();
                case DigestAlgorithmTypes.Sha224:
                    return new DotNetSha224Digestor();
                case DigestAlgorithmTypes.Sha256:
                    return new DotNetSha256Digestor();
                default:
                    throw new Exception("Bilinmeyen ozetleme algoritmasi tipi: " + tip);
            }
        }
    }
}
