/*
 * Keeps country, locality and postal address lines as plain properties and encodes a
 * SignerLocation from them whenever Value is read. Null or empty country and locality are left
 * out. Each value that is written is wrapped in an AsnUtf8String.
 */
using BelmeTo;
using BelmeTo.ESF;
using BelmeTo.X509;

namespace ZalneRio
{
    public class SignerLocationAttr : Pkcs9Attribute
    {
        private string countryName;
        private string localityName;
        private string[] postalAddress;

        public string CountryName
        {
            get { return countryName; }
            set { countryName = value; }
        }

        public string LocalityName
        {
            get { return localityName; }
            set { localityName = value; }
        }

        public string[] PostalAdddress
        {
            get { return postalAddress; }
            set { postalAddress = value; }
        }

        protected override string Oid
        {
            get { return "1.2.840.113549.1.9.16.2.17"; }
        }


        protected override byte[] Value
        {
            get
            {
                SignerLocation asn = new SignerLocation();
                // Country and locality are skipped independently. For example, setting only
                // localityName yields a SignerLocation that contains just that field.
                if (!string.IsNullOrEmpty(countryName))
                    asn.CountryName.SetValueAndType(
                        new AsnUtf8String(countryName), 12);
                if (!string.IsNullOrEmpty(localityName))
                    asn.LocalityName.SetValueAndType(new AsnUtf8String(localityName), 12);
                // Each postal line becomes its own DirectoryString, in array order. Individual
                // lines, even empty ones, are not filtered.
                if (postalAddress != null && postalAddress.Length > 0)
                    foreach (string item in postalAddress)
                    {
                        DirectoryString ds = new DirectoryString();
                        ds.SetValueAndType(new AsnUtf8String(item), 12);
                        asn.PostalAdddress.Add(ds);
                    }
                return asn.Encode();
            }
        }

        public SignerLocationAttr() { }

        /// <summary>
        /// The array is kept by reference, so changes made to it later show up in the next
        /// encoding.
        /// </summary>
        public SignerLocationAttr(string countryName, string localityName, string[] postalAddress)
        {
            this.countryName = countryName;
            this.localityName = localityName;
            this.postalAddress = postalAddress;
        }
    }
}
