/*
 * Static helpers that search and edit attribute and extension collections by OID string, compare
 * byte arrays and read text from a DirectoryString. The lookups scan linearly and compare each
 * item's OID Value with the given string using ordinal string equality. They hand back the live
 * objects from the collection, so changing a returned attribute changes the collection's content.
 */
using System;
using System.Collections.Generic;
using BelmeTo.CMS;
using BelmeTo.X509;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    public static class Utils
    {
        /// <summary>
        /// Retrieves the first attribute  matching the given object identifier from 
        /// given attributes
        /// </summary>
        /// <param name="attrs">Attributes to search in</param>
        /// <param name="oid">Object identifier</param>
        /// <returns>First attribute matching the given object identifier</returns>
        public static BelmeTo.X509.Attribute GetAttributeByOid(AsnSetOf<BelmeTo.X509.Attribute> attrs,
            string oid)
        {
            foreach (BelmeTo.X509.Attribute attr in attrs)
            {
                if (attr.Type.Value == oid)
                    return attr;
            }
            // When nothing matches, null is returned rather than an exception thrown.
            return null;
        }


        public static List<BelmeTo.X509.Attribute> GetAttributesByOid(AsnSetOf<BelmeTo.X509.Attribute> attrs,
            string oid)
        {
            List<BelmeTo.X509.Attribute> ret = new List<BelmeTo.X509.Attribute>();
            foreach (BelmeTo.X509.Attribute attr in attrs)
            {
                if (attr.Type.Value == oid)
                    ret.Add(attr);
            }
            // Returns an empty list when nothing matches, never null.
            return ret;
        }

        public static BelmeTo.X509.Extension GetExtensionByOid(BelmeTo.X509.Extensions extensions,
            string oid)
        {
            foreach (BelmeTo.X509.Extension extension in extensions)
            {
                if (extension.ExtId.Value == oid)
                    return extension;
            }
            return null;
        }


        public static bool AreEqual(byte[] f, byte[] s)
        {
            // Arrays of different lengths return false at once; a null argument throws when its
            // Length is read.
            if (f.Length != s.Length)
                return false;
            for (int i = 0; i < f.Length; i++)
            {
                if (f[i] != s[i])
                    return false;
            }
            return true;

        }

        public static void RemoveAttributesByOid(UnsignedAttributes unsignedAttributes, string oid)
        {
            for (int i = 0; i < unsignedAttributes.Count; i++)
            {
                if (unsignedAttributes[i].Type.Value == oid)
                    unsignedAttributes.RemoveAt(i--);
            }
        }

        public static string getStringValue(DirectoryString ds)
        {
            // Each case casts with as; if the held value is of a different class, the cast yields
            // null and reading Value throws.
            switch (ds.Type)
            {
                case DirectoryStringType.BMPString:
                    {
                        return (ds.Value as AsnBmpString).Value;
                    }
                case DirectoryStringType.PrintableString:
                    {
                        return (ds.Value as AsnPrintableString).Value;
                    }

                case DirectoryStringType.TeletexString:
                    {
                        return (ds.Value as AsnTeletexString).Value;
                    }

                case DirectoryStringType.UniversalString:
                    {
                        return (ds.Value as AsnUniversalString).Value;
                    }

                // UTF8String, and any type not listed above, is read as an AsnUtf8String.
                case DirectoryStringType.UTF8String:
                default:
                    {
                        return (ds.Value as AsnUtf8String).Value;
                    }
            }

        }

    }


}
