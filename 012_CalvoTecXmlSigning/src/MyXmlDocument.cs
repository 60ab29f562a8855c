namespace CalvoTec.XmlSigning
{
    using System.Xml;

    /// <summary>
    /// Contains a XmlDocument that has overridden namespace support, 
    /// meaning manual usage as no def. attr for ds namespace (error i GetXml() if not present).
    /// </summary>
    internal class MyXmlDocument : XmlDocument
    {
        /// <summary>
        /// Override so we can MANUALLY set ds namespace (REQUIRED).
        /// </summary>
        /// <returns>The created XmlAttribute</returns>
        protected override XmlAttribute CreateDefaultAttribute(string prefix, string localName, string namespaceURI)
        {
            // we create manually set namespace attribute (for usage that happen later) <Signature">
            return this.CreateAttribute(prefix, localName, namespaceURI);
        }
    }
}
