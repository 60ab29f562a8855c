using BelmeTo.X509;

namespace BelmeTo.CMS
{
    /// <summary>
    /// Wraps a SignedData to add a countersignature (RFC 5652 11.4) to one of its signers.
    /// </summary>
    public class SignedDataW
    {
        private SignedData signedData;

        public SignedDataW(SignedData signedData)
        {
            this.signedData = signedData;
        }

        /// <summary>
        /// Adds the encoded SignerInfo counterSignature as a countersignature attribute of the
        /// signer whose signature value is signatureValue, looking into the countersignatures
        /// already present too. Returns false when no signer has that signature.
        /// </summary>
        public bool AddCounterSignature(byte[] signatureValue, byte[] counterSignature)
        {
            foreach (SignerInfo si in signedData.SignerInfos)
            {
                if (addTo(si, signatureValue, counterSignature))
                    return true;
            }
            return false;
        }

        private static bool addTo(SignerInfo si, byte[] signatureValue, byte[] counterSignature)
        {
            Attribute attr = Utils.GetAttributeByOid(si.UnsignedAttrs, ZalneRio.Oids.pkcs1.pkcs9.countersignature);
            if (Utils.AreEqual(si.Signature.Octet, signatureValue))
            {
                AsnOpenType value = new AsnOpenType();
                value.Decode(counterSignature);
                if (attr == null)
                {
                    attr = new Attribute();
                    attr.Type.Value = ZalneRio.Oids.pkcs1.pkcs9.countersignature;
                    attr.Values.Add(value);
                    si.UnsignedAttrs.Add(attr);
                }
                else
                    attr.Values.Add(value);
                return true;
            }
            if (attr == null)
                return false;
            foreach (AsnOpenType value in attr.Values)
            {
                SignerInfo inner = new SignerInfo();
                inner.Decode(value.Encode());
                if (addTo(inner, signatureValue, counterSignature))
                {
                    value.Decode(inner.Encode());
                    return true;
                }
            }
            return false;
        }

        public byte[] Encode()
        {
            return signedData.Encode();
        }
    }
}
