/*
 * IetfAttrSyntaxValueChoice holds one value that may be an octet string, an OID or a UTF-8 string.
 * The choice type is the enum value whose number equals the tag number. While decoding, SetType
 * stores the tag number and CreateExpectedAsnObject builds the matching empty object.
 * SetValueAndType is the way to fill the choice by hand: it accepts only a value whose class
 * matches the requested type.
 */
namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    
    
    /// <remarks/>
    public class IetfAttrSyntaxValueChoice : AsnChoice {
        
        /// <remarks/>
        public IetfAttrSyntaxValueChoiceType Type {
            get {
                // This casts the stored tag number back to the enum. A number outside the enum
                // still casts, and shows up as an unnamed enum value.
                return ((IetfAttrSyntaxValueChoiceType)(this.type));
            }
        }
        
        protected override void SetType(AsnTag tmp) {
            // The raw tag number is stored, so Type reflects exactly what was read.
            this.type = tmp.TagNumber;
        }
        
        protected override AsnType CreateExpectedAsnObject(AsnTag tmp) {
            // The tag number chooses the object to build. Any tag other than the three enum cases
            // throws a generic Exception.
            switch (((IetfAttrSyntaxValueChoiceType)(tmp.TagNumber))) {
                case IetfAttrSyntaxValueChoiceType.octets:
                    return new AsnOctetString();
                case IetfAttrSyntaxValueChoiceType.oids:
                    return new AsnOid();
                case IetfAttrSyntaxValueChoiceType._string:
                    return new AsnUtf8String();
                default:
                    throw new Exception("beklenmedik tip");
            }
        }
        
        /// <summary>
        /// asn.1 nesnesinin değeri ve tipini tanımlar
        /// </summary>
        public override void SetValueAndType(AsnType asnValue, int type) {
            // The type is checked before any field is written, so a rejected call leaves the
            // previous type and value as they were.
            switch (((IetfAttrSyntaxValueChoiceType)(type))) {
                case IetfAttrSyntaxValueChoiceType.octets:
                    if ((asnValue is AsnOctetString) == false) {
                        throw new Exception("beklenmedik tip");
                    }
                    break;
                case IetfAttrSyntaxValueChoiceType.oids:
                    if ((asnValue is AsnOid) == false) {
                        throw new Exception("beklenmedik tip");
                    }
                    break;
                case IetfAttrSyntaxValueChoiceType._string:
                    if ((asnValue is AsnUtf8String) == false) {
                        throw new Exception("beklenmedik tip");
                    }
                    break;
                default:
                    throw new Exception("beklenmedik tip");
            }
            // The type is set from the argument only after validation. For example, passing an
            // AsnOid with the oids type succeeds, while an AsnOid with the octets type throws.
            this.type = type;
            this.value = asnValue;
        }
        
        public IetfAttrSyntaxValueChoice() {
        }
    }
}
