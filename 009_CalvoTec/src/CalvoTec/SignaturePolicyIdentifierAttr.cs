/*
 * Builds a PKCS #9 attribute that holds a SignaturePolicyIdentifier. The identifier is either
 * decoded from existing bytes or assembled from a policy id, digest algorithm, digest and optional
 * URI. The base class reads the attribute through the overridden Oid and Value.
 */
using System;
using ZalneRio;
using BelmeTo.ESF;

namespace CalvoTec
{
    public class SignaturePolicyIdentifierAttr : Pkcs9Attribute
    {
        private SignaturePolicyIdentifier signaturePolicyIdentifier;

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.15"; }
        }

        protected override byte[] Value
        {
            get { return signaturePolicyIdentifier.Encode(); }
        }

        public SignaturePolicyIdentifierAttr()
            : base()
        {
        }

        public SignaturePolicyIdentifierAttr(byte[] signaturePolicyIdentifierData)
        {
            signaturePolicyIdentifier = new SignaturePolicyIdentifier();
            signaturePolicyIdentifier.Decode(signaturePolicyIdentifierData);
        }

        public SignaturePolicyIdentifierAttr(string profileId, string digestAlg, byte[] digest, string spuri)
        {
            signaturePolicyIdentifier = new SignaturePolicyIdentifier();
            signaturePolicyIdentifier.SigPolicyId.Value = profileId;
            signaturePolicyIdentifier.SigPolicyHash.HashAlgorithm.Algorithm.Value = digestAlg;
            signaturePolicyIdentifier.SigPolicyHash.HashValue.Octet = digest;

            // A null or empty URI leaves SigPolicyQualifiers empty; otherwise exactly one
            // qualifier is added.
            if (!String.IsNullOrEmpty(spuri))
            {
                SigPolicyQualifierInfo spq = new SigPolicyQualifierInfo();
                spq.SigPolicyQualifierId.Value = "1.2.840.113549.1.9.16.5.1";
                Asn1.AsnString spuriString = new Asn1.AsnIA5String();
                spuriString.Value = spuri;
                // SigQualifier is filled by decoding the DER of an IA5String, so the qualifier
                // carries the URI as an encoded IA5String value rather than raw text.
                spq.SigQualifier.Decode(spuriString.Encode());
                signaturePolicyIdentifier.SigPolicyQualifiers.Add(spq);
            }
        }
    }
}
