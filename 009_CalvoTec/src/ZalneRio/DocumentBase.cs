/*
 * Builds CMS SignedData signatures for a document whose concrete subclass supplies the message
 * bytes and the hooks around signing. UnsafeSign calls UnsafeSignInit, then processSigning, then
 * hands the resulting SignerInfo to UnsafeSignFinalize. processSigning fills a SignerInfo with
 * issuer and serial, digest and signature algorithms, optional signed attributes and the signature
 * value. It also adds the signer's digest algorithm and certificate to the shared signedData
 * without duplicates. RemoveSignature searches the top-level signatures and their
 * counter-signatures by signature value.
 */
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.X509;
using System;
using System.Collections.Generic;

namespace ZalneRio
{
    public abstract class DocumentBase : ICmsSign
    {
        #region fields and properties

        protected SignedData signedData;
        /// <summary>
        /// Top-level signatures; each may carry nested counter-signatures in its own SignatureInfos
        /// list, which RemoveSignature checks before removing.
        /// </summary>
        protected List<SignatureInfo> signatureInfos = new List<SignatureInfo>();
        public static string hashingOid = "1.3.14.3.2.26";

        #region abstracts

        protected abstract void ContentTypeAddingProcess(List<Pkcs9Attribute> attrs);
        protected abstract void UnsafeSignInit();
        protected abstract void UnsafeSignFinalize(SignerInfo sinfo);
        protected abstract byte[] Message { get; }
        protected abstract void removeSignature(byte[] signatureValue);

        #endregion

        internal SignedData AsnSignedData
        {
            get { return signedData; }
        } //do not remove internal modifier!

        public List<SignatureInfo> SignatureInfos
        {
            get { return signatureInfos; }
        }
        #endregion

        #region private functions

        /// <summary>
        /// Adds the certificate only if no existing entry has a byte-identical encoding, so signing
        /// twice with one certificate keeps a single copy; each check re-encodes every stored
        /// entry.
        /// </summary>
        private void addCertChoiceToSignedDataCertificates(CertificateChoices certChoice)
        {
            var encoded = certChoice.Encode();
            var exist = false;
            foreach (var item in signedData.Certificates)
            {
                if (Utils.AreEqual(item.Encode(), encoded)) { exist = true; break; }
            }
            if (!exist) { signedData.Certificates.Add(certChoice); }
        }
        /// <summary>
        /// Same byte-equality check as for certificates, so several signers using one digest
        /// algorithm list it only once.
        /// </summary>
        private void addDigAlgIdToSignedDataDigAlgIds(DigestAlgorithmIdentifier digAlgIdentifier)
        {
            var exist = false;
            foreach (var item in signedData.DigestAlgorithms)
            {
                if (Utils.AreEqual(item.Encode(), digAlgIdentifier.Encode())) { exist = true; break; }
            }
            if (!exist) { signedData.DigestAlgorithms.Add(digAlgIdentifier); }
        }
        private byte[] ToDtbs(SignedAttributes signedAttributes)
        {
            return signedAttributes.Encode();
        }
        #endregion

