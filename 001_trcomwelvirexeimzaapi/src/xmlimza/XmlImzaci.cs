namespace tr.com.welvirex.eimza.api.xmlimza
{
    /// <summary>
    /// Xml imzacı: the new XML signer under the name XmlImza.SeriImzaEkle takes; its API is that of
    /// XmlImzaciSarilmis.
    /// </summary>
    public class XmlImzaci : XmlImzaciSarilmis
    {
        public XmlImzaci(XmlImzalamaParametreleri parametreler)
            : base(parametreler)
        {
        }
    }
}
