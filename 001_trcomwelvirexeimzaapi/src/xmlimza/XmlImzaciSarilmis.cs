using System;
using System.Xml;
using ZalneRio;

namespace tr.com.welvirex.eimza.api.xmlimza
{
    /// <summary>
    /// A thin wrapper that picks an enveloped XML signer by signing method and forwards document,
    /// node and signing calls to it.
    /// </summary>
    public class XmlImzaciSarilmis
    {
        XmlImzalamaParametreleri parametreler = null;
        CalvoTec.XmlSigning.Api.XmlSignerEnveloped xmlSigner = null;
        private XmlElement signatureNode;

        public XmlImzaciSarilmis(XmlImzalamaParametreleri parametreler)
        {
            this.parametreler = parametreler;
            this.xmlSigner = GetSigner(parametreler.ImzaYontemi);
        }

        /// <summary>
        /// The argument is not read; the method checks the field set just before it is called in
        /// the constructor.
        /// </summary>
        private CalvoTec.XmlSigning.Api.XmlSignerEnveloped GetSigner(araclar.XmlImzaYontemi imzaYontemi)
        {
            if (parametreler.ImzaYontemi == araclar.XmlImzaYontemi.AkilliKart)
            {
                // Only smart-card signing is supported; every other method throws when the object
                // is constructed, so no instance exists without a usable signer.
                return new CalvoTec.XmlSigning.Api.XmlDeviceSignerEnveloped();
            }
            else if (parametreler.ImzaYontemi == araclar.XmlImzaYontemi.Mobil)
            {
                throw new System.NotImplementedException("Mobile Signing Not Supported On This Level");
            }
            else if (parametreler.ImzaYontemi == araclar.XmlImzaYontemi.SertifikaDeposu)
            {
                throw new System.NotImplementedException("Certificate Store Signing Not Implemened Yet");
            }
            else
            {
                throw new System.NotImplementedException("Unsupported Sign Method");
            }
        }

        /// <summary>
        /// İmzalama işlemini yapar
        /// </summary>
        public void Imzala()
        {
            // The signed node is kept so that ImzaliDosyayiAl can return its document.
            this.signatureNode = xmlSigner.Sign(this.parametreler.Parameters);
        }

        /// <summary>
        /// İmzalı dosyayı alır
        /// </summary>
        public XmlDocument ImzaliDosyayiAl()
        {
            // Returns null until Imzala has completed successfully.
            if (this.signatureNode == null)
            {
                return null;
            }

            return this.signatureNode.OwnerDocument;
        }

