using BelmeTo.X509;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class BasicConstraintsBuilder : ExtensionBuilder
    {
        bool isCa;
        int? pathLength;

        public BasicConstraintsBuilder(bool isCritical, bool isCa, int? pathLength)
        {
            IsCritical = isCritical;
            this.isCa = isCa;
            this.pathLength = pathLength;
        }

        protected override string Oid
        {
            get { return "2.5.29.19"; }
        }

        protected override byte[] GetEncoded()
        {
            BasicConstraints cons = new BasicConstraints();
            cons.CA.Value = isCa;
            // A null pathLength leaves PathLenConstraint unset. A value, including zero, is
            // written.
            if (pathLength.HasValue) cons.PathLenConstraint.Value = pathLength.Value;
            return cons.Encode();
        }
    }
}
