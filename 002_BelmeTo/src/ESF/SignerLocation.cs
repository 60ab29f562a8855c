/*
 * Holds where a signer was: country and locality as DirectoryString values and a PostalAddress,
 * each optional and explicitly tagged [0] to [2]. Encode re-applies the postal address tag before
 * handing off to the base sequence encoder. Decode reads the outer sequence content into a fresh
 * stream and decodes the members one after another from it, skipping any optional or defaulted
 * member whose decode fails with one of three exception types.
 */
using System;
using BelmeTo;
using BelmeTo.Exceptions;
using BelmeTo.X509;

namespace BelmeTo.ESF
{
    public class SignerLocation : AsnSequence
    {
        private DirectoryString countryName = new DirectoryString();
        public DirectoryString CountryName
        {
            get { return countryName; }
        }
        private DirectoryString localityName = new DirectoryString();
        public DirectoryString LocalityName
        {
            get { return localityName; }
        }
        private PostalAddress postalAdddress = new PostalAddress();
        public PostalAddress PostalAdddress
        {
            get { return postalAdddress; }
        }

        public SignerLocation()
            : base()
        {
            countryName.SetAsOptional();
            localityName.SetAsOptional();
            postalAdddress.SetAsOptional();
            countryName.SetExplicitTagged(AsnClass.Context_Specific, 0);
            localityName.SetExplicitTagged(AsnClass.Context_Specific, 1);
            postalAdddress.SetExplicitTagged(AsnClass.Context_Specific, 2);
            members.Add(countryName);
            members.Add(localityName);
            members.Add(postalAdddress);
        }

        /// <summary>
        /// The explicit tags of the two directory strings are written by AsnChoice itself, so only
        /// the postal address is tagged again here.
        /// </summary>
        public override byte[] Encode()
        {
            if (postalAdddress != null)
                postalAdddress.SetExplicitTagged(AsnClass.Context_Specific, 2);

            return base.Encode();
            
        }

        internal override void Decode(Asn1Stream str)
        {
            // The members are read from a new stream over what GenericDecode returns, not from str
            // directly.
            Asn1Stream stream = new Asn1Stream(GenericDecode(str));
            // Members are tried in registration order: country, locality, then postal address.
            foreach (AsnType type in this.members)
            {
                try
                {
                    // A directory string matches and strips its own explicit tag (AsnChoice).
                    type.Decode(stream);
                }
                catch (AsnUnmatchException exception)
                {
                    // Worked: if the country [0] block is missing, its decode throws, the member
                    // is optional, and the loop moves on to locality. A required member that fails
                    // is rethrown, and exceptions of any other type propagate uncaught.
                    if (type.Optional || type.AtDefault())
                    {
                        continue;
                    }
                    throw exception;
                }
                catch (InvalidOperationException exception2)
                {
                    if (type.Optional || type.AtDefault())
                    {
                        continue;
                    }
                    throw exception2;
                }
                catch (AsnOutofRangeException exception3)
                {
                    if (type.Optional || type.AtDefault())
                    {
                        continue;
                    }
                    throw exception3;
                }
            }
        }
    }
}
