/*
 * Describes the to-be-signed part of a certificate list: version, signature algorithm, issuer,
 * thisUpdate, optional nextUpdate, revoked certificates and CRL extensions. The revoked
 * certificates are held as an AsnTaggedData bearing the universal constructed SEQUENCE tag rather
 * than as typed entries, and the extensions sit under an explicit context-specific [0] tag.
 */
using System;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.Extras
{
    public class TbsCertListLite : AsnSequence
    {
        private AsnInteger version = new AsnInteger(0);
        public AsnInteger Version
        {
            get { return version; }
        }
        private AlgorithmIdentifier signature = new AlgorithmIdentifier();
        public AlgorithmIdentifier Signature
        {
            get { return signature; }
        }
        private Name issuer = new Name();
        public Name Issuer
        {
            get { return issuer; }
        }
        private Time thisUpdate = new Time();
        public Time ThisUpdate
        {
            get { return thisUpdate; }
        }
        private Time nextUpdate = new Time();
        public Time NextUpdate
        {
            get { return nextUpdate; }
        }
        private AsnTaggedData revokedCertificates = new AsnTaggedData();
        public AsnTaggedData RevokedCertificates
        {
            get { return revokedCertificates; }
        }
        private Extensions crlExtensions = new Extensions();
        public Extensions CrlExtensions
        {
            get { return crlExtensions; }
        }

        public TbsCertListLite()
            : base()
        {
            // Implicit tagging with the universal SEQUENCE tag makes this untyped member's tag
            // match the SEQUENCE that encodes the revoked list.
            revokedCertificates.SetImplicitTagged(AsnClass.Universal, AsnStructure.Constructed, (int)UniversalTag.Sequence);
            crlExtensions.SetExplicitTagged(AsnClass.Context_Specific, 0);

            // Four members are optional: version, which starts at 0, nextUpdate, the revoked list
            // and the extensions; signature, issuer and thisUpdate are not.
            version.SetAsOptional();
            nextUpdate.SetAsOptional();
            revokedCertificates.SetAsOptional();
            crlExtensions.SetAsOptional();
            members.Add(version);
            members.Add(signature);
            members.Add(issuer);
            members.Add(thisUpdate);
            members.Add(nextUpdate);
            members.Add(revokedCertificates);
            members.Add(crlExtensions);
        }
    }
}
