/*
 * RoleSyntax is a sequence of an optional role authority (general names) and a required role name
 * (a single general name).
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class RoleSyntax : AsnSequence {
        
        private GeneralNames roleAuthority;
        
        private GeneralName roleName;
        
        public GeneralNames RoleAuthority {
            get {
                return this.roleAuthority;
            }
        }
        
        public GeneralName RoleName {
            get {
                return this.roleName;
            }
        }
        
        public RoleSyntax() {
            this.roleAuthority = new GeneralNames();
            this.roleName = new GeneralName();
            this.roleAuthority.SetAsOptional();
            this.roleAuthority.SetExplicitTagged(AsnClass.Context_Specific, 0);
            // The role name is explicitly tagged [1]. An explicit tag keeps GeneralName's own
            // choice tag inside the wrapper, which a choice type needs under ASN.1 tagging rules.
            this.roleName.SetExplicitTagged(AsnClass.Context_Specific, 1);
            members.Add(this.roleAuthority);
            members.Add(this.roleName);
        }
    }
}
