/*
 * Keeps a bounded SET OF collection whose members stay sorted by their encodings, as DER requires
 * for sets. Add and AddRange encode each new item and insert it before the first member whose
 * encoding compares greater, using a bytewise comparison. Decode instead rebuilds the list in
 * stream order and only checks the count against size. Encode joins the members' encodings in list
 * order and wraps them through combineEncodings, so the order kept by Add decides the output.
 */
using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Implementation of "SET OF" type
    /// </summary>
    public class AsnSetOf<T> : AsnType where T : AsnType, new()
    {
        /// <summary>
        /// Members of set
        /// </summary>
        protected List<T> members;

        /// <summary>
        /// Size of set.
        /// aksi belirtilmedikce int.MaxValue
        /// </summary>
        protected int size;



        /// <summary>
        /// size caps the member count; Add, AddRange and Decode each reject a set larger than it.
        /// </summary>
        public AsnSetOf( int size)
        {
            this.size = size;
            tag = new AsnTag(AsnClass.Universal,
                AsnStructure.Constructed, (int)UniversalTag.Set);
            length = new AsnLength();
            members = new List<T>();
        }

        public AsnSetOf()
            :this(System.Int32.MaxValue)
        { }


        internal override bool AtDefault()
        {
            return false;
        }


        public override byte[] Encode()
        {
            // An empty set throws here, while BerEncode produces an empty set instead.
            if (members.Count == 0)
            {
                throw new AsnUninitializedException();
            }
            else
            {
                List<byte> restEncodings = new List<byte>();
                foreach (T asnType in members)
                {
                    if (asnType.Encode() != null || !asnType.IsObsolete)
                    {
                        restEncodings.AddRange(asnType.Encode());
                    }
                }
                return combineEncodings(restEncodings.ToArray());
            }
        }

        public void Add(T t)
        {
            // Rejects the item once the set already holds size members, before any encoding work
            // is done.
            if (members.Count >= size)
                throw new AsnOutofRangeException();
            byte[] tEncode = t.Encode();

            // Linear scan: the new item lands before the first larger encoding, so equal encodings
            // keep insertion order and an item larger than all others is appended.
            for (int i = 0; i < members.Count; i++)
            {
                // individual encodings must be sorted 
                if (compare(members[i].Encode(), tEncode) > 0)
                {
                    members.Insert(i, t);
                    return;
                }
            }
            members.Add(t);
        }

        /// <summary>
        /// Compares two encodings byte by byte as unsigned values; when one is a prefix of the
        /// other, the shorter sorts first. E.g. {0x31,0x02} against {0x31,0x05} gives -1, and
        /// {0x31} against {0x31,0x00} also gives -1.
        /// </summary>
        private static int compare(byte[] f, byte[] s)
        {
            int min = Math.Min(f.Length, s.Length);
            for (int i = 0; i < min; i++)
            {
                byte fi = f[i];
                byte si = s[i];
                if (fi != si)
                    if (fi > si)
                        return 1;
                    else
                        return -1;
            }
            if (s.Length == f.Length)
                return 0;
            else
                return f.Length > s.Length ? 1 : -1;
        }

        public void Remove(T t)
        {
            // Removing from an empty set throws; otherwise an item that is not present is simply
            // not removed by List.Remove.
            if (members.Count > 0)
            {
                members.Remove(t);
            }
            else
            {
                throw new AsnOutofRangeException();
            }
        }

        public void RemoveAt(int index)
        {
            // An index at or past Count is silently ignored.
            if (members.Count > index)
                members.RemoveAt(index);
        }



        public void Clear()
        {
            members.Clear();
        }

        public void AddRange(IEnumerable<T> t)
        {
            // The input is enumerated once to count it, so the size limit is checked before any
            // item is added; it is then enumerated again to insert the items.
            int c = 0;
            foreach (T tt in t)
            {
                c++;
            }
            if (members.Count + c > size)
            {
                throw new AsnOutofRangeException();
            }
            // As in Add, each item is inserted at its sorted position.
            foreach (T tt in t)
            {
                Add(tt);
            }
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

        public List<T>.Enumerator GetEnumerator()
        {
            return members.GetEnumerator();
        }

        internal override void Decode(Asn1Stream str)
        {
            Asn1Stream internalStr = new Asn1Stream(GenericDecode(str));
            members.Clear();
            while (internalStr.Position < internalStr.Length)
            {
                T t = new T();
                t.Decode(internalStr);
                members.Add(t);
            }
            // The size limit is checked only after every member has been decoded.
            if (members.Count > size)
                throw new AsnUnmatchException("This set is containing more elements than it is allowed");
        }

        public override byte[] BerEncode()
        {
            if (members.Count == 0)
                return combineEncodings(new byte[] { });

            List<byte> restEncodings = new List<byte>();
            foreach (T asnType in members)
            {
                restEncodings.AddRange(asnType.BerEncode());
            }
            return combineEncodings(restEncodings.ToArray());
        }
    }
}
