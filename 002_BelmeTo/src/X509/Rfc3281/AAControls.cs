/*
 * AAControls is an ASN.1 sequence of optional controls on attributes: a path length limit,
 * permitted and excluded attribute OID lists, and a boolean flag. The constructor builds the four
 * fields, sets their options and tags, and adds them to members in field order.
 */
namespace BelmeTo.X509.Rfc3281 {
    using BelmeTo;
    
    
    /// <remarks/>
    public class AAControls : AsnSequence {
        
        private AsnInteger pathLenConstraint;
        
        private AttrSpec permittedAttrs;
        
        private AttrSpec excludedAttrs;
        
        private AsnBool permitUnSpecified;
        
        public AsnInteger PathLenConstraint {
            get {
                return this.pathLenConstraint;
            }
        }
        
        public AttrSpec PermittedAttrs {
            get {
                return this.permittedAttrs;
            }
        }
        
        public AttrSpec ExcludedAttrs {
            get {
                return this.excludedAttrs;
            }
        }
        
        public AsnBool PermitUnSpecified {
            get {
                return this.permitUnSpecified;
            }
        }
        
        /// <summary>
        /// PermitUnSpecified defaults to true. The two attribute lists use implicit tags 0 and 1,
        /// so that either can appear without the other.
        /// </summary>
        public AAControls() {
            this.pathLenConstraint = new AsnInteger();
            this.permittedAttrs = new AttrSpec();
            this.excludedAttrs = new AttrSpec();
            this.permitUnSpecified = new AsnBool(true);
            // The path length is optional and untagged, so when it is absent the decoder sees the
            // next element's tag instead of an integer.
            this.pathLenConstraint.SetAsOptional();
            this.permittedAttrs.SetAsOptional();
            this.excludedAttrs.SetAsOptional();
            this.permittedAttrs.SetImplicitTagged(AsnClass.Context_Specific, 0);
            this.excludedAttrs.SetImplicitTagged(AsnClass.Context_Specific, 1);
            // Members are added in field order: integer, the two tagged lists, then the boolean.
            members.Add(this.pathLenConstraint);
            members.Add(this.permittedAttrs);
            members.Add(this.excludedAttrs);
            // The boolean is not marked optional. When it is omitted from input, handling falls to
            // its default value.
            members.Add(this.permitUnSpecified);
        }
    }
}
