/*
 * Models a countersignature as a SignerInfo that adds no fields or behaviour.
 */
using BelmeTo;

namespace BelmeTo.CMS
{
    public class Countersignature : SignerInfo
    {
        public Countersignature()
            : base()
        { }
    }
}
