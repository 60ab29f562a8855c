/*
 * A qualifier is an open type that holds raw bytes.
 */
using BelmeTo.Exceptions;

namespace BelmeTo.X509
{
    public class Qualifier : AsnOpenType
    {
    }
}
