/*
 * Holds a CHOICE between a bare hash value and an algorithm-plus-hash sequence, told apart by tag
 * number. SetType and CreateExpectedAsnObject map a tag to the stored alternative number and to an
 * empty object of the matching class. SetValueAndType stores a value directly, after checking that
 * its class fits its tag.
 */
using System;
using BelmeTo;

namespace BelmeTo.ESF
{
    public class OtherHash : AsnChoice
    {
        public OtherHash():base()
        { 
        }
        public OtherHashType Type
        {
            get { return (OtherHashType)type; }
        }
        /// <summary>
        /// Worked: a tag number matching OtherHashValue stores 4, and one matching
        /// OtherHashAlgAndValue stores 16, the universal tag numbers of OCTET STRING and SEQUENCE;
        /// any other number throws.
        /// </summary>
        protected override void SetType(AsnTag tmp)
        {
            switch ((OtherHashType)tmp.TagNumber)
            {
                case OtherHashType.OtherHashValue:
                    this.type = 4;
                    break;

                case OtherHashType.OtherHashAlgAndValue:
                    this.type = 16;
                    break;

                default:
                    throw new Exception("Unknown tag for OtherHash: " + ((int)tmp.TagNumber));
            }
        }

        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            switch ((OtherHashType)tmp.TagNumber)
            {
                case OtherHashType.OtherHashValue:
                    return new OtherHashValue();

                case OtherHashType.OtherHashAlgAndValue:
                    return new OtherHashAlgAndValue();

                default:
                    throw new Exception("Unknown tag for OtherHash: " + ((int)tmp.TagNumber));
            }
        }
        /// <summary>
        /// A tag number matching neither case passes without a class check, and the stored type is
        /// the argument passed in, not the 4 or 16 that SetType would map.
        /// </summary>
        public override void SetValueAndType(AsnType asnValue, int type)
        {
            switch ((OtherHashType)asnValue.Tag.TagNumber)
            {
                case OtherHashType.OtherHashValue:
                    if (!(asnValue is OtherHashValue))
                    {
                        throw new Exception("beklenmedik tip");
                    }
                    break;

                case OtherHashType.OtherHashAlgAndValue:
                    if (!(asnValue is OtherHashAlgAndValue))
                    {
                        throw new Exception("beklenmedik tip");
                    }
                    break;
            }
            value = asnValue;
            this.type = type;
        }
    }
}
