using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BelmeTo;
using BelmeTo.Extras;
using BelmeTo.X509;

namespace CalvoTec.XmlSigning.Api
{
    public sealed partial class XmlArchiveHelper
    {
        /// <summary>
        /// Writes CompleteRevocationRefs: one CRLRef for each CRL and one OCSPRef for each OCSP
        /// response, each with a SHA-256 digest of the encoded value. Names are written last RDN
        /// first and times in the pattern CRLReferanslariniGetir and OCSPReferanslariniGetir read
        /// back. CRLRefs and OCSPRefs are left out when their lists are empty.
        /// </summary>
        void IptalReferanslariniEkle(XmlArchiveManager xmlImza, List<CertificateListLite> crlValues, List<OCSPResponse> ocspValues)
        {
            // One SHA-256 digest URI serves both the CRL and the OCSP references.
            string digestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            // Quoted separators stay literal under CurrentCulture. The pattern gives milliseconds
            // and an offset such as +03:00.
            string timeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffzzz";
            XmlElement objectNode = findObjectNode(xmlImza.SignatureElement);
            if (objectNode == null)
            {
                objectNode = SelectOrAppendElement(xmlImza.SignatureElement, "Object", "http://www.w3.org/2000/09/xmldsig#");
            }
            // This path (Object, QualifyingProperties, UnsignedProperties,
            // UnsignedSignatureProperties) is where XAdES places CompleteRevocationRefs.
            XmlElement revocationRefsNode = SelectOrAppendElement(
                SelectOrAppendElement(
                    SelectOrAppendElement(
                        SelectOrAppendElement(objectNode,
                            "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                        "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                    "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#"),
                "CompleteRevocationRefs", "http://uri.etsi.org/01903/v1.3.2#");

            if (crlValues.Count > 0)
            {
                XmlElement crlRefsNode = SelectOrAppendElement(revocationRefsNode, "CRLRefs", "http://uri.etsi.org/01903/v1.3.2#");
                foreach (CertificateListLite xcrl in crlValues)
                {
                    XmlElement crlRefNode = AppendElement(crlRefsNode, "CRLRef", "http://uri.etsi.org/01903/v1.3.2#");
                    // The digest covers the whole encoded CRL, signature included, not only the
                    // TBS part.
                    appendDigestAlgAndValue(crlRefNode, digestMethod, xcrl.Encode());

                    XmlElement crlIdentifierNode = AppendElement(crlRefNode, "CRLIdentifier", "http://uri.etsi.org/01903/v1.3.2#");
                    AppendElement(crlIdentifierNode, "Issuer", "http://uri.etsi.org/01903/v1.3.2#").InnerText = toX500Name(xcrl.TbsCertList.Issuer);
                    // Converting to local time makes the offset this machine's zone; the instant
                    // itself is unchanged.
                    AppendElement(crlIdentifierNode, "IssueTime", "http://uri.etsi.org/01903/v1.3.2#").InnerText =
                        xcrl.TbsCertList.ThisUpdate.Value.ToLocalTime().ToString(timeFormat, CultureInfo.CurrentCulture);

                    // The number comes from the CRL number extension, as in the CAdES references.
                    AsnInteger crlNumber = new AsnInteger();
                    // Every CRL in the list must carry the CRL number extension for this lookup.
                    crlNumber.Decode(xcrl.TbsCertList.CrlExtensions[CrlExtensions.CrlNumber].ExtnValue.Octet);
                    // The invariant culture writes the number as plain digits with no group
                    // separators.
                    AppendElement(crlIdentifierNode, "Number", "http://uri.etsi.org/01903/v1.3.2#").InnerText = crlNumber.Value.ToString(CultureInfo.InvariantCulture);
                }
            }

            if (ocspValues.Count > 0)
            {
                XmlElement ocspRefsNode = SelectOrAppendElement(revocationRefsNode, "OCSPRefs", "http://uri.etsi.org/01903/v1.3.2#");
                foreach (OCSPResponse xocsp in ocspValues)
                {
                    BasicOCSPResponse basicOcspResponse = new BasicOCSPResponse();
                    // Each response must carry ResponseBytes holding a BasicOCSPResponse, which
                    // means a successful status.
                    basicOcspResponse.Decode(xocsp.ResponseBytes.Response.Octet);

                    XmlElement ocspRefNode = AppendElement(ocspRefsNode, "OCSPRef", "http://uri.etsi.org/01903/v1.3.2#");
                    XmlElement ocspIdentifierNode = AppendElement(ocspRefNode, "OCSPIdentifier", "http://uri.etsi.org/01903/v1.3.2#");
                    XmlElement responderIdNode = AppendElement(ocspIdentifierNode, "ResponderID", "http://uri.etsi.org/01903/v1.3.2#");

                    // ByName carries the responder's name, ByKey the base64 SHA-1 hash of its key.
                    ResponderID responderId = basicOcspResponse.TbsResponseData.ResponderID;
                    if (responderId.Type == ResponderIdType.name)
                    {
                        AppendElement(responderIdNode, "ByName", "http://uri.etsi.org/01903/v1.3.2#").InnerText = toX500Name((Name)responderId.Value);
                    }
                    else
                    {
                        AppendElement(responderIdNode, "ByKey", "http://uri.etsi.org/01903/v1.3.2#").InnerText = Convert.ToBase64String(((KeyHash)responderId.Value).Octet);
                    }

                    // ProducedAt gets the same local-time pattern as IssueTime, so both parse back
                    // alike.
                    AppendElement(ocspIdentifierNode, "ProducedAt", "http://uri.etsi.org/01903/v1.3.2#").InnerText =
                        basicOcspResponse.TbsResponseData.ProducedAt.Value.ToLocalTime().ToString(timeFormat, CultureInfo.CurrentCulture);

                    // The digest covers the whole OCSPResponse, the form RevocationValues holds.
                    appendDigestAlgAndValue(ocspRefNode, digestMethod, xocsp.Encode());
                }
            }
        }

        /// <summary>
        /// Appends DigestAlgAndValue with the given digest method and the base64 digest of data.
        /// </summary>
        void appendDigestAlgAndValue(XmlElement parent, string digestMethod, byte[] data)
        {
            // The parent element is in the XAdES namespace, while DigestMethod and DigestValue use
            // the XML-DSig namespace.
            XmlElement digestAlgAndValueNode = AppendElement(parent, "DigestAlgAndValue", "http://uri.etsi.org/01903/v1.3.2#");
            AppendElement(digestAlgAndValueNode, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#").SetAttribute("Algorithm", digestMethod);
            AppendElement(digestAlgAndValueNode, "DigestValue", "http://www.w3.org/2000/09/xmldsig#").InnerText = getCertDigest(digestMethod, data);
        }
    }
}
