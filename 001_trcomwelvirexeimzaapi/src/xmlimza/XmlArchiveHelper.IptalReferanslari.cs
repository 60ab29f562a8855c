using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BelmeTo;
using BelmeTo.Extras;
using BelmeTo.X509;
using Org.BouncyCastle.Math;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api.xmlimza
{
    public sealed partial class XmlArchiveHelper
    {
        /// <summary>
        /// Adds CompleteRevocationRefs: a CRLRef per CRL and an OCSPRef per OCSP response, in the
        /// layout CRLReferanslariniGetir and OCSPReferanslariniGetir read. Digests are SHA-256 over
        /// the same encodings that IptalDegerleriniEkle writes as values.
        /// </summary>
        private void IptalReferanslariniEkle(XmlImza xmlImza, List<CertificateListLite> crlValues, List<OCSPResponse> ocspValues)
        {
            // This XML Encryption SHA-256 URI goes into every DigestMethod Algorithm attribute. It
            // is also the value getCertDigest uses to choose the hash.
            string digestAlg = "http://www.w3.org/2001/04/xmlenc#sha256";
            // The quoted separators stay fixed in any culture. fff writes milliseconds and zzz
            // writes the local offset as +hh:mm, so each time is written as local time plus its
            // offset.
            string timeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffzzz";

            // An existing ds:Object is reused so all qualifying properties stay under one Object.
            // A new one is appended only when none is found.
            XmlElement objectNode = this.findObjectNode(xmlImza.XmlElement);
            if (objectNode == null)
            {
                objectNode = AracKutusu.SelectOrAppendElement(xmlImza.XmlElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }

            // Each level that already exists is reused, so a second call adds to the same
            // CompleteRevocationRefs instead of building a parallel chain.
            XmlElement revocationRefs = AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                AracKutusu.SelectOrAppendElement(
                objectNode, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"), "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"), "CompleteRevocationRefs", "http://uri.etsi.org/01903/v1.3.2#");

            // An empty list adds no CRLRefs element at all. The same rule holds for OCSPRefs
            // below.
            if (crlValues.Count > 0)
            {
                XmlElement crlRefs = AracKutusu.SelectOrAppendElement(revocationRefs, "CRLRefs", "http://uri.etsi.org/01903/v1.3.2#");
                foreach (CertificateListLite crl in crlValues)
                {
                    // This uses AppendElement, not select-or-append, so every CRL gets its own
                    // CRLRef in list order.
                    XmlElement crlRef = AracKutusu.AppendElement(crlRefs, "CRLRef", "http://uri.etsi.org/01903/v1.3.2#");
                    this.appendDigestAlgAndValue(crlRef, digestAlg, crl.Encode());

                    XmlElement crlIdentifier = AracKutusu.AppendElement(crlRef, "CRLIdentifier", "http://uri.etsi.org/01903/v1.3.2#");
                    AracKutusu.AppendElement(crlIdentifier, "Issuer", "http://uri.etsi.org/01903/v1.3.2#").InnerText = toX500Name(crl.TbsCertList.Issuer);
                    // ThisUpdate is shifted to the machine's zone before it is written. The
                    // instant is kept, but the clock time depends on where this runs.
                    AracKutusu.AppendElement(crlIdentifier, "IssueTime", "http://uri.etsi.org/01903/v1.3.2#").InnerText =
                        crl.TbsCertList.ThisUpdate.Value.ToLocalTime().ToString(timeFormat, CultureInfo.CurrentCulture);

                    // The CRL number (2.5.29.20) is written in decimal.
                    AsnBigInteger number = new AsnBigInteger();
                    // The extension value is decoded as an INTEGER. BigInteger then reads its
                    // octets as big-endian two's complement.
                    number.Decode(crl.TbsCertList.CrlExtensions[CrlExtensions.CrlNumber].ExtnValue.Octet);
                    AracKutusu.AppendElement(crlIdentifier, "Number", "http://uri.etsi.org/01903/v1.3.2#").InnerText = new BigInteger(number.OctetString).ToString(10);
                }
            }

            if (ocspValues.Count > 0)
            {
                XmlElement ocspRefs = AracKutusu.SelectOrAppendElement(revocationRefs, "OCSPRefs", "http://uri.etsi.org/01903/v1.3.2#");
                foreach (OCSPResponse ocsp in ocspValues)
                {
                    // ResponderID and ProducedAt come from the inner BasicOCSPResponse. The digest
                    // below covers the outer OCSPResponse encoding.
                    BasicOCSPResponse basic = this.getBasicOcspResponseFromOcspResponse(ocsp);
                    XmlElement ocspRef = AracKutusu.AppendElement(ocspRefs, "OCSPRef", "http://uri.etsi.org/01903/v1.3.2#");

                    XmlElement ocspIdentifier = AracKutusu.AppendElement(ocspRef, "OCSPIdentifier", "http://uri.etsi.org/01903/v1.3.2#");
                    XmlElement responderId = AracKutusu.AppendElement(ocspIdentifier, "ResponderID", "http://uri.etsi.org/01903/v1.3.2#");
                    AsnType responder = basic.TbsResponseData.ResponderID.Value;
                    // Any responder that is not a Name is cast to KeyHash. ByKey then holds that
                    // hash in Base64.
                    if (responder is Name)
                    {
                        AracKutusu.AppendElement(responderId, "ByName", "http://uri.etsi.org/01903/v1.3.2#").InnerText = toX500Name((Name)responder);
                    }
                    else
                    {
                        AracKutusu.AppendElement(responderId, "ByKey", "http://uri.etsi.org/01903/v1.3.2#").InnerText = Convert.ToBase64String(((KeyHash)responder).Octet);
                    }
                    AracKutusu.AppendElement(ocspIdentifier, "ProducedAt", "http://uri.etsi.org/01903/v1.3.2#").InnerText =
                        basic.TbsResponseData.ProducedAt.Value.ToLocalTime().ToString(timeFormat, CultureInfo.CurrentCulture);

                    // XAdES puts OCSPIdentifier before DigestAlgAndValue, which is the reverse of
                    // CRLRef. Moving this call breaks schema order.
                    this.appendDigestAlgAndValue(ocspRef, digestAlg, ocsp.Encode());
                }
            }
        }

        /// <summary>
        /// The wrapper is in the XAdES namespace, while DigestMethod and DigestValue are in the
        /// xmldsig namespace.
        /// </summary>
        private void appendDigestAlgAndValue(XmlElement parent, string digestAlg, byte[] data)
        {
            XmlElement digestAlgAndValue = AracKutusu.AppendElement(parent, "DigestAlgAndValue", "http://uri.etsi.org/01903/v1.3.2#");
            XmlElement digestMethod = AracKutusu.AppendElement(digestAlgAndValue, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
            // The attribute is created without a namespace, so Algorithm stays unqualified.
            XmlAttribute algorithm = digestMethod.OwnerDocument.CreateAttribute("Algorithm");
            algorithm.Value = digestAlg;
            digestMethod.Attributes.Append(algorithm);
            AracKutusu.AppendElement(digestAlgAndValue, "DigestValue", "http://www.w3.org/2000/09/xmldsig#").InnerText = this.getCertDigest(digestAlg, data);
        }
    }
}
