/*
 * Builds one certificate policy entry, an identifier plus qualifiers, in a private
 * PolicyInformation that callers change through SetIdentifier and AddQualifier.
 * ToPolicyInformation returns a separate object rebuilt from that entry's encoded bytes. Changes
 * made afterwards to this builder therefore do not reach an object that was already returned.
 */
using BelmeTo;
using BelmeTo.X509;
namespace Welvirex.Asn1Utils.X509Extensions
{
    public class PolicyInfo
    {
        PolicyInformation pi = new PolicyInformation();

        public PolicyInformation ToPolicyInformation()
        {
            // Encoding and then decoding yields a new instance rather than the internal field.
            PolicyInformation p = new PolicyInformation();
            p.Decode(this.pi.Encode());
            return p;
        }

        /// <summary>
        /// Calling this again replaces the identifier; it is not appended.
        /// </summary>
        public void SetIdentifier(string oid)
        {
            pi.PolicyIdentifier.Value = oid;
        }

        public void AddQualifier(PolicyQualifierType type, string val)
        {
            PolicyQualifierInfo q = new PolicyQualifierInfo();
            switch (type)
            {
                case PolicyQualifierType.CPSuri:
                    // The standard id-qt-cps qualifier OID, which marks a CPS pointer.
                    q.PolicyQualifierId.Value = "1.3.6.1.5.5.7.2.1";
                    CPSuri c = new CPSuri();
                    c.Value = val;
                    // The open qualifier field is filled by decoding the CPSuri's encoding, so it
                    // carries that value's DER bytes.
                    q.Qualifier.Decode(c.Encode());
                    break;
                case PolicyQualifierType.UserNotice:
                    q.PolicyQualifierId.Value = "1.3.6.1.5.5.7.2.2";
                    UserNotice u = new UserNotice();
                    AsnBmpString text = new AsnBmpString();
                    text.Value = val;
                    // The explicit text is stored as a BMPString; 30 is the universal ASN.1 tag
                    // number of BMPString.
                    u.ExplicitText.SetValueAndType(text, 30);
                    q.Qualifier.Decode(u.Encode());
                    break;
            }
            // Qualifiers accumulate in call order, and a repeated call adds a second entry.
            pi.PolicyQualifiers.Add(q);
        }
    }
}
