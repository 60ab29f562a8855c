/*
 * Identifies an OCSP response by its responder ID and the generalized time it was produced at;
 * both members are required and registered in that order.
 */
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class OcspIdentifier : AsnSequence
    {
        private ResponderID ocspResponderID = new ResponderID();
        public ResponderID OcspResponderID
        {
            get { return ocspResponderID; }
        }
        private AsnGeneralizedTime producedAt = new AsnGeneralizedTime();
        public AsnGeneralizedTime ProducedAt
        {
            get { return producedAt; }
        }

        public OcspIdentifier()
            : base()
        {
            members.Add(ocspResponderID);
            members.Add(producedAt);

        }
    }
}
