/*
 * Clearance is a sequence of a required policy OID, an optional class list and an optional set of
 * security categories. All three are explicitly tagged [0], [1] and [2].
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class Clearance : AsnSequence {
        
        private AsnOid policyId;
        
        private Rfc3281.ClassList classList;
        
        private AsnSetOf<SecurityCategory> securityCategories;
        
        public AsnOid PolicyId {
            get {
                return this.policyId;
            }
        }
        
        public ClassList ClassList {
            get {
                return this.classList;
            }
        }
        
        public AsnSetOf<SecurityCategory> SecurityCategories {
            get {
                return this.securityCategories;
            }
        }
        
        public Clearance() {
            this.policyId = new AsnOid();
            // The class list starts with only the unaclassified bit set, through the integer
            // constructor, before it is marked optional.
            this.classList = new Rfc3281.ClassList(Rfc3281.ClassList.Flags.unaclassified);
            this.classList.SetAsOptional();
            this.securityCategories = new AsnSetOf<SecurityCategory>();
            this.securityCategories.SetAsOptional();
            // Every field carries its own context tag, so the decoder can tell which optional
            // field is present even when the one before it is missing.
            this.policyId.SetExplicitTagged(AsnClass.Context_Specific, 0);
            this.classList.SetExplicitTagged(AsnClass.Context_Specific, 1);
            this.securityCategories.SetExplicitTagged(AsnClass.Context_Specific, 2);
            members.Add(this.policyId);
            members.Add(this.classList);
            members.Add(this.securityCategories);
        }
    }
}
