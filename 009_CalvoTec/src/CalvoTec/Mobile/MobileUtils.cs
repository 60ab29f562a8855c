/*
 * Supports signing where the private-key operation happens elsewhere. The attribute builders wrap
 * a precomputed data hash in a CMS signed-attribute set (message digest, content type, a
 * signing-certificate attribute and mostly a signing time), then return its DER encoding or a
 * digest of it for the external signer. BuildCms packs the signer certificate, the returned
 * signature, the original data and those same attribute bytes into a CMS ContentInfo. AddSignature
 * moves a second signer into an existing CMS. Attributes stamped with DateTime.Now must be kept
 * between the two steps, not rebuilt.
 */
using System;
using System.Collections.Generic;

using BelmeTo;
using ZalneRio;
using BelmeTo.CMS;
using BelmeTo.X509;

namespace CalvoTec.Mobile
{
    public static class MobileUtils
    {
        /// <summary>
        /// Yeni imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="hash">SHA256 hash degeri.</param>
        /// <param name="certHash">Sertifikanin SHA256 hash degeri.</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetSignedAttributesWithHashV2(byte[] hash, byte[] certHash)
        {
            // The doc comment describes this OID as SHA256. It names the algorithm of certHash
            // inside the signing-certificate-v2 attribute and has no bearing on how hash was
            // computed.
            return GetSignedAttributesWithHashV2(hash, certHash, "2.16.840.1.101.3.4.2.1");
        }

        /// <summary>
        /// Yeni imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="hash">SHA256 hash degeri.</param>
        /// <param name="certHash">Sertifikanin SHA256 hash degeri.</param>
        /// <param name="issuer">Sertifikanin DER formatindaki Issuer'i.</param>
        /// <param name="serial">Sertifikanin Serial (Hex numara olmasina dikkat edilmeli! (Ornek: "40512CC5"))</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetSignedAttributesWithHashV2(byte[] hash, byte[] certHash, byte[] issuer, string serial)
        {
            return GetSignedAttributesWithHashV2(hash, certHash, issuer, serial, "2.16.840.1.101.3.4.2.1");
        }

        /// <summary>
        /// Yeni imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="hash">Digest degeri.</param>
        /// <param name="certHash">Sertifikanin Digest degeri.</param>
        /// <param name="digestor">Digest algoritma OID.</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetSignedAttributesWithHashV2(byte[] hash, byte[] certHash, string digestor)
        {
            // Issuer and serial are passed as null, so MobileSigningCertificateV2Attribute
            // receives only the certificate hash and the digest OID.
            return GetSignedAttributesWithHashV2(hash, certHash, null, null, digestor);
        }

        /// <summary>
        /// Yeni imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="hash">SHA256 hash degeri.</param>
        /// <param name="certHash">Sertifikanin SHA256 hash degeri.</param>
        /// <param name="issuer">Sertifikanin DER formatindaki Issuer'i.</param>
        /// <param name="serial">Sertifikanin Serial (Hex numara olmasina dikkat edilmeli! (Ornek: "40512CC5"))</param>
        /// <param name="digestor">Digest algoritma OID.</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetSignedAttributesWithHashV2(byte[] hash, byte[] certHash, byte[] issuer, string serial, string digestor)
        {
            // Attributes are added in this order: message digest, content type,
            // signing-certificate-v2, signing time. Each is converted with ToAsnAttribute into one
            // SignedAttributes. Its Encode result is what the external signer signs and what
            // BuildCms later expects.
            List<Pkcs9Attribute> attributes = new List<Pkcs9Attribute>();

            MessageDigestAttr messageDigest = new MessageDigestAttr();
            messageDigest.HashValue = hash;
            attributes.Add(messageDigest);

            ContentTypeAttr contentType = new ContentTypeAttr();
            // This is the CMS data content type, matching the eContentType that BuildCms writes.
            contentType.Type = "1.2.840.113549.1.7.1";
            attributes.Add(contentType);

            // Sertifikaya ait bilgilerin imzalanmasi icin.

            SigningCertificateV2Attr signingCertV2 = new MobileSigningCertificateV2Attribute(certHash, digestor, issuer, serial);
            attributes.Add(signingCertV2);

            // DateTime.Now makes the encoding differ between calls, so two calls with equal inputs
            // give different bytes to sign.
            attributes.Add(new SigningTimeAttr(DateTime.Now));

            SignedAttributes signedAttrs = new SignedAttributes();
            foreach (Pkcs9Attribute attribute in attributes)
            {
                signedAttrs.Add(attribute.ToAsnAttribute());
            }

            return signedAttrs.Encode();
        }

