/*
 * Builds the CMS signed attributes used when signing. Each subclass supplies a constant attribute
 * type OID and the DER encoding of its value. That encoding is rebuilt from the subclass's fields
 * every time it is read. The shared ToAsnAttribute wraps it into an ASN.1 Attribute. The
 * subclasses cover content type, message digest, signing certificate and signing time, and the
 * signing certificate attribute needs a certificate set before conversion.
 */
using System;
using BelmeTo;
using AsnAttribute = BelmeTo.X509.Attribute;
using BelmeTo.CMS;
using BelmeTo.X509;

namespace ZalneRio
{
    /// <summary>
    /// Attribute'ların kullanıldığı yerlerde kullanılmak için
    /// geliştirilmiş soyut bir class.
    /// </summary>
    public abstract class Pkcs9Attribute
    {
        /// <summary>
        /// Attribute type identifier written into the Type field of the produced attribute; every
        /// subclass here returns a constant.
        /// </summary>
        protected abstract String Oid { get; }
        /// <summary>
        /// Complete DER encoding of the single attribute value; subclasses build it on every read,
        /// so later changes to their fields show up in the next conversion.
        /// </summary>
        protected abstract Byte[] Value { get; }

        /// <summary>
        /// Attribute'ün asn1 karşılığını verir.
        /// </summary>
        /// <returns>Attribut'un asn1 karşılığı</returns>
        public AsnAttribute ToAsnAttribute()
        {
            // The encoded value is decoded back into an open type so it can be stored as one
            // element of the attribute's value set without naming its concrete ASN.1 type.
            AsnOpenType attr = new AsnOpenType();
            attr.Decode(Value);
            var asnAttr = new AsnAttribute { Type = { Value = Oid } };
            asnAttr.Values.Add(attr);
            // Encoded once before returning; the attribute holds exactly one value, the one built
            // from Value.
            asnAttr.Encode();
            return asnAttr;
        }
    }

    /// <summary>
    /// Content tipini vermek için kullanılan attribute
    /// </summary>
    public class ContentTypeAttr : Pkcs9Attribute
    {
        private String type;
        protected override String Oid
        {
            // PKCS #9 content-type attribute identifier.
            get { return "1.2.840.113549.1.9.3"; }
        }

        protected override Byte[] Value
        {
            get
            {
                // Encodes the stored OID string as an object identifier, so the type must be set
                // through the constructor or Type before conversion.
                ContentType ct = new ContentType();
                ct.Value = type;
                return ct.Encode();
            }
        }

        public String Type
        {
            get
            {
                return type;
            }
            set
            {
                this.type = value;
            }
        }

        public ContentTypeAttr() { }

        public ContentTypeAttr(String type)
        {
            this.Type = type;
        }
    }

    /// <summary>
    /// Ozeti tutmak icin kullanilan attribute
    /// </summary>
    public class MessageDigestAttr : Pkcs9Attribute
    {
        private Byte[] hashValue;

        protected override String Oid
        {
            // PKCS #9 message-digest attribute identifier.
            get { return "1.2.840.113549.1.9.4"; }
        }

        protected override Byte[] Value
        {
            get
            {
                // Wraps the stored digest bytes in an OCTET STRING as given; nothing is hashed
                // here, so the caller must supply the finished digest.
                MessageDigest hash = new MessageDigest();
                hash.Octet = hashValue;
                return hash.Encode();
            }
        }

        public MessageDigestAttr()
        {
        }

        public MessageDigestAttr(Byte[] digest)
        {
            this.hashValue = digest;
        }

        /// <summary>
        /// Ozetin byte dizisi olarak gosterimi
        /// </summary>
        public byte[] HashValue
        {
            get { return hashValue; }
            set { hashValue = value; }
        }
    }

    /// <summary>
    /// Sertifika referanslarını tutmak için kullanılan attribut sınıfı
    /// </summary>
    public class SigningCertificateAttr : Pkcs9Attribute
    {
        private IDigest sha1Digest;
        private Asn1.X509.Certificate cert;

        /// <summary>
        /// Varsayılan sha1 özet alıcı ile oluşturur.
        /// </summary>
        internal SigningCertificateAttr() : this(new DotNetSha1Digestor()) { }

        public SigningCertificateAttr(IDigest sha1Digest)
        {
            // Only a SHA-1 digester is accepted, recognised by its algorithm OID; any other
            // algorithm throws during construction.
            if (sha1Digest.Algorithm.Algorithm.Value != "1.3.14.3.2.26")
                throw new Exception("beklenen algoritma sha1");

            this.sha1Digest = sha1Digest;
        }

        /// <summary>
        /// SigningCertificate sınıfının diğer bir oluşturucusu. Sertifika referanslarını sertifika değerinden alır.
        /// </summary>
        /// <param name="certBytes">Imzalayan sertifika</param>
        public SigningCertificateAttr(IDigest sha1Digest, Byte[] certBytes)
            : this(sha1Digest)
        {
            CertBytes = certBytes;
        }

        protected override String Oid
        {
            // ESS signing-certificate attribute identifier.
            get { return "1.2.840.113549.1.9.16.2.12"; }
        }

        protected override Byte[] Value
        {
            get
            {
                SigningCertificate sigCert = new SigningCertificate();
                // Builds one ESSCertID from the current certificate with the SHA-1 digester, so a
                // certificate must have been set through Cert or CertBytes first.
                sigCert.Certs.Add(EssCertIDGenerator.GenerateESSCertId(this.cert, sha1Digest));
                return sigCert.Encode();
            }
        }

        public Asn1.X509.Certificate Cert
        {
            set { this.cert = value; }
        }

        public Byte[] CertBytes
        {
            set
            {
                // Parses DER certificate bytes, so malformed input fails here in the decoder
                // rather than later when the attribute is built.
                cert = new Asn1.X509.Certificate();
                cert.Decode(value);
            }
        }
    }

    /// <summary>
    /// imza tarihini tutmak için kullanılan attribute
    /// </summary>
    public class SigningTimeAttr : Pkcs9Attribute
    {
        private DateTime dateTimeValue;

        /// <summary>
        /// İmza tarihi
        /// </summary>
        public DateTime DateTimeValue
        {
            get { return dateTimeValue; }
            set { dateTimeValue = value; }
        }

        protected override String Oid
        {
            // PKCS #9 signing-time attribute identifier.
            get { return "1.2.840.113549.1.9.5"; }
        }

        protected override Byte[] Value
        {
            get
            {
                Time t = new Asn1.CMS.SigningTime();
                // Always emits UTCTime after converting to UTC; ToUniversalTime treats a DateTime
                // of unspecified kind as local time, and UTCTime carries only a two-digit year.
                t.SetTime(TimeType.UTCTime, dateTimeValue.ToUniversalTime());

                return t.Encode();
            }
        }

        public SigningTimeAttr() { }

        public SigningTimeAttr(DateTime dateTimeValue)
        {
            this.dateTimeValue = dateTimeValue;
        }
    }
}
