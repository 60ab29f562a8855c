/*
 * Holds a slot's id and description, set by the internal constructor, and a certificate list that
 * starts empty.
 */
using SeltaTo;
using SeltaTo.Flags;
using ZalneRio;
using System.Collections.Generic;

namespace Welvirex.CryptoHW
{
    public class Slot
    {

        private uint m_id;
        private string desc;
        private List<CertificateInfo> certificates;

        public uint Id
        {
            get
            {
                return m_id;
            }
        }
        public string Description
        {
            get
            {
                return desc;
            }
        }

        public List<CertificateInfo> Certificates
        {
            get
            {
                // The list is created on first read, so Certificates never returns null, even
                // after the internal setter stores null.
                if (this.certificates == null)
                {
                    this.certificates = new List<CertificateInfo>();
                }
                return this.certificates;
            }
            internal set { certificates = value; }
        }

        internal Slot(uint id, string description)
        {
            m_id = id;
            desc = description;
        }

        /// <summary>
        /// The description is the text given when the slot is turned into a string.
        /// </summary>
        public override string ToString()
        {
            return desc;
        }


    }
}