        /// <summary>
        /// İmzalanacak verinin bulunduğu düğümü belirler
        /// </summary>
        /// <param name="dugumAdi">Düğüm Adı</param>
        public void ImzaDugumuBelirle(string dugumAdi)
        {
            // The empty strings passed for namespace and identifier mean those fields are not
            // given.
            ImzaDugumuBelirle(dugumAdi, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// İmzalanacak verinin bulunduğu düğümü belirler
        /// </summary>
        /// <param name="dugumAdi">Düğüm Adı</param>
        /// <param name="dugumAlanAdi">Düğüm Alan Adı</param>
        public void ImzaDugumuBelirle(string dugumAdi, string dugumAlanAdi)
        {
            ImzaDugumuBelirle(dugumAdi, dugumAlanAdi, string.Empty, string.Empty);
        }

        /// <summary>
        /// İmzalanacak verinin bulunduğu düğümü belirler
        /// </summary>
        /// <param name="dugumAdi">Düğüm Adı</param>
        /// <param name="dugumAlanAdi">Düğüm Alan Adı</param>
        /// <param name="idDegeri">İd Değeri</param>
        public void ImzaDugumuBelirle(string dugumAdi, string dugumAlanAdi, string idDegeri)
        {
            ImzaDugumuBelirle(dugumAdi, dugumAlanAdi, idDegeri, string.Empty);
        }

        /// <summary>
        /// İmzalanacak verinin bulunduğu düğümü belirler
        /// </summary>
        /// <param name="dugumAdi">Düğüm Adı</param>
        /// <param name="dugumAlanAdi">Düğüm Alan Adı</param>
        /// <param name="idDegeri">İd Değeri</param>
        /// <param name="idAlanAdi">İd Alan Adı</param>
        public void ImzaDugumuBelirle(string dugumAdi, string dugumAlanAdi, string idDegeri, string idAlanAdi)
        {
            xmlSigner.SetSignatureHolderElement(new CalvoTec.XmlSigning.Api.XmlNodeInfo() { Name = dugumAdi, Namespace = dugumAlanAdi, IdValue = idDegeri, IdNamespace = idAlanAdi });
        }

        /// <summary>
        /// İmzanın düğümünü değiştirir
        /// </summary>
        /// <param name="imzaDugumu"></param>
        public void ImzaDugumuBelirle(System.Xml.XmlElement imzaDugumu)
        {
            // Unlike the name-based overloads, this sets the holder element directly, which lets
            // the signature be placed inside an existing element such as a counter-signature
            // container.
            this.xmlSigner.SignatureHolderElement = imzaDugumu;
        }

        /// <summary>
        /// İmzalanacak bilgiyi içeren düğümü belirlemek için gereken bilgileri ekleaycak fonksiyonu eklendi
        /// </summary>
        /// <param name="dugumAdi"></param>
        /// <param name="donusumAlgoritmalari"></param>
        public void ImzalanacakDugumBilgisiEkle(string dugumAdi, params System.Security.Cryptography.Xml.Transform[] donusumAlgoritmalari)
        {
            // Each call adds one more node to be signed; transforms are applied in the order
            // given.
            xmlSigner.AddTbsNode(dugumAdi, string.Empty, string.Empty, string.Empty, donusumAlgoritmalari);
        }

        /// <summary>
        /// İmzalanacak bilgiyi içeren düğümü belirlemek için gereken bilgileri ekleaycak fonksiyonu eklendi
        /// </summary>
        /// <param name="dugumAdi"></param>
        /// <param name="dugumAlanAdi"></param>
        /// <param name="donusumAlgoritmalari"></param>
        public void ImzalanacakDugumBilgisiEkle(string dugumAdi, string dugumAlanAdi, params System.Security.Cryptography.Xml.Transform[] donusumAlgoritmalari)
        {
            xmlSigner.AddTbsNode(dugumAdi, dugumAlanAdi, string.Empty, string.Empty, donusumAlgoritmalari);
        }

        /// <summary>
        /// İmzalanacak bilgiyi içeren düğümü belirlemek için gereken bilgileri ekleaycak fonksiyonu eklendi
        /// </summary>
        /// <param name="dugumAdi"></param>
        /// <param name="dugumAlanAdi"></param>
        /// <param name="idDegeri"></param>
        /// <param name="donusumAlgoritmalari"></param>
        public void ImzalanacakDugumBilgisiEkle(string dugumAdi, string dugumAlanAdi, string idDegeri, params System.Security.Cryptography.Xml.Transform[] donusumAlgoritmalari)
        {
            xmlSigner.AddTbsNode(dugumAdi, dugumAlanAdi, idDegeri, string.Empty, donusumAlgoritmalari);
        }

        /// <summary>
        /// İmzalanacak bilgiyi içeren düğümü belirlemek için gereken bilgileri ekleaycak fonksiyonu eklendi
        /// </summary>
        /// <param name="dugumAdi"></param>
        /// <param name="dugumAlanAdi"></param>
        /// <param name="idDegeri"></param>
        /// <param name="idAlanAdi"></param>
        /// <param name="donusumAlgoritmalari"></param>
        public void ImzalanacakDugumBilgisiEkle(string dugumAdi, string dugumAlanAdi, string idDegeri, string idAlanAdi, params System.Security.Cryptography.Xml.Transform[] donusumAlgoritmalari)
        {
            xmlSigner.AddTbsNode(dugumAdi, dugumAlanAdi, idDegeri, idAlanAdi, donusumAlgoritmalari);
        }

        /// <summary>
        /// İmzalanacak dosyayı belirler
        /// <param name="dosyaYolu">Dosyanın tam yolunu</param>
        /// </summary>
        public void DokumanEkle(string dosyaYolu)
        {
            // The file is embedded in the signature by default.
            this.xmlSigner.AddDocument(dosyaYolu, true);
        }

        /// <summary>
        /// İmzalanacak dosyayı belirler ve imzanın içerisine koyup koymayacağını belirler
        /// </summary>
        /// <param name="dosyaYolu">Dosyanın tam yolunu</param>
        /// <param name="imzayaGom">İmzanın içinde gömülü gitsin mi</param>
        public void DokumanEkle(string dosyaYolu, bool imzayaGom)
        {
            this.xmlSigner.AddDocument(dosyaYolu, imzayaGom);
        }

        /// <summary>
        /// İmzalanacak dosyayı belirler ve imzanın içerisine koyup koymayacağını belirler
        /// </summary>
        /// <param name="veri">İmzalanacak veri</param>
        /// <param name="imzayaGom">İmzanın içinde gömülü gitsin mi</param>
        public void DokumanEkle(byte[] veri, bool imzayaGom, string referansAdi)
        {
            this.xmlSigner.AddDocument(veri, imzayaGom, referansAdi);
        }

        /// <summary>
        /// Dökümanı belirler
        /// <param name="xmlDoc">Xml Dökümanı</param>
        /// </summary>
        public void DokumanBelirle(System.Xml.XmlDocument xmlDoc)
        {
            this.xmlSigner.SetDocument(xmlDoc);
        }

        /// <summary>
        /// İmzanın Id değerini bulur
        /// </summary>
        public string ImzaIdAl()
        {
            return xmlSigner.GetSignatureId();
        }
    }
}
