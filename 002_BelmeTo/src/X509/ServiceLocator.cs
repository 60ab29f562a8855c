/*
 * ServiceLocator is a sequence of an issuer Name and an authority-information-access locator. Both
 * fields are required and untagged.
 */
namespace BelmeTo.X509 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class ServiceLocator : AsnSequence {
        
        private Name issuer;
        
        private AuthorityInfoAccessSyntax locator;
        
        public Name Issuer {
            get {
                return this.issuer;
            }
        }
        
        public AuthorityInfoAccessSyntax Locator {
            get {
                return this.locator;
            }
        }
        
        public ServiceLocator() {
            this.issuer = new Name();
            this.locator = new AuthorityInfoAccessSyntax();
            members.Add(this.issuer);
            // The issuer comes first, followed by the locator.
            members.Add(this.locator);
        }
    }
}
