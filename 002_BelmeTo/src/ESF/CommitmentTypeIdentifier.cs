/*
 * Models a commitment type identifier as an object identifier, unchanged.
 */
using BelmeTo;

namespace BelmeTo.ESF
{
    public class CommitmentTypeIdentifier : AsnOid
    {
        public CommitmentTypeIdentifier()
            : base()
        { }
    }
}
