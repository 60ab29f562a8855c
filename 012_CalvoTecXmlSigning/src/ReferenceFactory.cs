namespace CalvoTec.XmlSigning
{
    using System;
    using System.Xml;
    using System.Reflection;
    using System.Security.Cryptography.Xml;

    /// <summary>
    /// This class provides easy methods for creating a Reference from a Transform, 
    /// from the dotnet framework: System.Security.Cryptography.Xml.
    /// The Reference class itself provide most needed methods (AddTransform) but
    /// does NOT have any constructor that can create an instance, as it has no public constructor.
    /// Non-public macgic ahead!
    /// </summary>
    internal static class ReferenceFactory
    {
        /// <summary>
        /// Cached once in the static constructor. Each stays null if the framework lacks a member
        /// with that exact name and signature, and the first use then throws.
        /// </summary>
        private static MethodInfo updateHashValueMethod;
        private static ConstructorInfo canonicalXmlNodeListCtor;
        private static PropertyInfo signedXmlProperty;

        /// <summary>
        /// Setup methodInfo etc. used through out.
        /// </summary>
        static ReferenceFactory()
        {
            Type referenceType = typeof(Reference);
            // The node list type is internal to System.Security.Cryptography.Xml, so it can only
            // be found by name through the assembly's types.
            Type cxnlType = getClassType("CanonicalXmlNodeList");
            Type xmlDocType = typeof(XmlDocument);
            
            // get the method for using on instance, since it is an instance method, later to use, invoke.
            updateHashValueMethod = referenceType.GetMethod(
                    "UpdateHashValue", 
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, 
                    null, 
                    new Type[] { xmlDocType, cxnlType }, 
                    null);

            // prep ctorInfo, so we can use it later, eh, ctor.
            canonicalXmlNodeListCtor = cxnlType.GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance,
                    null,
                    Type.EmptyTypes,
                    null);
            
            // PropInfo for setting SignedXml prop of Reference
            signedXmlProperty = referenceType.GetProperty(
                    "SignedXml",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty);
        }

        /// <summary>
        /// SignedXml prop with private setter so we do use "back-doored" usage.
        /// </summary>
        private static void setSignedXml(Reference reference, SignedXml signedXml)
        {
            // The property setter is not public, so it is set through reflection. This has to
            // happen before UpdateHashValue runs, because the hash step reads the reference's
            // SignedXml.
            signedXmlProperty.SetValue(reference, signedXml, null);
        }

        /// <summary>
        /// CanonicalXmlNodeList(internal class), regarding ctor only internal ctor w/o params exists.
        /// </summary>
        private static object createCanonicalXmlNodeList()
        {
            // The constructor takes no parameters, hence the empty argument array. Each call gives
            // a fresh, empty node list.
            return canonicalXmlNodeListCtor.Invoke(new object[0]);
        }

        /// <summary>
        /// Helper method for getting Type within the dotnet sign.xml namespace.
        /// </summary>
        /// <param name="className">The classname of the desired Type.</param>
        /// <returns>The desired Type</returns>
        private static Type getClassType(string className)
        {
            // This scans every type in the assembly holding SignedXml and keeps the first whose
            // full name matches. It returns null when nothing matches.
            Type[] types = Assembly.GetAssembly(typeof(SignedXml)). GetTypes();

            Type desiredType = null;
            foreach(Type type in types)
            {
                if (type.FullName == "System.Security.Cryptography.Xml." + className)
                {
                    desiredType = type;
                    break;
                }                    
            }

            return desiredType;
        }

        /// <summary>
        /// Wraping usages to "faux" constructor method.
        /// </summary>
        /// <param name="containingDocument">The document which we ar creating Reference for.</param>
        /// <param name="transform">The transform to use within Reference.</param>
        /// <param name="signedXml">The signedXml for referring.</param>
        /// <param name="digestMethod">The digestmethod (urme) for creating ref.</param>
        /// <returns>A fully valid Reference instance.</returns>
        internal static Reference CreateReference(XmlDocument containingDocument, Transform transform, SignedXml signedXml, string digestMethod)
        {
            // Passing an empty string as the URI means the reference points at the whole
            // containing document.
            return CreateReference(containingDocument, transform, digestMethod, signedXml, string.Empty);
        }

        /// <summary>
        /// Wraping usages to "faux" constructor method.
        /// </summary>
        /// <param name="containingDocument">The document which we ar creating Reference for.</param>
        /// <param name="transform">The transform to use within Reference (null allowed).</param>
        /// <param name="digestMethod">The digestmethod (urme) for creating ref.</param>
        /// <param name="signedXml">The signedXml for referring.</param>
        /// <param name="refUri">The Uri attr regarding the "idref"</param>
        /// <returns>A fully valid Reference instance.</returns>
        internal static Reference CreateReference(XmlDocument containingDocument, Transform transform, string digestMethod, SignedXml signedXml, string refUri)
        {
            // since reference doesn't have an validate ctor, we follow what it
            // does, creating intermediate objects, and calling "internal methods/ ovverirdes"
            // we do this by setting the prop.s lastly, which triggers the magic log.
            Reference reference = new Reference();
            // The digest method has to be set before the hash is computed, since UpdateHashValue
            // digests with this algorithm.
            reference.DigestMethod = digestMethod;

            // format uri so we ALWAYS have root ref.
            reference.Uri = refUri == null ? string.Empty : refUri;

            // Reference check for transform null, thus we do so
            if(transform != null)
            {
                // Transforms are applied in the order they are added. With a null transform the
                // reference digests the referenced content unchanged.
                reference.AddTransform(transform);
            }

            // procedure to tie the newly created ref to the given "doc" (in form: signXml)
            setSignedXml(reference, signedXml);
                       
            // hashValue is insject by means of updateHashValueMethod/UpdateHashValue
            updateHashValueMethod.Invoke(reference, new object[] { containingDocument, createCanonicalXmlNodeList() });

            // lets rock!
            return reference;
        }    
    }
}
