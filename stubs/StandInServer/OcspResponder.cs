// Stand-in for an OCSP responder (RFC 6960 over HTTP POST application/ocsp-request): answers each
// CertID from the test PKI's revocation list (good / revoked / unknown when the issuer is not a CA
// of the PKI), echoes the nonce when the request carries one, and signs a BasicOCSPResponse with the
// delegated responder certificate of the certificate's CA (EKU OCSPSigning + ocsp-nocheck; a CA without
// one signs itself), the signer's certificate included.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Ocsp;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace StandIn
{
    public class OcspResponder
    {
        private readonly StandInPki pki;

        public OcspResponder(StandInPki pki)
        {
            this.pki = pki;
        }

        /// <summary>DER OCSPResponse for a DER OCSPRequest (malformedRequest when it does not parse).</summary>
        public byte[] Answer(byte[] requestBytes)
        {
            OcspReq request;
            Req[] items;
            try
            {
                request = new OcspReq(requestBytes);
                items = request.GetRequestList();
                if (items.Length == 0)
                    throw new ArgumentException("no request");
            }
            catch (Exception)
            {
                return new OCSPRespGenerator().Generate(OCSPRespGenerator.MalformedRequest, null).GetEncoded();
            }

            // The signer: the delegated responder issued by the CA of the first certificate asked about, else that CA
            // itself (when no CA of the PKI matches, the issuing CA's responder signs "unknown").
            StandInCredential signer = pki.OcspResponder;
            StandInCredential firstCa = FindIssuer(items[0].GetCertID());
            if (firstCa != null)
                signer = pki.OcspResponderOf(firstCa) ?? firstCa;
            if (signer == null)
                return new OCSPRespGenerator().Generate(OCSPRespGenerator.Unauthorized, null).GetEncoded();

            var gen = new BasicOcspRespGenerator(new RespID(signer.Certificate.SubjectDN));
            DateTime now = DateTime.UtcNow;
            foreach (Req item in items)
            {
                CertificateID id = item.GetCertID();
                StandInCredential ca = FindIssuer(id);
                CertificateStatus status;
                if (ca == null)
                {
                    status = new UnknownStatus();
                }
                else
                {
                    var r = pki.GetRevoked(ca.Certificate.SubjectDN, id.SerialNumber);
                    status = r == null ? CertificateStatus.Good : new RevokedStatus(r.RevocationTime, r.Reason);
                }
                gen.AddResponse(id, status, now, now.AddHours(1), null);
            }

            Asn1OctetString nonce = request.GetExtensionValue(OcspObjectIdentifiers.PkixOcspNonce);
            if (nonce != null)
            {
                gen.SetResponseExtensions(new X509Extensions(new Dictionary<DerObjectIdentifier, X509Extension>
                {
                    { OcspObjectIdentifiers.PkixOcspNonce, new X509Extension(false, new DerOctetString(nonce.GetOctets())) }
                }));
            }

            BasicOcspResp basic = gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", signer.PrivateKey, new SecureRandom()),
                new[] { signer.Certificate }, now);
            return new OCSPRespGenerator().Generate(OCSPRespGenerator.Successful, basic).GetEncoded();
        }

        private StandInCredential FindIssuer(CertificateID id)
        {
            foreach (var ca in pki.Authorities)
            {
                try
                {
                    if (id.MatchesIssuer(ca.Certificate))
                        return ca;
                }
                catch (OcspException)
                {
                }
            }
            return null;
        }
    }
}