        /// <summary>
        /// Eski/Standart imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="hash">SHA256 hash degeri.</param>
        /// <param name="certSha1Hash">Sertifikanin SHA1 hash degeri.</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetSignedAttributesWithHash(byte[] hash, byte[] certSha1Hash)
        {
            // Same layout as the V2 builder, but uses the version-1 signing-certificate attribute
            // built only from a SHA-1 certificate hash.
            List<Pkcs9Attribute> attributes = new List<Pkcs9Attribute>();

            MessageDigestAttr messageDigest = new MessageDigestAttr();
            messageDigest.HashValue = hash;
            attributes.Add(messageDigest);

            ContentTypeAttr contentType = new ContentTypeAttr();
            contentType.Type = "1.2.840.113549.1.7.1";
            attributes.Add(contentType);

            // Sertifikaya ait bilgilerin imzalanmasi icin.

            SigningCertificateAttr signingCert = new MobileSigningCertificateAttribute(certSha1Hash);
            attributes.Add(signingCert);

            attributes.Add(new SigningTimeAttr(DateTime.Now));

            SignedAttributes signedAttrs = new SignedAttributes();
            foreach (Pkcs9Attribute attribute in attributes)
            {
                signedAttrs.Add(attribute.ToAsnAttribute());
            }

            return signedAttrs.Encode();
        }

        /// <summary>
        /// Eski/Standart imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="hash">SHA1 hash degeri.</param>
        /// <param name="certSha1Hash">Sertifikanin SHA1 hash degeri.</param>
        /// <param name="issuerDN">Sertifikanin DER formatindaki Issuer'i.</param>
        /// <param name="serial">Sertifikanin Serial (Hex numara olmasina dikkat edilmeli! (Ornek: "40512CC5"))</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetSignedAttributesWithHash(byte[] hash, byte[] certSha1Hash, byte[] issuerDN, string serial)
        {
            // Same as the two-argument overload, except issuerDN and serial are also passed to
            // MobileSigningCertificateAttribute. serial is a hex string, not a decimal one.
            List<Pkcs9Attribute> attributes = new List<Pkcs9Attribute>();

            MessageDigestAttr messageDigest = new MessageDigestAttr();
            messageDigest.HashValue = hash;
            attributes.Add(messageDigest);

            ContentTypeAttr contentType = new ContentTypeAttr();
            contentType.Type = "1.2.840.113549.1.7.1";
            attributes.Add(contentType);

            // Sertifikaya ait bilgilerin imzalanmasi icin.

            SigningCertificateAttr signingCert = new MobileSigningCertificateAttribute(certSha1Hash, issuerDN, serial);
            attributes.Add(signingCert);

            attributes.Add(new SigningTimeAttr(DateTime.Now));

            SignedAttributes signedAttrs = new SignedAttributes();
            foreach (Pkcs9Attribute attribute in attributes)
            {
                signedAttrs.Add(attribute.ToAsnAttribute());
            }

            return signedAttrs.Encode();
        }

        public static byte[] GetSignedAttributes(byte[] data, byte[] certSha1Hash)
        {
            // Hashes data with the SHA-1 digestor. A CMS built from this set should therefore use
            // the five-argument BuildCms with a SHA-1 digestor, since the short overload declares
            // SHA-256.
            byte[] hash = new DotNetSha1Digestor().Digest(data);

            return GetSignedAttributesWithHash(hash, certSha1Hash);
        }

        public static byte[] BuildCms(byte[] signerCertBytes,
                                      byte[] signatureBytes,
                                      byte[] originalDataBytes,
                                      byte[] signedAttributesBytes)
        {
            // Defaults to the SHA-256 digestor, whose Algorithm identifier becomes the SignerInfo
            // digest algorithm. It must match the algorithm used for the message-digest attribute.
            return BuildCms(signerCertBytes, signatureBytes, originalDataBytes, signedAttributesBytes, new DotNetSha256Digestor());
        }

