/*
 * Binds the inherited alternative-name list to the subject alternative name extension OID.
 */
namespace Welvirex.Asn1Utils.X509Extensions
{
    public class SubjectAlternativeNameBuilder : AlternativeNameBuilder
    {
        public SubjectAlternativeNameBuilder(bool isCritical)            
            : base(isCritical)
        {
        }

        protected override string Oid
        {
            get { return "2.5.29.17"; }
        }
    }
}
