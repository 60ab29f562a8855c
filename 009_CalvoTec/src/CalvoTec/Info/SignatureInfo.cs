/*
 * Mirrors a ZalneRio signature tree as XML-serializable objects. SignatureInfos.Create maps a list
 * of signatures. SignatureInfo.Create fills the certificate, time stamps and signing time for one
 * signature, then calls SignatureInfos.Create again on its child signatures, so counter-signatures
 * nest to any depth.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CalvoTec.Info
{
    [XmlRoot("signature"), Serializable]
    public class SignatureInfo
    {
        protected CertificateInfo certificate;
        protected SignatureInfos counterSignatures;
        protected TimeStamps timeStamps;
        protected SignedAttributes signedAttributes;

        /// <summary>
        /// İmza sertifikasından bilgiler elde etmek için kullanılır
        /// </summary>
        public CertificateInfo Certificate
        {
            get { return certificate; }
            set { certificate = value; }
        }

        /// <summary>
        /// İmzaya ait Karşı-imzalar bununla alınır
        /// </summary>
        public SignatureInfos CounterSignatures
        {
            get { return counterSignatures; }
            set { counterSignatures = value; }
        }

        /// <summary>
        /// İmzaya ait Zaman-damgaları bununla alınır
        /// </summary>
        public TimeStamps TimeStamps
        {
            get { return timeStamps; }
            set { timeStamps = value; }
        }

        public SignedAttributes SignedAttributes
        {
            get { return signedAttributes; }
            set { signedAttributes = value; }
        }


        public SignatureInfo() { }

        /// <summary>
        /// Each child list of si (SignatureInfos, TimeStamps) goes straight to a Create that
        /// iterates it, so those lists must be non-null. An empty list yields an empty wrapper, not
        /// null.
        /// </summary>
        internal static SignatureInfo Create(ZalneRio.SignatureInfo si)
        {

            SignatureInfo signatureInfo = new SignatureInfo();

            signatureInfo.Certificate = CertificateInfo.Create(si.Certificate);

            signatureInfo.CounterSignatures = SignatureInfos.Create(si.SignatureInfos);

            signatureInfo.TimeStamps = CalvoTec.Info.TimeStamps.Create(si.TimeStamps);

            // SignedAttributes is always created. When the signature has no signing-time
            // attribute, SigningTime keeps default(DateTime), which is DateTime.MinValue, and that
            // value is still serialized.
            signatureInfo.SignedAttributes = new SignedAttributes();

            // signedAttributes icin signingTime atributeu doldurulur
            if (si.HasSigningTimeAttribute)
            {
                signatureInfo.SignedAttributes.SigningTime = si.SigningTimeAttrValue;
            }

            return signatureInfo;
        }
    }


    [XmlRoot("signatures"), XmlInclude(typeof(SignatureInfo)), Serializable]
    public class SignatureInfos
    {
        protected List<SignatureInfo> signatures;

        public List<SignatureInfo> Signatures
        {
            get { return signatures; }
            set { signatures = value; }
        }

        public SignatureInfos() { }

        /// <summary>
        /// Order is kept: the output has one entry per input signature, in the same positions. A
        /// null list throws at the foreach.
        /// </summary>
        internal static SignatureInfos Create(List<ZalneRio.SignatureInfo> signatureInfos)
        {
            SignatureInfos si = new SignatureInfos();

            si.Signatures = new List<SignatureInfo>();
            foreach (ZalneRio.SignatureInfo sigInfo in signatureInfos)
            {
                si.Signatures.Add(SignatureInfo.Create(sigInfo));
            }
            return si;
        }
    }


    /// <summary>
    /// İmzaya ait signedAttribute'lardan signTime'a erişmek için kullanılır
    /// </summary>
    [XmlRoot("signedAttibute"), Serializable]
    public class SignedAttributes
    {
        private DateTime signingTime;

        /// <summary>
        /// DateTime.MinValue here means the source signature had no signing-time attribute, not an
        /// actual time.
        /// </summary>
        public DateTime SigningTime
        {
            get { return signingTime; }
            set { signingTime = value; }
        }


        public SignedAttributes()
        {
        }
    }
}