        public static byte[] BuildCms(byte[] signerCertBytes,
                                      byte[] signatureBytes,
                                      byte[] originalDataBytes,
                                      byte[] signedAttributesBytes, 
                                      IDigest digestor)
        {
            ZalneRio.CertificateInfo signerCertInfo = new ZalneRio.CertificateInfo(signerCertBytes);

            BelmeTo.X509.Certificate signerCert = signerCertInfo.ToAsnCertificate();

            SignedData signedData = new SignedData();
            // SignedData is explicitly tagged [0] so its encoding can be placed as the content
            // field of the outer ContentInfo built below.
            signedData.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0); // Tag[0]
            signedData.Version.Value = 1;

            // The original data is embedded, so the result is an attached signature. Its hash must
            // equal the message digest inside signedAttributesBytes.
            signedData.EncapContentInfo.EContent.Octet = originalDataBytes;
            signedData.EncapContentInfo.EContentType.Value = "1.2.840.113549.1.7.1"; // inner CMS kısmının oid'i

            SignerInfo signerInfo = new SignerInfo();

            // Signer Infodaki sid kısmı IssuerAndSerialNumber outer tag'ı ile dolduruluyor.
            IssuerAndSerialNumber issuerAndSerialNumber = new IssuerAndSerialNumber();
            issuerAndSerialNumber.Issuer.Decode(signerCert.TbsCertificate.Issuer.Encode());
            issuerAndSerialNumber.SerialNumber.Decode(signerCert.TbsCertificate.SerialNumber.Encode());

            // Choice index 0 selects IssuerAndSerialNumber for the sid, which pairs with
            // SignerInfo version 1. Issuer and serial are copied from the certificate by an
            // encode-then-decode round trip.
            signerInfo.Sid.SetValueAndType(issuerAndSerialNumber, 0);
            signerInfo.Version.Value = 1;

            signerInfo.DigestAlgorithm.Decode(digestor.Algorithm.Encode());

            // The SignedData digestAlgorithms set receives the same identifier, so it lists
            // exactly this signer's algorithm.
            signedData.DigestAlgorithms.Add(signerInfo.DigestAlgorithm);

            SignatureAlgorithmIdentifier signatureAlgorithm = new SignatureAlgorithmIdentifier();
            // A fixed signature algorithm OID is written whatever the digestor, so signatureBytes
            // must be a signature of that kind.
            signatureAlgorithm.Algorithm.Value = "1.2.840.113549.1.1.1";
            signerInfo.SignatureAlgorithm.Decode(signatureAlgorithm.Encode());

            SignedAttributes signerInfoSignedAttributes = new SignedAttributes();
            // The caller's bytes are the universal SET encoding that was signed. They are decoded
            // and re-tagged implicit [0], the form CMS requires inside SignerInfo. The attribute
            // content does not change, so the signature still verifies against the SET form.
            signerInfoSignedAttributes.Decode(signedAttributesBytes);
            signerInfoSignedAttributes.SetImplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
            signerInfo.SignedAttrs.Decode(signerInfoSignedAttributes.Encode());

            signerInfo.Signature.Octet = signatureBytes;

            CertificateChoices signerCertFromAsn = new CertificateChoices();
            signerCertFromAsn.Decode(signerCert.Encode());

            // Exactly one certificate and one signer are placed here. AddSignature reads index 0
            // of both lists when merging.
            signedData.Certificates.Add(signerCertFromAsn);
            signedData.SignerInfos.Add(signerInfo);

            ContentInfo cms = new ContentInfo();
            cms.ContentType.Value = "1.2.840.113549.1.7.2"; // outer CMS kısmının oid'i
            // The outer ContentInfo carries the CMS signed-data OID, with the SignedData encoding
            // as its content.
            cms.Content.Decode(signedData.Encode());

            return cms.Encode();
        }

