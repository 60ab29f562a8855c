/*
 * Wraps a Reference from System.Security.Cryptography.Xml and forwards its public members, while
 * reaching two non-public parts through reflection: the Reference's SignedXml property and its
 * UpdateHashValue method. The static constructor looks these members up once and caches them in
 * static fields, and every instance reuses them. UpdateHashValue calls the inner method with the
 * given document and a new, empty CanonicalXmlNodeList built through that type's non-public
 * constructor, so the Reference computes its digest through the framework's own code path.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace CalvoTec.XmlSigning.Api
{
    public class ReferenceProxy
    {
        /// <summary>
        /// Each is cached once per application domain; if a lookup finds no match, the field stays
        /// null and the later Invoke, GetValue or SetValue call on it throws.
        /// </summary>
        private static MethodInfo updateHashValueMethod;
        private static ConstructorInfo canonicalXmlNodeListCtor;
        private static PropertyInfo signedXmlProperty;

        private Reference reference;

        static ReferenceProxy()
        {
            Type referenceType = typeof(Reference);
            // CanonicalXmlNodeList is not public, so its Type is found by name; if getClassType
            // returns null, the GetConstructor call below throws inside this static constructor,
            // and every later use of ReferenceProxy then throws TypeInitializationException.
            Type canonicalXmlNodeListType = getClassType("CanonicalXmlNodeList");
            Type xmldocType = typeof(XmlDocument);

            updateHashValueMethod = referenceType.GetMethod("UpdateHashValue", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, new Type[] { xmldocType, canonicalXmlNodeListType }, null);
            canonicalXmlNodeListCtor = canonicalXmlNodeListType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, System.Type.EmptyTypes, null);
            signedXmlProperty = referenceType.GetProperty("SignedXml", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.SetProperty);
        }

        /// <summary>
        /// Scans every type in the assembly that defines SignedXml and returns the first whose full
        /// name is the given name inside System.Security.Cryptography.Xml, or null if none matches;
        /// for example, CanonicalXmlNodeList matches
        /// System.Security.Cryptography.Xml.CanonicalXmlNodeList.
        /// </summary>
        static Type getClassType(String className)
        {
            Type[] types = Assembly.GetAssembly(typeof(SignedXml)).GetTypes();
            Type resType = null;

            foreach (Type t in types)
            {
                if (t.FullName == "System.Security.Cryptography.Xml." + className)
                {
                    resType = t;
                    break;
                }
            }

            return resType;
        }

        static void setSignedXml(Reference reference, SignedXml signedXml)
        {
            signedXmlProperty.SetValue(reference, signedXml, null);
        }

        static SignedXml getSignedXml(Reference reference)
        {
            return signedXmlProperty.GetValue(reference, null) as SignedXml;
        }

        static Object createCanonicalXmlNodeList()
        {
            return canonicalXmlNodeListCtor.Invoke(new Object[0]);
        }

        public ReferenceProxy()
        {
            reference = new Reference();
        }

        public Reference Reference
        {
            get
            {
                return reference;
            }
        }

        /// <summary>
        /// Reads and writes the Reference's non-public SignedXml property through reflection,
        /// because the public Reference class offers no accessor for it.
        /// </summary>
        public SignedXml SignedXml
        {
            get
            {
                return getSignedXml(reference);
            }

            set
            {
                setSignedXml(reference, value);
            }
        }

        public string DigestMethod
        {
            get
            {
                return reference.DigestMethod;
            }

            set
            {
                reference.DigestMethod = value;
            }
        }

        public byte[] DigestValue
        {
            get
            {
                return reference.DigestValue;
            }

            set
            {
                reference.DigestValue = value;
            }
        }

        public string Id
        {
            get
            {
                return reference.Id;
            }

            set
            {
                reference.Id = value;
            }
        }

        public TransformChain TransformChain
        {
            get
            {
                return reference.TransformChain;
            }
        }

        public string Type
        {
            get
            {
                return reference.Type;
            }

            set
            {
                reference.Type = value;
            }
        }

        public string Uri
        {
            get
            {
                return reference.Uri;
            }

            set
            {
                reference.Uri = value;
            }
        }

        public void AddTransform(Transform transform)
        {
            reference.AddTransform(transform);
        }

        public XmlElement GetXml()
        {
            return reference.GetXml();
        }

        public void LoadXml(XmlElement value)
        {
            reference.LoadXml(value);
        }

        /// <summary>
        /// A new node list is built on each call, so no list is shared between calls or instances;
        /// an exception thrown inside the reflected method reaches the caller wrapped in a
        /// TargetInvocationException.
        /// </summary>
        public void UpdateHashValue(XmlDocument containingDocument)
        {
            updateHashValueMethod.Invoke(reference, new Object[] { containingDocument, createCanonicalXmlNodeList() });
        }
    }
}
