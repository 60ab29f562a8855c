/*
 * Wraps one library Attribute produced by static factories for personal data: birth date and
 * place, gender, citizenship and residence. Each factory fills a typed value and passes it,
 * together with its attribute OID, to AttributeBuilder.Create. SubjectDirectoryAttributesBuilder
 * collects the results through ToAsn.
 */
using System;
using BelmeTo.X509;
using Attribute = BelmeTo.X509.Attribute;
namespace Welvirex.Asn1Utils.X509Extensions
{
    public class SubjectDirectoryAttribute
    {
        public Attribute attr;
        private SubjectDirectoryAttribute(Attribute attr)
        {
            this.attr = attr;
        }

        /// <summary>
        /// Returns the wrapped instance itself, not a copy.
        /// </summary>
        public Attribute ToAsn()
        {
            return attr;
        }

        public static SubjectDirectoryAttribute CreateDateOfBirthAttr(DateTime dt)
        {
            DateOfBirth value = new DateOfBirth();
            value.Value = dt;
            // The OIDs in these factories share one arc and differ only in the last number, 1
            // through 5.
            return new SubjectDirectoryAttribute(AttributeBuilder.Create("1.3.6.1.5.5.7.9.1", value));
        }

        public static SubjectDirectoryAttribute CreatePlaceOfBirthAttr(string value)
        {
            PlaceOfBirth val = new PlaceOfBirth();
            val.Value = value;
            return new SubjectDirectoryAttribute(AttributeBuilder.Create("1.3.6.1.5.5.7.9.2", val));
        }

        public static SubjectDirectoryAttribute CreateGenderAttr(GenderType gender)
        {
            Gender g = new Gender();
            // Only the two defined members assign a value; any other integer cast to GenderType
            // leaves Value unassigned.
            switch (gender)
            {
                case GenderType.Male:
                    g.Value = "M";
                    break;
                case GenderType.Female:
                    g.Value = "F";
                    break;
            }

            return new SubjectDirectoryAttribute(AttributeBuilder.Create("1.3.6.1.5.5.7.9.3", g));
        }

        public static SubjectDirectoryAttribute CreateCountryOfCitizenshipAttr(string value)
        {
            CountryOfCitizenship coc = new CountryOfCitizenship();
            coc.Value = value;
            return new SubjectDirectoryAttribute(AttributeBuilder.Create("1.3.6.1.5.5.7.9.4", coc));
        }

        public static SubjectDirectoryAttribute CreateCountryOfResidenceAttr(string value)
        {
            CountryOfResidence coc = new CountryOfResidence();
            coc.Value = value;
            return new SubjectDirectoryAttribute(AttributeBuilder.Create("1.3.6.1.5.5.7.9.5", coc));
        }
    }
}
