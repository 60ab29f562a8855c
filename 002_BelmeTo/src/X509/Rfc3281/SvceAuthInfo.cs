/*
 * SvceAuthInfo is a sequence of a service general name, an identity general name and optional
 * authentication bytes.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class SvceAuthInfo : AsnSequence {
        
        private GeneralName service;
        
        private GeneralName ident;
        
        private AsnOctetString authInfo;
        
        public GeneralName Service {
            get {
                return this.service;
            }
        }
        
        public GeneralName Ident {
            get {
                return this.ident;
            }
        }
        
        public AsnOctetString AuthInfo {
            get {
                return this.authInfo;
            }
        }
        
        public SvceAuthInfo() {
            this.service = new GeneralName();
            this.ident = new GeneralName();
            this.authInfo = new AsnOctetString();
            this.authInfo.SetAsOptional();
            // Service and ident have the same type and no tags, so they are told apart only by
            // order. The optional octet string comes last.
            members.Add(this.service);
            members.Add(this.ident);
            members.Add(this.authInfo);
        }
    }
}
