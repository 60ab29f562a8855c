/*
 * An access method OID followed by a GeneralName location, added to members in that order. The
 * getters return the live member objects, so callers set values through them.
 */
namespace BelmeTo.X509
{
    public class AccessDescription : AsnSequence
    {
        private AsnOid accessMethod = new AsnOid();
        private GeneralName accessLocation = new GeneralName();

        public AsnOid AccessMethod
        {
            get
            {
                return accessMethod;
            }
        }

        public GeneralName AccessLocation
        {
            get
            {
                return accessLocation;
            }
        }

        public AccessDescription()
        {
            members.Add(accessMethod);
            members.Add(accessLocation);
        }
    }
}
