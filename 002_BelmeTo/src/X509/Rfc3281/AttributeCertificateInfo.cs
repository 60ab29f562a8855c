/*
 * AttributeCertificateInfo is the signed body of an attribute certificate: version, holder,
 * issuer, signature algorithm, serial number, validity period, attributes, an optional issuer
 * unique ID and optional extensions. The constructor builds each field and adds them to members in
 * that order. No field is context-tagged here, so the fields are separated by position and by
 * their own types' tags.
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    using Attribute = BelmeTo.X509.Attribute;
    
    
    /// <remarks/>
    public class AttributeCertificateInfo : AsnSequence {
        
        private AttCertVersion version;
        
        private Holder holder;
        
        private AttCertIssuer issuer;
        
        private AlgorithmIdentifier signature;
        
        private CertificateSerialNumber serialNumber;
        
        private AttCertValidityPeriod attrCertValidityPeriod;
        
        private AsnSequenceOf<Attribute> attributes;
        
        private UniqueIdentifier issuerUniqueID;
        
        private Extensions extensions;
        
        public AttCertVersion Version {
            get {
                return this.version;
            }
        }
        
        public Holder Holder {
            get {
                return this.holder;
            }
        }
        
        public AttCertIssuer Issuer {
            get {
                return this.issuer;
            }
        }
        
        public AlgorithmIdentifier Signature {
            get {
                return this.signature;
            }
        }
        
        public CertificateSerialNumber SerialNumber {
            get {
                return this.serialNumber;
            }
        }
        
        public AttCertValidityPeriod AttrCertValidityPeriod {
            get {
                return this.attrCertValidityPeriod;
            }
        }
        
        public AsnSequenceOf<Attribute> Attributes {
            get {
                return this.attributes;
            }
        }
        
        public UniqueIdentifier IssuerUniqueID {
            get {
                return this.issuerUniqueID;
            }
        }
        
        public Extensions Extensions {
            get {
                return this.extensions;
            }
        }
        
        public AttributeCertificateInfo() {
            // AttCertVersion's constructor already sets the value 1, so a new info carries a
            // version without further setup.
            this.version = new AttCertVersion();
            this.holder = new Holder();
            // AttCertIssuer decodes every issuer as a V2Form and reports v2Form as its type,
            // whatever tag is read.
            this.issuer = new AttCertIssuer();
            this.signature = new AlgorithmIdentifier();
            this.serialNumber = new CertificateSerialNumber();
            this.attrCertValidityPeriod = new AttCertValidityPeriod();
            this.attributes = new AsnSequenceOf<Attribute>();
            this.issuerUniqueID = new UniqueIdentifier();
            this.extensions = new Extensions();
            // Only the last two members are optional. The seven before them must be present for
            // decoding to succeed.
            this.issuerUniqueID.SetAsOptional();
            this.extensions.SetAsOptional();
            members.Add(this.version);
            members.Add(this.holder);
            members.Add(this.issuer);
            members.Add(this.signature);
            members.Add(this.serialNumber);
            members.Add(this.attrCertValidityPeriod);
            members.Add(this.attributes);
            members.Add(this.issuerUniqueID);
            members.Add(this.extensions);
        }
    }
}
