/*
 * A sequence of QCStatement entries with no added rules.
 */
namespace BelmeTo.X509
{
    public class QCStatements : AsnSequenceOf<QCStatement>
    {
    }
}