        /// <summary>
        /// Appends the first signer and first certificate of cms2 to cms1's SignedData. cms1's
        /// content, digest algorithms and other fields are kept, and any further signers or
        /// certificates in cms2 are dropped. Both inputs must be ContentInfo-wrapped SignedData, as
        /// BuildCms produces.
        /// </summary>
        public static byte[] AddSignature(byte[] cms1, byte[] cms2)
        {
            try
            {
                ContentInfo asnContentInfo1 = new ContentInfo();
                ContentInfo asnContentInfo2 = new ContentInfo();

                asnContentInfo1.Decode(cms1);
                asnContentInfo2.Decode(cms2);

                SignedData signedData1 = new SignedData();
                // Both SignedData objects need the explicit [0] tag set before Decode so they
                // accept the tagged bytes taken from ContentInfo.Content.
                signedData1.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
                SignedData signedData2 = new SignedData();
                signedData2.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);

                signedData1.Decode(asnContentInfo1.Content.Encode());
                signedData2.Decode(asnContentInfo2.Content.Encode());

                // The certificate is appended even if cms1 already holds it. cms2's digest
                // algorithm is not added to cms1's digestAlgorithms set.
                signedData1.SignerInfos.Add(signedData2.SignerInfos[0]);
                signedData1.Certificates.Add(signedData2.Certificates[0]);

                ContentInfo targetCms = new ContentInfo();
                targetCms.ContentType.Value = "1.2.840.113549.1.7.2";
                targetCms.Content.Decode(signedData1.Encode());

                return targetCms.Encode();
            }
            catch (Exception ex)
            {
                // Any failure, including decode errors or cms2 lacking a signer or certificate,
                // surfaces as a plain Exception whose message is the fixed prefix followed by the
                // original message.
                throw new Exception("İmza eklemedi: " + ex.Message);
            }
        }

        public static byte[] GetDataToBeSignedForAvea(byte[] dataToBeSigned, byte[] certBytes)
        {
            // The SHA-1 digest of the data becomes the message digest of the set built by the
            // WithHash overload below.
            byte[] hash = new DotNetSha1Digestor().Digest(dataToBeSigned);

            return GetDataToBeSignedForAveaWithHash(hash, certBytes);
        }

        public static byte[] GetDataToBeSignedForAveaWithHash(byte[] hash, byte[] certBytes)
        {
            // This set has no signing-time attribute. The method returns the SHA-1 digest of the
            // encoded set, not the set itself.
            SignedAttributes signedAttrs = new SignedAttributes();

            DotNetSha1Digestor digestor = new DotNetSha1Digestor();

            MessageDigestAttr messageDigest = new MessageDigestAttr();
            messageDigest.HashValue = hash;
            signedAttrs.Add(messageDigest.ToAsnAttribute());

            ContentTypeAttr contentType = new ContentTypeAttr();
            contentType.Type = "1.2.840.113549.1.7.1";
            signedAttrs.Add(contentType.ToAsnAttribute());

            // SigningCertificateAttr receives the SHA-1 digestor and the full certificate bytes
            // and computes the certificate hash itself, unlike the Mobile attribute classes above,
            // which take a ready-made hash.
            SigningCertificateAttr signingCert = new SigningCertificateAttr(digestor, certBytes);
            signedAttrs.Add(signingCert.ToAsnAttribute());

            return digestor.Digest(signedAttrs.Encode());
        }
       
        public static byte[] GetDataToBeSignedForVodafone(byte[] dataToBeSigned, byte[] certBytes)
        {
            byte[] hash = new DotNetSha1Digestor().Digest(dataToBeSigned);
            
            return GetDataToBeSignedForVodafoneWithHash(hash, certBytes);
        }

        /// <summary>
        /// Vodafone'in yeni imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="dataToBeSigned">Imzalanacak data.</param>
        /// <param name="certBytes">Imzalamak icin kullanilacak sertifika bytes.</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetDataToBeSignedForVodafone256(byte[] dataToBeSigned, byte[] certBytes)
        {
            // The SHA-256 counterpart builds a set with a signing-certificate-v2 attribute.
            byte[] hash = new DotNetSha256Digestor().Digest(dataToBeSigned);

            return GetDataToBeSignedForVodafoneWithHash256(hash, certBytes);
        }

        /// <summary>
        /// Vodafone'in yeni imza formati icin imzalanmasi gereken attr'leri olusturur.
        /// </summary>
        /// <param name="hash">SHA256 hash degeri.</param>
        /// <param name="certBytes">Imzalamak icin kullanilacak sertifika bytes.</param>
        /// <returns>Imzalanmasi gereken attr'ler.</returns>
        public static byte[] GetDataToBeSignedForVodafoneWithHash256(byte[] hash, byte[] certBytes)
        {
            // Attributes are added as message digest, content type, signing time, then
            // signing-certificate-v2 hashed from certBytes by SHA-256. The encoded set itself is
            // returned, both for signing and for BuildCms.
            SignedAttributes signedAttrs = new SignedAttributes();

            DotNetSha256Digestor digestor = new DotNetSha256Digestor();

            MessageDigestAttr messageDigest = new MessageDigestAttr();
            messageDigest.HashValue = hash;
            signedAttrs.Add(messageDigest.ToAsnAttribute());

            ContentTypeAttr contentType = new ContentTypeAttr();
            contentType.Type = "1.2.840.113549.1.7.1";
            signedAttrs.Add(contentType.ToAsnAttribute());

            signedAttrs.Add(new SigningTimeAttr(DateTime.Now).ToAsnAttribute());

            SigningCertificateV2Attr signingCertV2 = new SigningCertificateV2Attr(digestor, certBytes);
            signedAttrs.Add(signingCertV2.ToAsnAttribute());

            return signedAttrs.Encode();
        }

        public static byte[] GetDataToBeSignedForVodafoneWithHash(byte[] hash, byte[] certBytes)
        {
            // Same order as the SHA-256 variant, but with the version-1 signing-certificate
            // attribute hashed by SHA-1. It returns the encoded set.
            SignedAttributes signedAttrs = new SignedAttributes();

            DotNetSha1Digestor digestor = new DotNetSha1Digestor();

            MessageDigestAttr messageDigest = new MessageDigestAttr();
            messageDigest.HashValue = hash;
            signedAttrs.Add(messageDigest.ToAsnAttribute());

            ContentTypeAttr contentType = new ContentTypeAttr();
            contentType.Type = "1.2.840.113549.1.7.1";
            signedAttrs.Add(contentType.ToAsnAttribute());

            signedAttrs.Add(new SigningTimeAttr(DateTime.Now).ToAsnAttribute());

            SigningCertificateAttr signingCert = new SigningCertificateAttr(digestor, certBytes);
            signedAttrs.Add(signingCert.ToAsnAttribute());

            return signedAttrs.Encode();
        }

        public static byte[] GetHashOfDataToBeSignedForVodafone(byte[] dataToBeSigned, byte[] certBytes)
        {
            byte[] hash = new DotNetSha1Digestor().Digest(dataToBeSigned);

            return GetHashOfDataToBeSignedForVodafoneWithHash(hash, certBytes);
        }

        public static byte[] GetHashOfDataToBeSignedForVodafoneWithHash(byte[] hash, byte[] certBytes)
        {
            // Builds the same set as the previous method but returns only its SHA-1 digest.
            // Because of the fresh signing time, a later call to that method does not reliably
            // reproduce the set behind this digest.
            SignedAttributes signedAttrs = new SignedAttributes();

            DotNetSha1Digestor digestor = new DotNetSha1Digestor();

            MessageDigestAttr messageDigest = new MessageDigestAttr();
            messageDigest.HashValue = hash;
            signedAttrs.Add(messageDigest.ToAsnAttribute());

            ContentTypeAttr contentType = new ContentTypeAttr();
            contentType.Type = "1.2.840.113549.1.7.1";
            signedAttrs.Add(contentType.ToAsnAttribute());

            signedAttrs.Add(new SigningTimeAttr(DateTime.Now).ToAsnAttribute());

            SigningCertificateAttr signingCert = new SigningCertificateAttr(digestor, certBytes);
            signedAttrs.Add(signingCert.ToAsnAttribute());

            return digestor.Digest(signedAttrs.Encode());
        }
    }
}
