/*
 * A sequence of AccessDescription entries with no added rules.
 */
using BelmeTo.X509;

namespace BelmeTo.X509
{
    public class SubjectInfoAccessSyntax:AsnSequenceOf<AccessDescription>
    {
    }
}
