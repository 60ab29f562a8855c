/*
 * Models a postal address as a sequence of DirectoryString entries.
 */
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;

namespace BelmeTo.ESF
{
    public class PostalAddress : AsnSequenceOf<DirectoryString>
    {
        public PostalAddress()
            : base()
        {
        }
    }
}
