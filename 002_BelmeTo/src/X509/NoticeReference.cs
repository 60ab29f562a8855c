/*
 * Pairs an organization DisplayText with a sequence of integer notice numbers, added as members in
 * that order and exposed as the live member objects.
 */
namespace BelmeTo.X509
{
    public class NoticeReference : AsnSequence
    {
        private DisplayText organization = new DisplayText();
        private AsnSequenceOf<AsnInteger> noticeNumbers = new AsnSequenceOf<AsnInteger>();

        public DisplayText Organization
        {
            get
            {
                return organization;
            }
        }

        public AsnSequenceOf<AsnInteger> NoticeNumbers
        {
            get
            {
                return noticeNumbers;
            }
        }

        public NoticeReference()
        {
            members.Add(organization);
            members.Add(noticeNumbers);
        }
    }
}
