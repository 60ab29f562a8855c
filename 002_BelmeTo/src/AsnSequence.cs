/*
 * Base for ASN.1 SEQUENCE types whose derived classes place their fields in members in order.
 * Encode concatenates each member's encoding, skipping optional uninitialized members and members
 * that raise AsnDefaultValueException. It returns an empty array when the content equals the
 * stored default. Decode walks members in order over the sequence's content and skips optional or
 * defaulted members that fail to match. The field contentBytes links Encode to AtDefault.
 */
using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// The class which holds querey elements  
    /// Sorgu üyelerini tutan sýnýf  
    /// </summary>
    public abstract class AsnSequence : AsnType
    {
        #region Constructors

        /// <summary>
        /// Holds the content bytes, without the outer tag and length, of the default instance set
        /// by SetDefaultValue. A null value means there is no default.
        /// </summary>
        private byte[] defVal;

        protected List<AsnType> members;
        /// <summary>
        /// Encode fills this just before calling AtDefault. It is set back to null only on the
        /// non-default path, because the default path returns first.
        /// </summary>
        protected byte[] contentBytes;

        protected AsnSequence()
        {
            members = new List<AsnType>();
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Constructed, 16);
        }

        protected void SetDefaultValue(AsnSequence defSeq) //used by derived classes   
        {

            // The default must be of exactly the same runtime type as this sequence.
            if (GetType() != defSeq.GetType())
                throw new AsnUnmatchException("Default deger atamasý uyumsuz");

            AsnOpenType tmpOpenType = new AsnOpenType();
            // Decoding the default's own encoding through AsnOpenType keeps only RawData, which is
            // stripped of the outer tag and length. An explicit default carries one more wrapper,
            // so it is decoded a second time.
            tmpOpenType.Decode(defSeq.Encode());
            if (defSeq.state == TagState.Explicit)
                tmpOpenType.Decode(tmpOpenType.RawData);

            defVal = tmpOpenType.RawData;

        }

        #endregion

        #region Interface implementations

        internal override bool AtDefault()
        {
            if (defVal == null)
                return false;
            return Utils.AreEqual(defVal, contentBytes); //scheme for SEQUENCES
        }

        public override byte[] Encode()
        {
            // An empty member list cannot be DER-encoded.
            if (members.Count == 0)
                throw new AsnUninitializedException();

            List<byte> tmp = new List<byte>();

            foreach(AsnType t in members)
            {
                byte[] encoded = null;
                try
                {
                    encoded = t.Encode();
                }
                catch(AsnUninitializedException e)
                {
                    // An optional member with no value is omitted. A required one rethrows.
                    if (t.Optional)
                        continue;
                    else throw e;
                }
                catch (AsnDefaultValueException)
                {
                    continue; //runtime error default deðere dokunulmaz 
                }

                 tmp.AddRange(encoded);
            }
            contentBytes = tmp.ToArray();
            // When the content equals the default, the sequence encodes to nothing, so its parent
            // leaves it out.
            if (AtDefault())
                return new byte[0];
            byte[] oct = combineEncodings(contentBytes);
            contentBytes = null;

            return oct;
        }





        /// <summary>
        /// Decoding member
        /// üyeyi çözümleyen metod
        /// </summary>
        /// <param name="queue">Incoming member</param>
        /// <returns></returns>
        internal override void Decode(Asn1Stream str)
        {
            // Members decode from a stream holding only this sequence's content, so they cannot
            // read past its end.
            Asn1Stream queue = new Asn1Stream(GenericDecode(str));

            foreach (AsnType t in members)
            {
                //since this method tries to get any element in a sequence/set, 
                //there may be cases where an exception is thrown because queue stream is empty
                //we try to handle that situation here
                try
                {
                    t.Decode(queue);
                }
                catch(AsnUnmatchException e)
                {
                    // Each failure kind is tolerated only for members that are optional or at
                    // their default. Decoding then moves on to the next member.
                    if (t.Optional || t.AtDefault())
                        continue;
                    else
                        throw e;
                }
                catch(InvalidOperationException e)
                {
                    if (t.Optional || t.AtDefault())
                        continue;
                    else throw e;
                }
                catch (AsnOutofRangeException e)
                {
                    if (t.Optional || t.AtDefault())
                        continue;
                    else throw e;
                }
                 
            }
        }

        public override byte[] BerEncode()
        {
            // An empty sequence gets a zero-length content encoding instead of an exception.
            // Unlike Encode, no member is skipped.
            if (members.Count == 0)
                return combineEncodings(new byte[0]);

            List<byte> tmp = new List<byte>();
            foreach (AsnType t in members)
            {
                byte[] encoded = t.BerEncode();
                tmp.AddRange(encoded);
            }

            return combineEncodings(tmp.ToArray());
        }

        #endregion

        #region Properties

        public AsnType this[int i]
        {
            get
            {
                // An index past the end returns null instead of throwing. A negative index still
                // reaches the list indexer, which throws.
                if (i >= members.Count)
                    return null;

                return members[i];
            }
        }

        #endregion
    }
}