        #region public functions
        /// <summary>
        /// Walks the top-level signatures in order. A matching value is removed through the
        /// subclass hook, unless it has counter-signatures, in which case it throws. Otherwise each
        /// signature is asked to remove a matching counter-signature. Returns false for an empty
        /// list or when nothing matches.
        /// </summary>
        public virtual bool RemoveSignature(byte[] signatureValue)
        {
            if (signatureInfos == null || signatureInfos.Count == 0) return false;
            foreach (var si in this.signatureInfos)
            {
                if (Utils.AreEqual(si.SignatureValue, signatureValue))
                {
                    if (si.SignatureInfos != null && si.SignatureInfos.Count > 0)
                    {
                        throw new InvalidOperationException("Silinmesi istenen imza üzerinde seri imzalar bulunduğundan imza silinemiyor!");
                    }
                    removeSignature(signatureValue);
                    return true;
                }
                else if (si.RemoveCounterSignature(signatureValue))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region SignedAttiributes

        /// <summary>
        /// The resulting attribute order is message digest, whatever ContentTypeAddingProcess adds,
        /// the caller's list, then the signing-certificate attribute.
        /// </summary>
        private SignedAttributes setSignedAttributes(List<Pkcs9Attribute> list, ISignatureProvider signatureProvider)
        {
            var attrs = new List<Pkcs9Attribute>();
            var signedAttributes = new SignedAttributes();
            #region Message-Digest
            var msgDigest = new MessageDigestAttr();
            // The hash covers Message as it is now, so Message must hold its final content before
            // signing.
            msgDigest.HashValue = signatureProvider.Digest.Digest(Message);
            attrs.Add(msgDigest);

            //ContentType varsa bu not alınmalı
            ContentTypeAddingProcess(attrs);
            #endregion
            #region custom

            attrs.AddRange(list);
            #endregion

            #region Signing-Certificate

            // The choice between the V1 and V2 signing-certificate attributes rests only on a
            // literal comparison of the digest OID string; every other OID takes the V2 branch.
            if (signatureProvider.Digest.Algorithm.Algorithm.Value == "1.3.14.3.2.26")//sha-1 issuer:SerialNumber
            {
                var sigCert = new SigningCertificateAttr(signatureProvider.Digest, signatureProvider.SigningCertificate.RawData);
                attrs.Add(sigCert);
            }
            else //sha-2 issuer bytes serialnumber
            {
                var sigCert = new SigningCertificateV2Attr(signatureProvider.Digest, signatureProvider.SigningCertificate.RawData);
                attrs.Add(sigCert);
            }
            #endregion

            foreach (var item in attrs)
            {
                signedAttributes.Add(item.ToAsnAttribute());
            }
            return signedAttributes;
        } 
        #endregion

        #region signing
        
        /// <summary>
        /// The hooks run in a fixed order around processSigning, and signedData must already be
        /// usable when processSigning adds algorithms and certificates to it.
        /// </summary>
        public void UnsafeSign(ISignatureProvider signatureProvider, List<Pkcs9Attribute> signedAttrs)
        {
            UnsafeSignInit();
            var signerInfo = processSigning(signatureProvider, signedAttrs);
            UnsafeSignFinalize(signerInfo);
        }

        private SignerInfo processSigning(ISignatureProvider signatureProvider, List<Pkcs9Attribute> signedAttrs)
        {
            var cert = signatureProvider.SigningCertificate.ToAsnCertificate();
            var signerInfo = new SignerInfo();
            #region ASN.1 SignerInfo versiyon 1 olacak

            #region SignerInfo - Subject CMS/RFC section 5.3 signerInfo type

            var isser = new IssuerAndSerialNumber();
            // Issuer and serial are copied by encoding and then decoding, so the SignerInfo holds
            // its own ASN.1 objects rather than the certificate's.
            isser.Issuer.Decode(cert.TbsCertificate.Issuer.Encode());
            isser.SerialNumber.Decode(cert.TbsCertificate.SerialNumber.Encode());
            signerInfo.Sid.SetValueAndType(isser, 0);

            // Version 1 goes with the issuer-and-serial identifier chosen just above (choice 0).
            signerInfo.Version.Value = 1;

            #endregion

            #region Digest Algoritması

            var digest = signatureProvider.Digest;

            signerInfo.DigestAlgorithm.Decode(digest.Algorithm.Encode());
            addDigAlgIdToSignedDataDigAlgIds(signerInfo.DigestAlgorithm);

            #endregion

            #region İmza Algoritması

            signerInfo.SignatureAlgorithm.Decode(signatureProvider.Algorithm.Encode());
            #endregion

            #region Signed Attributes

            byte[] dtbs = null;
            if (signedAttrs != null)
            {
                var signedAttributes = setSignedAttributes(signedAttrs, signatureProvider);
                dtbs = ToDtbs(signedAttributes);
                // dtbs is taken before the tag is changed, so the signature covers the untagged
                // encoding while SignedAttrs stores the context-specific tag 0 form; swapping
                // these steps would sign the tagged bytes.
                signedAttributes.SetImplicitTagged(AsnClass.ContextSpecific, 0);
                signerInfo.SignedAttrs.Decode(signedAttributes.Encode());
            }
            else
            {
                // Without signed attributes, the raw Message bytes are signed directly and
                // SignedAttrs is left unset.
                dtbs = Message;
            }

            #endregion

            #region Sign Signed Attributes
            // A null signature returns null before the certificate is added, and UnsafeSign passes
            // that null on to UnsafeSignFinalize; the digest algorithm added earlier remains in
            // signedData.
            if ((signerInfo.Signature.Octet = signatureProvider.Sign(dtbs)) == null)
                return null;
            #endregion

            #endregion

            #region Certificate Ekin SignedData CertificateSet ekleniyor.

            // The certificate reaches signedData only after a non-null signature, copied through
            // its encoding and deduplicated by bytes.
            var certChoice = new CertificateChoices();
            certChoice.Decode(cert.Encode());
            addCertChoiceToSignedDataCertificates(certChoice);
            #endregion

            return signerInfo;
        }

        #endregion
    }
}
