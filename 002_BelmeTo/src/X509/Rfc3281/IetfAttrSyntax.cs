/*
 * IetfAttrSyntax is a sequence of an optional policy authority and a required list of values. Each
 * value is a choice among octets, OID and UTF-8 string.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class IetfAttrSyntax : AsnSequence {
        
        private GeneralNames policyAuthority;
        
        private AsnSequenceOf<IetfAttrSyntaxValueChoice> values;
        
        public GeneralNames PolicyAuthority {
            get {
                return this.policyAuthority;
            }
        }
        
        public AsnSequenceOf<IetfAttrSyntaxValueChoice> Values {
            get {
                return this.values;
            }
        }
        
        public IetfAttrSyntax() {
            this.policyAuthority = new GeneralNames();
            this.values = new AsnSequenceOf<IetfAttrSyntaxValueChoice>();
            this.policyAuthority.SetAsOptional();
            // The authority is explicitly tagged [0] so that, when it is absent, the untagged
            // values sequence that follows is not mistaken for it.
            this.policyAuthority.SetExplicitTagged(AsnClass.Context_Specific, 0);
            members.Add(this.policyAuthority);
            members.Add(this.values);
        }
    }
}
