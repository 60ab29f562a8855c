/*
 * Holds a SEQUENCE OF elements of one type T, with a cap set by size. Add and AddRange refuse to
 * go past the cap. Encode and BerEncode concatenate each element's encoding inside one sequence
 * tag. Decode replaces the list with one fresh T per element found in the content.
 */
using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Asn segment tipinin eþ zamanlý ve ardýþýk olarak tekrar etmesi 
    /// </summary>
    /// <typeparam name="T">herhangi bir AsnType türevi olan tip</typeparam>
    public class AsnSequenceOf<T> : AsnType where T : AsnType , new()
    {
        #region DataMembers

        protected List<T> members;
        /// <summary>
        /// This is the maximum member count. The parameterless constructor sets it to int.MaxValue.
        /// </summary>
        protected int size;

        #endregion

        #region Constructors

        public AsnSequenceOf(int size)
        {
            this.size = size;

            tag = new AsnTag(AsnClass.Universal, AsnStructure.Constructed, 16);
            length = new AsnLength();
            members = new List<T>();

        }
        public AsnSequenceOf()    //used for infinite sets
            : this(int.MaxValue)
        {

        }

        #endregion

        #region Methods        

        public List<T>.Enumerator GetEnumerator()
        {
            return members.GetEnumerator();
        }

        #endregion

        #region Interface implementations

        internal override bool AtDefault()
        {
            return false;
        }

        public override byte[] Encode()
        {
            // An empty list cannot be DER-encoded and throws, while BerEncode accepts it.
            if (members.Count == 0)
                throw new AsnUninitializedException();

            List<byte> tmp = new List<byte>();

            foreach (T t in members)
                tmp.AddRange(t.Encode());

            return combineEncodings(tmp.ToArray());
        }


        public void Add(T t)
        {
            // Rejects the element when the list is already full. With size 2 and two members, a
            // third Add throws.
            if (members.Count >= size)
                throw new AsnOutofRangeException();

            members.Add(t);
        }

        public void Remove(T t)
        {
            // Throws only when the list is empty. Removing an element that is not present from a
            // non-empty list does nothing.
            if (members.Count <= 0)
                throw new AsnOutofRangeException();

            members.Remove(t);
        }

        public void Clear()
        {
            members.Clear();
        }

        public void AddRange(IEnumerable<T> t)
        {
            // The input is enumerated once to count it and again by AddRange. For example, with
            // size 3, two members and two new ones, 4 > 3 throws and the list stays unchanged.
            int i = 0;
            foreach (T e in t)
                i++;

            if (members.Count + i > size)
                throw new AsnOutofRangeException();
            members.AddRange(t);
        }

        public T this[int index]
        {
            get
            {
                return members[index];
            }
        }

        public int Count
        {
            get
            {
                return members.Count;
            }
        }

        internal override void Decode(Asn1Stream str)
        {
            // An exhausted stream leaves the current members as they are instead of failing.
            if (str.Position >= str.Length)//since it is possible for an optinal class(optinal type returns back) will return back to a decode, wee need to check this possibility
                return;

            T tmp;

            Asn1Stream str1 = new Asn1Stream(GenericDecode(str));

            // Clearing here makes Decode replace the previous contents instead of appending to
            // them.
            members.Clear();


            // One element is decoded per pass until the inner content stream is used up.
            while (str1.Position < str1.Length)
            {
                tmp = new T();

                try
                {
                    tmp.Decode(str1);
                    members.Add(tmp);
                }
                catch
                {
                    throw;
                }
            }

            // The cap is checked only after all elements are decoded, so members is already filled
            // when this throws.
            if (members.Count > size)
                throw new AsnUnmatchException
                    ("This set is containing more elements than it is allowed");

        }

        public override byte[] BerEncode()
        {
            if (members.Count == 0)
                return combineEncodings(new byte[0]);

            List<byte> tmp = new List<byte>();

            foreach (T t in members)
                tmp.AddRange(t.BerEncode());

            return combineEncodings(tmp.ToArray());
        }

        #endregion

    }
}
