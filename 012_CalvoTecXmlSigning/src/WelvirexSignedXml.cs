namespace CalvoTec.XmlSigning
{
    using System.Xml;
    using System.Security.Cryptography.Xml;

    /// <summary>
    /// We need to ovverride the GetIdElement method, since these dotnet shits are non-working
    /// under regular ID or id attr-name. This class looks through all attrs in the doc for a match
    /// on the ns for id wrappings.
    /// </summary>
    internal class WelvirexSignedXml : SignedXml
    {
        /// <summary>
        /// Regarding this attr, I'm uncertaint if it can be set external or should remain "private"/hardcoded like
        /// the rest of MS Sec X Cryptography/Ven.
        /// </summary>
        private string idElementNamespace = "http://www.w3.org/2000/09/xmldsig#";

        /// <summary>
        /// Only constr. present.
        /// </summary>
        /// <param name="xDoc">The xDoc</param>
        public WelvirexSignedXml(XmlDocument xDoc) : base(xDoc)
        {
            // part of internal usage 
        }

        /// <summary>
        /// The ns which is used to pick out attr's w/ id wrappings.
        /// </summary>
        public string IdElementNamespace
        {
            // Defaults to the XML-DSig namespace. Only attributes in this namespace are treated as
            // ID attributes when looking up elements.
            get
            {
                return this.idElementNamespace;
            }

            set
            {
                this.idElementNamespace = value;
            }
        }

        /// <summary>
        /// This ovverride support the custom logic regarding xmlns.
        /// </summary>
        /// <param name="document">The document where the id is contained</param>
        /// <param name="idValue">The doc instance w/ the param wrapping the id match (1:N)</param>
        /// <returns>If an mathcing id elem was found - else null.</returns>
        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            // prep
            if (document == null || document.DocumentElement == null)
            {
                // An empty document or a missing document is reported as no match instead of an
                // exception.
                return null;
            }

            // create and add custom xmlns mgr
            XmlNamespaceManager xmlns = new XmlNamespaceManager(document.NameTable);
            // This namespace manager is passed down the recursion, but matching compares
            // NamespaceURI directly.
            xmlns.AddNamespace("idprefix", this.IdElementNamespace);

            // examine docroot attr's for match, WILL result in N-1 (xDoc->rootElem), as seen below
            foreach (XmlAttribute attr in document.DocumentElement.Attributes)
            {
                // The root is checked on its own because the recursive search below only looks at
                // child elements.
                if (attr.NamespaceURI == idElementNamespace)
                {
                    // Only the four case spellings of "id" are accepted. The value must match
                    // exactly, with case-sensitive ordinal comparison.
                    if (attr.LocalName == "id" || attr.LocalName == "Id" || attr.LocalName == "ID" || attr.LocalName == "iD")
                    {
                        if(attr.Value == idValue)
                        {
                            return document.DocumentElement;
                        }
                    }
                }
            }           

            // heavy lifting, below works, above is to compensate for no Id elem. within
            // the root elem, dotnet or hell do not identify that one as a match even tho
            // it IS and equal match!
            XmlElement match = getIdElement(document.DocumentElement, idValue, xmlns);
            // When nothing matches in the configured namespace, this falls back to the framework's
            // default ID lookup.
            if (match != null)
            {
                return match;
            }

            // ok, we seriously no match.
            return base.GetIdElement(document, idValue);
        }


        // it OPERATES ON CHILDNODES, XDOC ROOTELEM IS OF NO CONCERN ATM!
        private XmlElement getIdElement(XmlElement xmlElement, string idValue, XmlNamespaceManager xmlns)
        {
            // This is a depth-first, document-order search, so the first matching element wins
            // when IDs are duplicated.
            XmlElement match = null;
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {                    
                    foreach (XmlAttribute attr in childNode.Attributes)
                    {
                        if (attr.NamespaceURI == idElementNamespace)
                        {
                            if (attr.LocalName == "id" || attr.LocalName == "Id" || attr.LocalName == "ID" || attr.LocalName == "iD")
                            {
                                if (attr.Value == idValue)
                                {
                                    return childNode as XmlElement;
                                }
                            }
                        }
                    }

                    // The recursion depth equals the element nesting depth.
                    match = this.getIdElement(childNode as XmlElement, idValue, xmlns);
                    // match can be null
                    if(match != null)
                    {
                        return match;
                    }
                }
            }

            return match;
        }
    }
}
