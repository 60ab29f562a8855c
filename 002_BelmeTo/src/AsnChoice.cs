/*
 * Models an ASN.1 CHOICE: one chosen alternative is held in value and an int discriminator in
 * type, both filled by derived classes. Decode reads the next tag, asks CreateExpectedAsnObject
 * for the matching alternative, decodes it, then calls SetType. Encode and BerEncode hand off to
 * the alternative and only add an outer tag when the choice itself is tagged explicitly. Obsolete
 * state is forwarded to the chosen value.
 */
using System;

namespace BelmeTo
{
    public abstract class AsnChoice : AsnType
    {
        #region DataMembers

        protected AsnType value;
        protected int type;

        #endregion

        #region Fields

        public AsnType Value
        {
            get
            {
                return this.value;
            }
        }

        #endregion

        #region Abstract class members

        protected abstract void SetType(AsnTag tmp);
        protected abstract AsnType CreateExpectedAsnObject(AsnTag tmp);
        public abstract void SetValueAndType(AsnType asnValue, int type);

        #endregion

        #region Constructors

        public AsnChoice()
        {
            // The choice gets a tag built with no arguments; Decode matches alternatives on the
            // tag it reads from the stream, not on this field.
            tag = new AsnTag();
        }

        #endregion

        #region Interface implementations
        
        internal override bool AtDefault()
        {
            // A choice never reports itself as holding a default value, so a parent never omits it
            // for that reason.
            return false;
        }

        public override byte[] Encode()
        {
            if (value == null)
                throw new Exceptions.AsnUninitializedException();
            return wrapExplicit(value.Encode());

        }

        /// <summary>
        /// An explicit tag set on the choice itself (e.g. [0] EXPLICIT GeneralName) wraps the
        /// chosen value's TLV.
        /// </summary>
        private byte[] wrapExplicit(byte[] encoded)
        {
            if (state != TagState.Explicit)
                return encoded;
            System.Collections.Generic.List<byte> l = new System.Collections.Generic.List<byte>(encoded);
            // The outer length is the size of the inner TLV. For example, a 5-byte inner encoding
            // gets length 5, and inserting the length and then the tag at index 0 yields tag,
            // length, content.
            explicitLength = new AsnLength(l.Count);
            l.InsertRange(0, explicitLength.Encode());
            l.InsertRange(0, explicitTag.Encode());
            return l.ToArray();
        }

        public override byte[] BerEncode()
        {
            if (value == null)
                throw new Exceptions.AsnUninitializedException();
            return wrapExplicit(value.BerEncode());
        }

        internal override void Decode(Asn1Stream str)
        {
            try
            {
                if (state == TagState.Explicit)
                {
                    // For an explicit choice, the outer tag and its length are consumed first so
                    // that the stream is positioned at the alternative's own tag.
                    explicitTag.MatchTag(str);
                    explicitLength = new AsnLength();
                    explicitLength.Decode(str);
                }
                AsnTag tmp = new AsnTag();
                // The alternative's tag is read without popping, so value.Decode can start from
                // that same tag.
                tmp.DecodeWithoutPopping(str);

                value = CreateExpectedAsnObject(tmp);
                if (value == null)
                    throw new Exceptions.AsnUnmatchException("beklenen tip değil");

                value.Decode(str);

                // SetType runs only after the alternative has decoded, so type never records an
                // alternative that failed.
                SetType(tmp);
            }
            catch (Exceptions.AsnObsoleteException)
            {
                // An obsolete-element error is swallowed only for an optional choice. Otherwise it
                // propagates.
                if (!isOptional)
                    throw;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        internal override void SetObsolete()
        {
            if(value != null) value.SetObsolete();
        }

        internal override bool IsObsolete
        {
            get
            {
                return (value != null) ? value.IsObsolete : false;
            }
        }



        #endregion


    }
}
