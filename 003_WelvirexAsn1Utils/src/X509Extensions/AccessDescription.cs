/*
 * Wraps one X.509 AccessDescription: an access-method OID plus a URI location. The public
 * constructor covers the two fixed methods. Create accepts any well-formed OID. Both check the URI
 * first and store it as an IA5String GeneralName with choice type 6.
 */
using System;
using BelmeTo;
using BelmeTo.X509;
using ZalneRio;

namespace Welvirex.Asn1Utils.X509Extensions
{
    public class AccessDescription
    {
        private BelmeTo.X509.AccessDescription ad;

        public AccessDescription(AccessMethod method, String uri)
        {
            if (!ValidityController.IsValidUri(uri))
                throw new Exception("uri geçersiz formatta");

            ad = new BelmeTo.X509.AccessDescription();

            switch (method)
            {
                case AccessMethod.caIssuers:
                    {
                        // 1.3.6.1.5.5.7.48.2 is the caIssuers access method.
                        ad.AccessMethod.Value = "1.3.6.1.5.5.7.48.2";
                        break;
                    }

                case AccessMethod.ocsp:
                    {
                        // 1.3.6.1.5.5.7.48.1 is the OCSP access method.
                        ad.AccessMethod.Value = "1.3.6.1.5.5.7.48.1";
                        break;
                    }
            }

            AsnIA5String uriString = new AsnIA5String();
            uriString.Value = uri;
            ad.AccessLocation.SetValueAndType(uriString, 6);
        }


        private AccessDescription(BelmeTo.X509.AccessDescription ad)
        {
            this.ad = ad;
        }


        public static AccessDescription Create(String oid, String uri)
        {
            // The OID and the URI are both checked before anything is built, so a bad input throws
            // and creates no object.
            if (!ValidityController.IsValidOid(oid)) 
                throw new Exception("oid geçersiz formatta");
            if (!ValidityController.IsValidUri(uri)) 
                throw new Exception("uri geçersiz formatta");

            BelmeTo.X509.AccessDescription ad = new BelmeTo.X509.AccessDescription();
            ad.AccessMethod.Value = oid;
            AsnIA5String uriString = new AsnIA5String();
            uriString.Value = uri;
            ad.AccessLocation.SetValueAndType(uriString, 6);

            return new AccessDescription(ad);
        }

        /// <summary>
        /// Returns the stored instance rather than a copy. AuthorityInfoAccessBuilder adds it to
        /// its syntax as it is.
        /// </summary>
        internal BelmeTo.X509.AccessDescription ToAsn()
        {
            return ad;
        }
    }
}
