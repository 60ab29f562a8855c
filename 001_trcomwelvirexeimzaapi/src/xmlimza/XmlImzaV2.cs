/*
 * Wraps one signature manager object from the CalvoTec library and exposes its certificate,
 * signature value, signing time and enveloped status. It also offers operations that change that
 * signature in place: XLong upgrades, archive timestamps and counter-signing. ImzalariAl wraps a
 * document's signatures, and SeriImzalar wraps a signature's counter-signatures. Each timestamp
 * operation runs a license check and then builds a TsHandler through createTsHandler. SeriImzaEkle
 * ensures the SignatureValue carries an id and registers it as the node to sign. It then builds
 * the XAdES unsigned-property containers and signs into a new CounterSignature element of the same
 * document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZalneRio;

namespace tr.com.welvirex.eimza.api.xmlimza
{
    public class XmlImzaV2
    {

        /// <summary>
        /// This is the only state. Every property reads through it on each access, and nothing is
        /// cached.
        /// </summary>
        CalvoTec.XmlSigning.Api.XmlArchiveManager signatureHolder;

        /// <summary>
        /// Xml imza nesnesi
        /// </summary>
        /// <param name="signature">Imza</param>
        private XmlImzaV2(CalvoTec.XmlSigning.Api.XmlArchiveManager signature)
        {
            signatureHolder = signature;
        }

        /// <summary>
        /// İmzacının sertifikasını döndürür
        /// </summary>
        public Sertifika ImzaciSertifika
        {
            get
            {
                // A new Sertifika is built from the raw certificate bytes on every read.
                return new Sertifika(signatureHolder.SigCertInfo.RawData);
            }
            // The empty private setter discards assignments, so the value always comes from
            // signatureHolder.
            private set { }
        }

        public bool IsEnveloped
        {
            get
            {
                // Elements are compared by reference. A signature that is itself the document root
                // counts as not enveloped; any other placement counts as enveloped.
                return !signatureHolder.SignatureElement.Equals(signatureHolder.SignatureElement.OwnerDocument.DocumentElement);
            }
        }

        public XmlElement ImzaNodunuAl()
        {
            return signatureHolder.SignatureElement;
        }

        /// <summary>
        /// İmzanın değeri
        /// </summary>
        public byte[] ImzaDegeri
        {
            get
            {
                return signatureHolder.SignatureValue;
            }
            private set { }
        }

        /// <summary>
        /// İmzalama zamanı
        /// </summary>
        public DateTime ImzalamaZamani
        {
            get
            {
                return signatureHolder.SigningTime;
            }
            private set { }
        }

        /// <summary>
        /// Veriyi içeren xml dosyasındaki imzaları alır
        /// </summary>
        /// <param name="doc">Xml Dosyası</param>
        /// <returns></returns>
        public static List<XmlImzaV2> ImzalariAl(XmlDocument doc)
        {
            List<XmlImzaV2> imzalar = new List<XmlImzaV2>();
           
            // One wrapper is made per object that GetSignatures returns, so a document without
            // signatures yields an empty list.
            foreach (CalvoTec.XmlSigning.Api.XmlArchiveManager signature in CalvoTec.XmlSigning.Api.XmlArchiveManager.GetSignatures(doc))
            {
                imzalar.Add(new XmlImzaV2(signature));
            }

            return imzalar;
        }

        public araclar.KontrolBilgisi GecerliliginiKontrolEt()
        {
            // Validation uses a new VerificationProvider and the default API settings, not
            // settings from the caller.
            return new araclar.KontrolBilgisi(signatureHolder.Validate(new ZalveRia.VerificationProvider(), araclar.ApiAyarlari.VarsayilanAyarlar.Config));
        }


        /// <summary>
        /// İmzayı XLONG tipine çevirir
        /// </summary>
        /// <param name="zdp">Zaman Damgası Parametreleri</param>
        public void XLongTipineCevir(ZamanDamgasiParametreleri zdp)
        {
            // The three archive operations check the Arsivleme license, while SeriImzaEkle checks
            // Imzalama instead.
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            // createTsHandler runs per call, so each operation gets its own request sender and
            // handler.
            signatureHolder.XadeXLong(createTsHandler(zdp));
        }

        /// <summary>
        /// İmzayı XLONGType1 tipine çevirir
        /// </summary>
        /// <param name="zdp">Zaman Damgası Parametreleri</param>
        public void XLongType1TipineCevir(ZamanDamgasiParametreleri zdp)
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            signatureHolder.XadeXLongT1(createTsHandler(zdp));
        }

        /// <summary>
        /// İmzaya Arşiv Zaman Damgası Ekler
        /// </summary>
        /// <param name="zdp">Zaman Damgası Parametreleri</param>
        public void ArsivZamanDamgasiEkle(ZamanDamgasiParametreleri zdp)
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            signatureHolder.AddArchiveTimeStamp(createTsHandler(zdp));
        }

        /// <summary>
        /// Seri im ekleme işlemini gerçekleştirir
        /// </summary>
        /// <param name="xip">Xml İmzalama Parametreleri</param>
        public void SeriImzaEkle(XmlImzalamaParametreleri xip)
        {
            Lisans.LisansKontroluYap(LisansTipi.Imzalama);

            var signatureNode = this.signatureHolder.SignatureElement;
            
            var nm = new XmlNamespaceManager(signatureNode.OwnerDocument.NameTable);

            nm.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nm.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

            XmlImzaciSarilmis imzaci = new XmlImzaciSarilmis(xip);
            
            // The counter-signature is created in the same document as the signature being
            // countersigned.
            imzaci.DokumanBelirle(signatureNode.OwnerDocument);

            // Precondition: the signature must have a direct ds:SignatureValue child, or the
            // attribute lookups below have nothing to read.
            XmlNode signatureValue = signatureNode.SelectSingleNode("./ds:SignatureValue", nm);

            // The attribute spellings ID, Id and id are tried in that order, and the first one
            // present is the reference target. These branches pass an empty id namespace and no
            // transforms.
            if (signatureValue.Attributes["ID"] != null)
            {
                imzaci.ImzalanacakDugumBilgisiEkle("SignatureValue", "http://www.w3.org/2000/09/xmldsig#", signatureValue.Attributes["ID"].Value, "");
            }
            else if (signatureValue.Attributes["Id"] != null)
            {
                imzaci.ImzalanacakDugumBilgisiEkle("SignatureValue", "http://www.w3.org/2000/09/xmldsig#", signatureValue.Attributes["Id"].Value, "");
            }
            else if (signatureValue.Attributes["id"] != null)
            {
                imzaci.ImzalanacakDugumBilgisiEkle("SignatureValue", "http://www.w3.org/2000/09/xmldsig#", signatureValue.Attributes["id"].Value, "");
            }
            else
            {
                // When no id exists, an Id attribute such as SigVal_ followed by a new GUID string
                // is added. This changes the document before signing.
                XmlAttribute attr = this.signatureHolder.SignatureElement.OwnerDocument.CreateAttribute("Id");
                attr.Value = "SigVal_" + Guid.NewGuid().ToString();
                signatureValue.Attributes.Append(attr);

                // Only this branch adds the enveloped-signature transform to the reference.
                imzaci.ImzalanacakDugumBilgisiEkle("SignatureValue", "http://www.w3.org/2000/09/xmldsig#", attr.Value,
                    new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform());
            }

            // The path
            // Object/QualifyingProperties/UnsignedProperties/UnsignedSignatureProperties
            // is reused where it exists and created where it does not, so repeated counter-signing
            // adds no duplicate containers.
            var e_Object = selectOrAppendElement(signatureNode, "Object", "http://www.w3.org/2000/09/xmldsig#");
            var e_QualifyingProperties = selectOrAppendElement(e_Object, "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
            var e_XadesUnsignedProperties = selectOrAppendElement(e_QualifyingProperties, "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
            var e_UnsignedSignatureProperties = selectOrAppendElement(e_XadesUnsignedProperties, "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
            // Each counter-signature gets its own new CounterSignature container.
            var e_CounterSignature = signatureNode.OwnerDocument.CreateElement("CounterSignature", "http://uri.etsi.org/01903/v1.3.2#");
            e_UnsignedSignatureProperties.AppendChild(e_CounterSignature);
           
            // The new CounterSignature element becomes the place where the signer puts its output.
            imzaci.ImzaDugumuBelirle(e_CounterSignature);
            // Signing comes last, because it uses the document, the reference and the holder set
            // above.
            imzaci.Imzala();

        }

        /// <summary>
        /// Seri imzaları alır
        /// </summary>
        public List<XmlImzaV2> SeriImzalar
        {
            get
            {
                // A new list of new wrappers is built on every read.
                var signatures = this.signatureHolder.CounterSignatures;
                List<XmlImzaV2> res = new List<XmlImzaV2>();
                foreach (CalvoTec.XmlSigning.Api.XmlArchiveManager holder in signatures)
                {
                    res.Add(new XmlImzaV2(holder));
                }

                return res;
            }
        }

        protected internal CalvoTec.TimeStamping.TsHandler createTsHandler(ZamanDamgasiParametreleri parametreler)
        {
            // One sender carries the configuration, URL and credentials, and is shared by
            // whichever handler is chosen below.
            CalvoTec.TimeStamping.TimeStampRequestSender requestSender = new CalvoTec.TimeStamping.TimeStampRequestSender();
			requestSender.Config = parametreler.Ayarlar.Config;
            requestSender.Url = parametreler.SunucuAdresi;
            requestSender.UserName = parametreler.KullaniciAdi;
            requestSender.Password = parametreler.Parola;

            CalvoTec.TimeStamping.TsHandler tsHandler = null;

            // With the ESHS method the handler depends on the provider; any other method uses
            // WelvirexTsHandler.
            if (parametreler.Ayarlar.ZamandamgasiYontemi == araclar.ZamandamgasiYontemi.ESHS)
            {
                if (parametreler.ESHS == ZamanDamgasiSaglayici.KamuSM)
                {
                    tsHandler = new CalvoTec.TimeStamping.Kamusm.KamuSMTsHandler(requestSender);
                }
                else if (parametreler.ESHS == ZamanDamgasiSaglayici.KamuSMv2)
                {
                    try
                    {
                        // For KamuSMv2 the digest algorithm is raised to the configured default
                        // when that default compares greater. This writes into the caller's
                        // parametreler and is the value used for the digestor below. Any exception
                        // here is swallowed, and the existing algorithm is kept.
                        if (parametreler.Ayarlar.VarsayilanZamanDamgasiOzetTipi > parametreler.OzetAlgoritmasi)
                        {
                            parametreler.OzetAlgoritmasi = parametreler.Ayarlar.VarsayilanZamanDamgasiOzetTipi;
                        }
                    }
                    catch
                    {

                    }
                    tsHandler = new CalvoTec.TimeStamping.KamusmV2.KamuSMTsHandler(requestSender);
                }
                else
                {
                    if (parametreler.ESHS == ZamanDamgasiSaglayici.Diger)
                    {
                        // Only the Diger provider requires authorization; other providers use the
                        // plain handler as configured.
                        requestSender.RequireAuthorization = true;
                    }

                    tsHandler = new CalvoTec.TimeStamping.TsHandler(requestSender);
                }
            }
            else
            {
                tsHandler = new CalvoTec.TimeStamping.WelvirexTsHandler(requestSender);
            }

            // The digestor is set after the branch, so every handler type receives it.
            tsHandler.Digestor = araclar.Ozet.CreateDigestor(parametreler.OzetAlgoritmasi);

            return tsHandler;
        }
        /// <summary>
        /// Returns the first direct child with this local name in the namespace, or appends a new
        /// empty one at the end of parent. The local "ns" prefix makes the match independent of the
        /// document's own prefixes.
        /// </summary>
        private XmlElement selectOrAppendElement(XmlElement parent, string name, string _namespace)
        {

            var nm = new XmlNamespaceManager(parent.OwnerDocument.NameTable);
            nm.AddNamespace("ns", _namespace);
            XmlElement el = parent.SelectSingleNode("./ns:" + name, nm) as XmlElement;

            if (el == null)
            {
                el = parent.OwnerDocument.CreateElement(name, _namespace);
                parent.AppendChild(el);
            }

            return el;
        }
    }
}
