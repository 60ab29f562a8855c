/*
 * Describes the request body: a version integer with no default, the subject Name, the
 * SubjectPublicKeyInfo and a set of Attribute values, registered in that order.
 */
using System;
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.X509;

namespace BelmeTo.pkcs10
{
    public class CertificationRequestInfo : AsnSequence
    {
        private AsnInteger version = new AsnInteger();
        public AsnInteger Version
        {
            get { return version; }
        }
        private Name subject = new Name();
        public Name Subject
        {
            get { return subject; }
        }
        private SubjectPublicKeyInfo subjectPKInfo = new SubjectPublicKeyInfo();
        public SubjectPublicKeyInfo SubjectPKInfo
        {
            get { return subjectPKInfo; }
        }
        private AsnSetOf<BelmeTo.X509.Attribute> attributes = new AsnSetOf<BelmeTo.X509.Attribute>();
        public AsnSetOf<BelmeTo.X509.Attribute> Attributes
        {
            get { return attributes; }
        }

        public CertificationRequestInfo()
            : base()
        {
            // The attributes set takes an implicit context-specific [0] tag in place of its own
            // SET tag, and it is the only optional member.
            attributes.SetImplicitTagged(AsnClass.Context_Specific, 0);
            attributes.SetAsOptional();
            members.Add(version);
            members.Add(subject);
            members.Add(subjectPKInfo);
            members.Add(attributes);
        }
    }
}
