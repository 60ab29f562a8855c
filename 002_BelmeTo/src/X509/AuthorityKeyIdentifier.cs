/*
 * Builds the authority key identifier SEQUENCE from three optional fields. Each field gets an
 * implicit context-specific tag, so an encoded instance can carry any subset of them and a decoder
 * can tell which ones are present.
 */
namespace BelmeTo.X509
{
    /*
        AuthorityKeyIdentifier ::= SEQUENCE {
        keyIdentifier             [0] KeyIdentifier           OPTIONAL,
        authorityCertIssuer       [1] GeneralNames            OPTIONAL,
        authorityCertSerialNumber [2] CertificateSerialNumber OPTIONAL  }

    KeyIdentifier ::= OCTET STRING

     */
    public class AuthorityKeyIdentifier : AsnSequence
    {
        private KeyIdentifier keyIdentifier = new KeyIdentifier();
        private GeneralNames authorityCertIssuer = new GeneralNames();
        private CertificateSerialNumber authorityCertSerialNumber = new CertificateSerialNumber();


        public KeyIdentifier KeyIdentifier
        {
            get
            {
                return keyIdentifier;
            }
        }

        public GeneralNames AuthorityCertIssuer
        {
            get
            {
                return authorityCertIssuer;
            }
        }

        public CertificateSerialNumber AuthorityCertSerialNumber
        {
            get
            {
                return authorityCertSerialNumber;
            }
        }

        public AuthorityKeyIdentifier()
        {
            // Tags [0], [1] and [2] follow the ASN.1 definition above. Each tag must stay paired
            // with its own field if these lines are reordered.
            keyIdentifier.SetImplicitTagged(AsnClass.Context_Specific, 0);
            authorityCertIssuer.SetImplicitTagged(AsnClass.Context_Specific, 1);
            authorityCertSerialNumber.SetImplicitTagged(AsnClass.Context_Specific, 2);

            keyIdentifier.SetAsOptional();
            authorityCertIssuer.SetAsOptional();
            authorityCertSerialNumber.SetAsOptional();
            // The members are added in tag order, the order the structure lists them.
            members.Add(keyIdentifier);
            members.Add(authorityCertIssuer);
            members.Add(authorityCertSerialNumber);

        }
    }
}
