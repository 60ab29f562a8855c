/*
 * Wraps only a certificate and a signing time as a SignatureInfo, so code expecting a signature
 * can work with just these two values. Signing and time-stamp hooks do nothing. Every content,
 * reference, value and time-stamp member returns null or None, and ToString returns an empty
 * string. All three signing-time members return the constructor's time, and the certificate comes
 * from the base class.
 */
using BelmeTo.CMS;
using BelmeTo.ESF;
using BelmeTo.X509;
using CalvoTec.TimeStamp;
using System;
using System.Collections.Generic;

namespace ZalneRio
{
    class SignatureInfoProxy :SignatureInfo
    {
        /// <summary>
        /// Assigns the base class's certificate and signingTime fields directly; no signer info is
        /// built.
        /// </summary>
        internal SignatureInfoProxy(CertificateInfo certificate, DateTime signingTime)
        {
            this.certificate = certificate;
            this.signingTime = signingTime;
        }

        #region Overriden Methods

        internal override void AddTimeStampAttribute(TimeStampAttr attr, TimeStampType type, byte[] dtbs)
        {
        }

        protected override void buildSignerInfo()
        {
        }

        public override CertificateInfo Certificate
        {
            get { return base.Certificate; }
        }

        internal override CompleteCertificateRefs CertificateReferences
        {
            get { return null; }
        }

        internal override List<CertificateInfo> CertificateValues
        {
            get { return null; }
        }

        protected override void ContentTypeAddingProcess(List<Pkcs9Attribute> attrs)
        {
        }

        internal override List<CrlOcspRef> CrlOcspReferences
        {
            get { return null; }
        }

        internal override List<CRLListID> CrlReferences
        {
            get { return null; }
        }

        internal override List<CertificateList> CrlValues
        {
            get { return null; }
        }

        /// <summary>
        /// Two proxies are equal when their certificates are equal; the signing time is not
        /// compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SignatureInfoProxy && this.certificate.Equals((obj as SignatureInfoProxy).Certificate);
        }

        internal override TimeStampValues GetArchiveTimeStamp()
        {
            return null;
        }

        internal override TimeStampValues GetCAdES_T1_TimeStamp()
        {
            return null;
        }

        internal override TimeStampValues GetCAdES_T2_TimeStamp()
        {
            return null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override TimeStampValues GetLatestArchiveTimeStamp()
        {
            return null;
        }

        internal override TimeStampValues GetSignatureTimeStamp()
        {
            return null;
        }

        public override DateTime GetSigningTime()
        {
            // The constructor always assigns signingTime from a non-nullable DateTime, so Value
            // does not throw for an instance built there.
            return signingTime.Value;
        }

        public override DateTime GetSigningTime(Config.SigningTimeLevel signingTimeLevel)
        {
            // The level argument is ignored; every level yields the same time.
            return signingTime.Value;
        }

        public override List<TimeStampValues> GetTimeStamps(TimeStampType type)
        {
            return null;
        }

        public override bool HasSigningTimeAttribute
        {
            // Reports true although there is no attribute; SigningTimeAttrValue returns the
            // constructor's time.
            get { return true; }
        }

        internal override bool IsSignerOrOneOfRoots(CertificateInfo cert)
        {
            return base.IsSignerOrOneOfRoots(cert);
        }

        internal override int Level
        {
            // Fixed at 1 regardless of the certificate or time given.
            get { return 1; }
        }

        protected override byte[] Message
        {
            get { return null; }
        }

        internal override List<OcspListID> OcspReferences
        {
            get { return null; }
        }

        internal override List<BasicOCSPResponse> OcspValues
        {
            get { return null; }
        }

        internal override byte[] PDataBytes
        {
            get { return null; }
        }

        internal override CompleteRevocationRefs RevocationReferences
        {
            get { return null; }
        }

        internal override RevocationValues RevocationValues
        {
            get { return null; }
        }

        public override string SignatureAlgorithm
        {
            get { return null; }
        }

        public override SignatureType SignatureType
        {
            get { return SignatureType.None; }
        }

        public override byte[] SignatureValue
        {
            get { return null; }
        }

        public override DateTime SigningTimeAttrValue
        {
            get { return signingTime.Value; }
        }

        public override TimeStampValues TimeStamp
        {
            get { return null; }
        }

        public override List<TimeStampValues> TimeStamps
        {
            get { return null; }
        }

        public override string ToString()
        {
            // An empty string, so text built from this object shows nothing for the signature.
            return "";
        }

        protected override void UnsafeSignFinalize(SignerInfo sinfo)
        {
        }

        protected override void UnsafeSignInit()
        {
        }

        public override Result Verify(IVerificationProvider provider)
        {
            // Returns null instead of a Result, so reading Code from the return value throws
            // NullReferenceException.
            return null;
        }

        #endregion
    }
}
