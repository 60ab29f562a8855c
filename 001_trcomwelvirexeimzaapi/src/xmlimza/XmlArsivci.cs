/*
 * Wraps a parsed XAdES ds:Signature element so callers can read its value, signer certificate,
 * timestamps and signing time, add a counter-signature or signature timestamp, and validate it. It
 * also upgrades such signatures to long-term or archive forms through XmlArchiveHelper. XmlImza
 * objects come only from FromSignatureNode, which reads these values once and recurses into nested
 * counter-signatures. Each instance keeps a reference to its element, so every edit lands in the
 * caller's document. XmlArsivci reads the signature type from the XML before each step, because an
 * earlier step can change it. Validation builds a nested result tree and stops at the first
 * failing stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api.xmlimza
{
    /// <summary>
    /// Checks licences and signature types before each archiving step, then hands the actual XML
    /// work to a fresh XmlArchiveHelper.
    /// </summary>
    public class XmlArsivci
    {
        /// <summary>
        /// Creating the archiver needs both licences. The XML-signature licence is checked before
        /// the archiving licence.
        /// </summary>
        public XmlArsivci()
        {
            // xmlarşivle Lisansı Kontrol et
            Lisans.LisansKontroluYap(LisansTipi.XmlImza);
			// Arşivleme Lisansı Kontrol et
			Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
        }

        /// <summary>
        /// Verilen XAdES-A, XAdES-XL, XAdES-XL Type 1, XAdES-XL Type 2 imzası üzerine Arşiv Zaman Damgası 
        /// ekler. 
        /// </summary>
        /// <param name="imza">Üzerine Arşiv Zaman Damgası eklenecek olan imza</param>
        /// <param name="parametreler">Zaman damgası parametreleri. Hangi formatta bir damga alınacağı, üretilecek 
        /// damganın Canonical XML de yapılacak zaman damgası işlemlerinin Canonical XML'de olup olmayacağı parametre
        /// üzerinden belirlenir
        /// </param>
        public void ArsivZamanDamgasiEkle( XmlImza imza, ZamanDamgasiParametreleri parametreler )
        {
            // The archiving licence is checked again on every call, not only in the constructor.
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);

            // Only the four long-term and archive types pass this check. BES, EST and undefined
            // signatures throw here, before any helper work starts. ImzaTipi is read again from
            // the XML on each access, so the check sees the element's current state.
            if (imza.ImzaTipi != ImzaTipi.ESXLONG && imza.ImzaTipi != ImzaTipi.ESXLONGTYPE1 && imza.ImzaTipi != ImzaTipi.ESXLONGTYPE2 && imza.ImzaTipi != ImzaTipi.ESA)
                throw new Exception("Arşiv Zaman Damgası için sadece XadesXL, XadesXL Type 1, XadesXL Type 2 ya da XadesA imza tipi kabul edilir");

            // A new helper is created for each call, so no state carries over between calls on the
            // same archiver.
            XmlArchiveHelper helper = new XmlArchiveHelper();
            helper.ArsivZamanDamgasiEkle( imza , parametreler );
        }

        /// <summary>
        /// Verilen XAdES-T veya XAdES-C imzasını XAdES-XL Type1 imzasına çevirir.
        /// </summary>
        /// <param name="imza">Çevrilecek olan imza</param>
        public void XadeXLongT1(XmlImza imza, ZamanDamgasiParametreleri parametreler)
        {
            // The archiving licence is checked again for each call.
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            // An undefined type is rejected first, with its own message, before the BES upgrade is
            // tried.
            if (imza.ImzaTipi == ImzaTipi.TANIMSIZ)
                throw new Exception("Bilinmeyen imza tipi");

            // A BES signature first receives a signature timestamp, written into the XML in place.
            // Because ImzaTipi is re-derived from the element, the check below then sees the type
            // the element now has. Any other starting type skips this step.
            if(imza.ImzaTipi == ImzaTipi.BES)
            {
                imza.ZamandamgasiEkle(parametreler );
            }
            // After the optional upgrade, only EST continues. A signature that started as anything
            // other than BES or EST throws at this point.
            if (imza.ImzaTipi != ImzaTipi.EST)
                throw new Exception("Sadece Xades ya da Xades-T formatlı imzalar kabul edilir");

            XmlArchiveHelper helper = new XmlArchiveHelper();
            // The signature is converted to the long form first. Timestamps are added afterwards,
            // so they are computed over the converted structure.
            helper.XadesTToXadesXL(imza);
            // The Type 1 path adds one timestamp covering both the signature and its references.
            helper.ImzaVeReferansZamanDamgasiEkle(imza, parametreler);
        }

        /// <summary>
        /// Verilen XAdES-T veya XAdES-C imzasını XAdES-XL Type2 imzasına çevirir.
        /// </summary>
        /// <param name="imza">Çevrilecek olan imza</param>
        public void XadeXLongT2(XmlImza imza, ZamanDamgasiParametreleri parametreler)
        {
            // Same checks as XadeXLongT1. Only the final helper call differs.
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            if (imza.ImzaTipi == ImzaTipi.TANIMSIZ)
                throw new Exception("Bilinmeyen imza tipi");

            // Same upgrade as in XadeXLongT1: the timestamp is written in place, so the type check
            // below sees EST.
            if (imza.ImzaTipi == ImzaTipi.BES)
            {
                imza.ZamandamgasiEkle(parametreler);
            }
            // Only EST signatures reach the conversion, whether they started as EST or were just
            // upgraded from BES.
            if (imza.ImzaTipi != ImzaTipi.EST)
                throw new Exception("Sadece Xades ya da Xades-T formatlı imzalar kabul edilir");

            XmlArchiveHelper helper = new XmlArchiveHelper();
            helper.XadesTToXadesXL(imza);
            // The Type 2 path adds a timestamp over the references only, not the
            // signature-and-reference timestamp that Type 1 adds.
            helper.ReferansZamanDamgasiEkle(imza, parametreler);
        }
    }

    /// <summary>
    /// Xml İmzalama ve doğrulama işlemleri sonucu dönen tüm imza bigileri ve imzalı xml doökümanı üzerinde
    /// geçerli imza işlemlerine olanak sağlayan sınıftır.
    /// 
    /// Signature elemanından oluşan bir dökümanın üzerine eklenen zaman damgaları artık eklenmiş olan
    /// imzanın değiştirilememesine neden olamaz. Aksine diğer zaman damgalarından farklı olarak
    /// Xml imza üzerine eklenen zaman damgaları imzanın değiştirilmediğini garanti eder. Bu nedenle
    /// XadesT elde etmek için Verilen Signature elemanı üzerine başka bir imza eklenebilir, imza
    /// damgalanabilir.
    /// </summary>
    public sealed class XmlImza
    {
        /// <summary>
        /// The constructor is private, so FromSignatureNode is the only way to get an instance. The
        /// XML-signature licence is checked every time one is built.
        /// </summary>
        private XmlImza()
        {
            Lisans.LisansKontroluYap(LisansTipi.XmlImza);
        }

        /// <summary>
        /// The live ds:Signature element inside its owner document. SeriImzaEkle and
        /// ZamandamgasiEkle modify this element directly.
        /// </summary>
        internal System.Xml.XmlElement XmlElement { get; private set; }

        public byte[] ImzaDegeri { get; internal set; }
        public Sertifika ImzaciSertifika { get; internal set; }
        /// <summary>
        /// Filled only by FromSignatureNode. It stays null when no SignatureTimeStamp exists, and
        /// ZamandamgasiEkle does not update it.
        /// </summary>
        public ZamanDamgasi[] ImzaZamandamgalari { get; internal set; }
        /// <summary>
        /// Set to the earliest signature timestamp date if any exist. Otherwise it is the
        /// SigningTime signed property, or the local time at parsing when that is absent too.
        /// </summary>
        public System.DateTime ImzalamaZamani{ get; internal set; }
        /// <summary>
        /// Set by initCounterSignatures from CounterSignature/ds:Signature children. It stays null
        /// when there are none.
        /// </summary>
        public XmlImza[] SeriImzalar { get; private set; }

        /// <summary>
        /// A new XmlSignatureInfo is built over the element on every read, and its SignatureType is
        /// cast straight to ImzaTipi. The two enumerations must therefore line up value for value.
        /// </summary>
        public ImzaTipi ImzaTipi { get { return (ImzaTipi)new ZalneRio.XmlSignatureInfo(XmlElement).SignatureType; } }        

        /// <summary>
        /// Verilen bir imza için seri imza ekler
        /// </summary>
        /// <param name="imzaci">Seri imza yapacak olan İmzacı</param>
        public void SeriImzaEkle( tr.com.welvirex.eimza.api.xmlimza.XmlImzaci imzaci )
        {
            // The ds and xades prefixes are bound for the XPath queries here and for the
            // initCounterSignatures refresh at the end.
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager( this.XmlElement.OwnerDocument.NameTable );
            nsmgr.AddNamespace( "ds", "http://www.w3.org/2000/09/xmldsig#" );
            nsmgr.AddNamespace( "xades", "http://uri.etsi.org/01903/v1.3.2#" );

            // The counter-signature references the parent's SignatureValue by id. ID, Id and id
            // are tried in that order, and the first one found is used. If there is no
            // SignatureValue child, sigValue is null and the attribute lookup throws.
            System.Xml.XmlNode sigValue = this.XmlElement.SelectSingleNode( "./ds:SignatureValue" , nsmgr );
            if (sigValue.Attributes[ "ID" ] != null)
            {
                // The reference targets the existing SignatureValue and uses inclusive
                // canonicalization with comments.
                imzaci.ImzalanacakDugumBilgisiEkle( "SignatureValue" , "http://www.w3.org/2000/09/xmldsig#" , sigValue.Attributes[ "ID" ].Value , "http://www.w3.org/2000/09/xmldsig#" , new System.Security.Cryptography.Xml.Transform[] { new System.Security.Cryptography.Xml.XmlDsigC14NWithCommentsTransform() } );
            }
            else if (sigValue.Attributes[ "Id" ] != null)
            {
                imzaci.ImzalanacakDugumBilgisiEkle( "SignatureValue" , "http://www.w3.org/2000/09/xmldsig#" , sigValue.Attributes[ "Id" ].Value , "http://www.w3.org/2000/09/xmldsig#" , new System.Security.Cryptography.Xml.Transform[] { new System.Security.Cryptography.Xml.XmlDsigC14NWithCommentsTransform() } );
            }
            else if (sigValue.Attributes[ "id" ] != null)
            {
                imzaci.ImzalanacakDugumBilgisiEkle( "SignatureValue" , "http://www.w3.org/2000/09/xmldsig#" , sigValue.Attributes[ "id" ].Value , "http://www.w3.org/2000/09/xmldsig#" , new System.Security.Cryptography.Xml.Transform[] { new System.Security.Cryptography.Xml.XmlDsigC14NWithCommentsTransform() } );
            }
            else
            {
                // Signature elemanı üzerinde imzalama yapmaya calısıyor olabiliriz. Bunu algılamalı ve
                // uygun hata mesajı vermeli. Signature elemanı id almayı desteklemiyor.
                //
                // Bunun için Signature noduna id ekleme ve idleme yapıyoruz
                System.Xml.XmlAttribute id = this.XmlElement.OwnerDocument.CreateAttribute( "Id" );
                // With no id present, an Id of "SigVal_" plus a new GUID is added to
                // SignatureValue so it can be referenced. This edits the caller's document. The
                // attribute sits outside SignedInfo, which is the part the parent signature's
                // value is computed over.
                id.Value = "SigVal_" + System.Guid.NewGuid().ToString();
                sigValue.Attributes.Append( id );
                imzaci.ImzalanacakDugumBilgisiEkle( "SignatureValue" , "http://www.w3.org/2000/09/xmldsig#" , id.Value , "http://www.w3.org/2000/09/xmldsig#" , new System.Security.Cryptography.Xml.Transform[] { new System.Security.Cryptography.Xml.XmlDsigC14NWithCommentsTransform() } );
            }

            // Reuses or creates each level of the unsigned-properties path. selectOrAppendElement
            // takes the first ds:Object child even if it has no QualifyingProperties, unlike
            // ZamandamgasiEkle, which looks for one first.
            System.Xml.XmlElement objNode = this.selectOrAppendElement( this.XmlElement , "Object" , "http://www.w3.org/2000/09/xmldsig#" );
            System.Xml.XmlElement qualProp = this.selectOrAppendElement( objNode , "QualifyingProperties" , "http://uri.etsi.org/01903/v1.3.2#" );
            System.Xml.XmlElement unsignedProp = this.selectOrAppendElement( qualProp , "UnsignedProperties" , "http://uri.etsi.org/01903/v1.3.2#" );
            System.Xml.XmlElement unsignedSigProp = this.selectOrAppendElement( unsignedProp , "UnsignedSignatureProperties" , "http://uri.etsi.org/01903/v1.3.2#" );
            // A new CounterSignature element is created on every call, so repeated calls add
            // siblings rather than replacing an earlier counter-signature.
            System.Xml.XmlElement counterSig = this.XmlElement.OwnerDocument.CreateElement( "CounterSignature" , "http://uri.etsi.org/01903/v1.3.2#" );
            unsignedSigProp.AppendChild( counterSig );            

            // The container must be in the document before signing, so the signer can place its
            // ds:Signature inside it. The order is: add the reference, choose the node, then sign.
            imzaci.ImzaDugumuBelirle( counterSig );
            imzaci.Imzala();
            // Counter-signatures are re-parsed from the XML so SeriImzalar includes the one just
            // added.
            this.initCounterSignatures( nsmgr );
        }

        /// <summary>
        /// Verilen parametreler doğrultusunda imza bilgileri üzerine bir zamandamgası ekler
        /// </summary>
        /// <param name="zdp"></param>
        public void ZamandamgasiEkle( ZamanDamgasiParametreleri zdp )
        {
            // Zamandamgası için uygun ruhsat mı?
            Lisans.LisansKontroluYap( LisansTipi.ZamanDamgasi );
            // Both the timestamp licence and the XML-signature licence are checked before the
            // timestamp service is contacted.
            Lisans.LisansKontroluYap(LisansTipi.XmlImza);

            // The timestamp is taken over the canonical bytes of SignatureValue. These are the
            // same bytes FromSignatureNode later pairs with each token. Only a validity type of 1
            // is accepted; any other value throws with the service's description.
            ZamanDamgasiSonucu zds = ZamanDamgaci.ZamanDamgasiEkle( this.getSignatureValueNodeAsByteArray() , zdp );
            if ((int)zds.Sonuc.GecerlilikTipi != 1)
                throw new Exception( zds.Sonuc.Aciklama );

            // Find the Object Node where the timestamp should exist                                                                                                                                           
            System.Xml.XmlElement objNode = this.findObjectNode( this.XmlElement );

            // Object Node Yoksa Yeni Bir Tane Oluştur
            if (objNode == null)
                objNode = this.selectOrAppendElement( this.XmlElement , "Object" , "http://www.w3.org/2000/09/xmldsig#" );

            // The Object that already holds QualifyingProperties is preferred. The first
            // ds:Object, or a new one, is used only when none has it.
            System.Xml.XmlElement qualProp = this.selectOrAppendElement( objNode , "QualifyingProperties" , "http://uri.etsi.org/01903/v1.3.2#" );
            System.Xml.XmlElement unsignedProp = this.selectOrAppendElement( qualProp , "UnsignedProperties" , "http://uri.etsi.org/01903/v1.3.2#" );
            System.Xml.XmlElement unsignedSigProp = this.selectOrAppendElement( unsignedProp , "UnsignedSignatureProperties" , "http://uri.etsi.org/01903/v1.3.2#" );
            // If a SignatureTimeStamp already exists, it is returned and filled again instead of a
            // new sibling being created.
            System.Xml.XmlElement sigTSValueNode = this.selectOrAppendElement( unsignedSigProp , "SignatureTimeStamp" , "http://uri.etsi.org/01903/v1.3.2#" );
            System.Xml.XmlAttribute sigTSAttr = sigTSValueNode.OwnerDocument.CreateAttribute( "Id" );
            // The Id is "SignatureTimeStamp-Id" followed directly by a GUID, with no separator.
            sigTSAttr.Value = "SignatureTimeStamp-Id" + System.Guid.NewGuid().ToString();
            sigTSValueNode.Attributes.Append( sigTSAttr );


            // Inclusive canonicalization without comments matches the XmlDsigC14NTransform in
            // getSignatureValueNodeAsByteArray, so a verifier can rebuild the exact bytes that
            // were timestamped.
            System.Xml.XmlElement ccMtdNode = this.selectOrAppendElement( sigTSValueNode , "CanonicalizationMethod" , "http://www.w3.org/2000/09/xmldsig#" );
            System.Xml.XmlAttribute ccMtdAttr = ccMtdNode.OwnerDocument.CreateAttribute( "Algorithm" );
            ccMtdAttr.Value = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
            ccMtdNode.Attributes.Append( ccMtdAttr );

            // The token is stored as base64 text. CanonicalizationMethod carries only an
            // attribute, so the SignatureTimeStamp's InnerText, which FromSignatureNode decodes,
            // equals this text.
            System.Xml.XmlNode eTSNode = this.XmlElement.OwnerDocument.CreateElement( "EncapsulatedTimeStamp" , "http://uri.etsi.org/01903/v1.3.2#" );
            eTSNode.InnerText = Convert.ToBase64String( zds.ZamanDamgasi.Veri );
            sigTSValueNode.AppendChild( eTSNode );
        }

        /// <summary>
        /// Yapılmış olan imzanın geçerliliğini kontrol eder.
        /// </summary>
        /// <param name="idAlanAdlari">id biliniyorsa farklı id ile referanslanmış alanların namespaceleri
        /// iştahetilmelidir.
        /// Eger ds:Signature altında wsse:SecurityTokenReference varsa ve bu da imzalıysa 
        /// "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" 
        /// isim alanı işaretlenmelidir.</param>
        /// <returns></returns>
        public KontrolBilgisi GecerliliginiKontrolEt(params string[] idAlanAdlari)
        {
            // By default, counter-signatures are validated and the SigningCertificate property
            // check is off.
            return GecerliliginiKontrolEt(true, false, idAlanAdlari);
        }

        /// <summary>
        /// Yapılmış olan imzanın geçerliliğini kontrol eder. Seri imzalarında geçerliliğini kontrol etmek istenip istenmediği parametre ile
        /// belirtilmelidir.
        /// </summary>
        /// <param name="seriImzalariDogrula">Seri imzalarda geçerlilik kontrolü isteniyorsa true, istenmiyorsa false</param>
		/// <param name="idAlanAdlari">id biliniyorsa farklı id ile referanslanmış alanların namespaceleri
        /// iştahetilmelidir.
        /// Eger ds:Signature altında wsse:SecurityTokenReference varsa ve bu da imzalıysa 
        /// "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" 
        /// isim alanı işaretlenmelidir.</param>
        /// <returns></returns>
        public KontrolBilgisi GecerliliginiKontrolEt(bool seriImzalariDogrula, params string[] idAlanAdlari)
        {
            // Same as the three-argument overload, with the SigningCertificate property check off.
            return GecerliliginiKontrolEt(seriImzalariDogrula, false, idAlanAdlari);
        }

        /// <summary>
        /// Runs these stages in order, ending at the first failure: cryptographic check, each
        /// timestamp, optional signed-properties check, certificate at ImzalamaZamani, then
        /// optional counter-signatures. Each stage adds a nested result.
        /// </summary>
        public KontrolBilgisi GecerliliginiKontrolEt_OLD(bool seriImzalariDogrula, bool imzaliOzellikleriDogrula, params string[] idAlanAdlari)
        {
            System.Collections.Generic.List<CalvoTec.XmlSigning.Api.XmlNodeInfo> ninfos = new System.Collections.Generic.List<CalvoTec.XmlSigning.Api.XmlNodeInfo>();
            foreach (string alan in idAlanAdlari)
            {
                ninfos.Add(new CalvoTec.XmlSigning.Api.XmlNodeInfo() { IdNamespace=alan});
            }
            // Each id namespace becomes an XmlNodeInfo, so references that use ids in those
            // namespaces can be resolved during the check.
            bool sigV = CalvoTec.XmlSigning.Api.XmlSigner.CheckSignature(this.XmlElement, ninfos.ToArray());
            ZalneRio.Result result = new ZalneRio.Result(this);
            // This message reads ImzaciSertifika.Sahibi, so this path needs a certificate in
            // KeyInfo.
            result.AddInnerResult(new ZalneRio.Result(this, ImzaciSertifika.Sahibi + " için xml imza doğrulamaları başlıyor...",  ZalneRio.ResultCode.Success));
            if (!sigV)
            {
                result.Code = ZalneRio.ResultCode.Error;
                result.Message = "Xml imzası kriptografik olarak geçersiz!";
                return new KontrolBilgisi(result);
            }
            else
            {
                result.AddInnerResult(new ZalneRio.Result(this, "Xml imzası kriptografik olarak geçerli",  ZalneRio.ResultCode.Success));
            }

            ZalneRio.Result kontrolSonucu = null;
            // Zamandamgalarının geçerliliği
            if (this.ImzaZamandamgalari != null)
            {
                result.AddInnerResult(new ZalneRio.Result(this, "Xml İmza üzerindeki zamandamgaları doğrulanıyor...",  ZalneRio.ResultCode.Success));
                foreach (ZamanDamgasi zaman in this.ImzaZamandamgalari)
                {
                    // Each timestamp's own result is nested under the main result before its code
                    // is checked.
                    kontrolSonucu = zaman.GecerliliginiKontrolEt().Result;
                    result.AddInnerResult(kontrolSonucu);
                    if (kontrolSonucu.Code != ZalneRio.ResultCode.Success)
                    {
                        result.Message = "Xml imzası doğrulanamadı!";
                        result.Code = ZalneRio.ResultCode.Error;
                        return new KontrolBilgisi(result);
                    }
                }
            }
            else
            {
                result.AddInnerResult( new ZalneRio.Result(this , "Xml İmza üzerinde zamandamgası bulunmuyor" , ZalneRio.ResultCode.Success ) );
            }

            // Optional check that the SigningCertificate digest, issuer name and serial number
            // match the embedded certificate.
            if (imzaliOzellikleriDogrula)
            {
                kontrolSonucu = this.validateSignedProperties();
                result.AddInnerResult(kontrolSonucu);
                if (kontrolSonucu.Code != ZalneRio.ResultCode.Success)
                {
                    result.Message = "Xml imzası doğrulanamadı!";
                    result.Code = ZalneRio.ResultCode.Error;
                    return new KontrolBilgisi(result);
                }
            }

            // Sertifika Geçerliliği
            kontrolSonucu = this.ImzaciSertifika.GecerliliginiKontrolEt(ImzalamaZamani, tr.com.welvirex.eimza.api.araclar.SertifikaTipi.ImzaciSertifika).Result;
            result.AddInnerResult(kontrolSonucu);
            if (kontrolSonucu.Code != ZalneRio.ResultCode.Success)
            {
                result.Message = "Xml imzası doğrulanamadı!";
                result.Code = ZalneRio.ResultCode.Error;
                return new KontrolBilgisi(result);
            }

            if (seriImzalariDogrula)
            {
                // Seri İmzaların Geçerliği
                if (this.SeriImzalar != null)
                {
                    result.AddInnerResult(new ZalneRio.Result(this, "Xml İmza üzerindeki seri imzalar doğrulanıyor...",  ZalneRio.ResultCode.Success));
                    foreach (XmlImza imza in this.SeriImzalar)
                    {
                        // Each counter-signature is checked with the default overload. Its own
                        // counter-signatures are therefore validated recursively, but its signed
                        // properties are not.
                        kontrolSonucu = imza.GecerliliginiKontrolEt().Result;
                        result.AddInnerResult(kontrolSonucu);
                        if (kontrolSonucu.Code != ZalneRio.ResultCode.Success)
                        {
                            result.Message = "Xml imzası doğrulanamadı!";
                            result.Code = ZalneRio.ResultCode.Error;
                            return new KontrolBilgisi(result);
                        }
                    }
                }
                else
                {
                    result.AddInnerResult(new ZalneRio.Result(this, "Xml İmza üzerinde seri imza bulunmuyor",  ZalneRio.ResultCode.Success));
                }
            }

            result.Message = "Xml imzası başarıyla doğrulandı";
            result.Code = ZalneRio.ResultCode.Success;
            return new KontrolBilgisi( result );
        }

        /// <summary>
        /// Yapılmış olan imzanın geçerliliğini kontrol eder. Seri imzalarında geçerliliğini kontrol etmek istenip istenmediği parametre ile
        /// belirtilmelidir.
        /// </summary>
        /// <param name="seriImzalariDogrula">Seri imzalarda geçerlilik kontrolü isteniyorsa true, istenmiyorsa false</param>
		/// <param name="idAlanAdlari">id biliniyorsa farklı id ile referanslanmış alanların namespaceleri
        /// iştahetilmelidir.
        /// Eger ds:Signature altında wsse:SecurityTokenReference varsa ve bu da imzalıysa 
        /// "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" 
        /// isim alanı işaretlenmelidir.</param>
        /// <returns></returns>
        public KontrolBilgisi GecerliliginiKontrolEt(bool seriImzalariDogrula, bool imzaliOzellikleriDogrula, params string[] idAlanAdlari)
        {
            // If any id namespace is the WS-Security utility namespace, the signer certificate is
            // taken from the local store instead of the signature's KeyInfo.
            bool securityInUtility = false;
            System.Collections.Generic.List<CalvoTec.XmlSigning.Api.XmlNodeInfo> ninfos = new System.Collections.Generic.List<CalvoTec.XmlSigning.Api.XmlNodeInfo>();
            foreach (string a in idAlanAdlari)
            {
                if (a.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"))
                    securityInUtility = true;
                ninfos.Add(new CalvoTec.XmlSigning.Api.XmlNodeInfo() { IdNamespace = a });
            }

            ZalneRio.Result result = new ZalneRio.Result(this);
            // The opening message tolerates a missing certificate. Later stages on the non-store
            // path read ImzaciSertifika directly.
            if (ImzaciSertifika != null)
            {
                result.AddInnerResult(new ZalneRio.Result(this, ImzaciSertifika.Sahibi + " için xml imza doğrulamaları başlıyor...", ZalneRio.ResultCode.Success));
            }
            else
            {
                result.AddInnerResult(new ZalneRio.Result(this, "İmza içerisinde sertifika verisi bulunmuyor...", ZalneRio.ResultCode.Success));
            }

            bool sigV = false;
            Sertifika depoSertifikasi = null;
            if (securityInUtility)
            {
                // The certificate is looked up by the issuer and serial number in KeyInfo's
                // SecurityTokenReference. If none is found, the result fails immediately.
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = GetCertFromStore(this.XmlElement);
                if (cert != null)
                {
                    sigV = CalvoTec.XmlSigning.Api.XmlSigner.CheckSignature(this.XmlElement, cert, ninfos.ToArray());
                    // The store certificate, not ImzaciSertifika, is the one whose validity is
                    // checked below.
                    depoSertifikasi = new Sertifika(cert.RawData);
                }
                else
                {
                    result.AddInnerResult(new ZalneRio.Result(this, "İmza Referansı ile Depodan Sertifikaya Ulaşılamadı.", ZalneRio.ResultCode.Error));
                    result.Message = "Xml imzası doğrulanamadı!";
                    result.Code = ZalneRio.ResultCode.Error;
                    return new KontrolBilgisi(result);
                }
            }
            else
            {
                // Without a store certificate, CheckSignature works from the element and the id
                // namespaces alone.
                sigV = CalvoTec.XmlSigning.Api.XmlSigner.CheckSignature(this.XmlElement, ninfos.ToArray());    
            }
            
            
            
            // A failed cryptographic check ends validation here. The result then holds only the
            // opening message as an inner result.
            if (!sigV)
            {
                result.Code = ZalneRio.ResultCode.Error;
                result.Message = "Xml imzası kriptografik olarak geçersiz!";
                return new KontrolBilgisi(result);
            }
            else
            {
                result.AddInnerResult(new ZalneRio.Result(this, "Xml imzası kriptografik olarak geçerli", ZalneRio.ResultCode.Success));
            }

            // The store path ends here. Only certificate validity at ImzalamaZamani is checked;
            // the validator, signed properties and counter-signatures are not run.
            if (securityInUtility)
            {
                ZalneRio.Result sertifikaSonucu = depoSertifikasi.GecerliliginiKontrolEt(ImzalamaZamani, tr.com.welvirex.eimza.api.araclar.SertifikaTipi.ImzaciSertifika).Result;
                result.AddInnerResult(sertifikaSonucu);
                if (sertifikaSonucu.Code != ZalneRio.ResultCode.Success)
                {
                    result.Message = "Xml imzası doğrulanamadı!";
                    result.Code = ZalneRio.ResultCode.Error;
                    return new KontrolBilgisi(result);
                }
                result.Message = "Xml imzası başarıyla doğrulandı";
                result.Code = ZalneRio.ResultCode.Success;
                return new KontrolBilgisi(result);
            }


            result.AddInnerResult(new ZalneRio.Result(this, ImzaciSertifika.Sahibi + " için xml imza doğrulamaları başlıyor...", ZalneRio.ResultCode.Success));
            // The validator receives the certificate, the signing time and the element, and uses
            // the shared default configuration.
            CalvoTec.XmlSignatureValidator xsv = new CalvoTec.XmlSignatureValidator(new ZalneRio.XmlSignatureInfo(ImzaciSertifika.CertificateInfo, ImzalamaZamani, XmlElement));
            // This writes the flag into the shared default configuration object itself. The value
            // therefore stays set for any later user of that configuration.
            tr.com.welvirex.eimza.api.araclar.ApiAyarlari.VarsayilanAyarlar.Config.SigningCertificateReferenceCheck = imzaliOzellikleriDogrula;
            xsv.Config = tr.com.welvirex.eimza.api.araclar.ApiAyarlari.VarsayilanAyarlar.Config;
            // The validator's result is nested right away, but its code is only examined after the
            // counter-signature stage.
            ZalneRio.Result kontrolSonucu = xsv.Validate(new ZalveRia.VerificationProvider());
            result.AddInnerResult(kontrolSonucu);
            
            // Counter-signatures are checked with the default overload, which recurses into their
            // own counter-signatures. The first failure returns immediately.
            if (seriImzalariDogrula)
            {
                // Seri İmzaların Geçerliği
                if (this.SeriImzalar != null)
                {
                    result.AddInnerResult(new ZalneRio.Result(this, "Xml İmza üzerindeki seri imzalar doğrulanıyor...", ZalneRio.ResultCode.Success));
                    foreach (XmlImza imza in this.SeriImzalar)
                    {
                        kontrolSonucu = imza.GecerliliginiKontrolEt().Result;
                        result.AddInnerResult(kontrolSonucu);
                        if (kontrolSonucu.Code != ZalneRio.ResultCode.Success)
                        {
                            result.Message = "Xml imzası doğrulanamadı!";
                            result.Code = ZalneRio.ResultCode.Error;
                            return new KontrolBilgisi(result);
                        }
                    }
                }
                else
                {
                    result.AddInnerResult(new ZalneRio.Result(this, "Xml İmza üzerinde seri imza bulunmuyor", ZalneRio.ResultCode.Success));
                }
            }

            if (kontrolSonucu.Code != ZalneRio.ResultCode.Success)
            {
                result.Message = "Xml imzası doğrulanamadı!";
                result.Code = ZalneRio.ResultCode.Error;
                return new KontrolBilgisi(result);
            }
            result.Message = "Xml imzası başarıyla doğrulandı";
            result.Code = ZalneRio.ResultCode.Success;
            return new KontrolBilgisi(result);
        }

        /// <summary>
        /// Builds a wrapper around an existing ds:Signature element. Everything is read once, and
        /// any missing piece is left null.
        /// </summary>
        internal static XmlImza FromSignatureNode( System.Xml.XmlElement signatureElement )
        {
            XmlImza retVal = new XmlImza();
            retVal.XmlElement = signatureElement;

            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager( signatureElement.OwnerDocument.NameTable );
            nsmgr.AddNamespace( "ds" , "http://www.w3.org/2000/09/xmldsig#" );
            nsmgr.AddNamespace( "xades" , "http://uri.etsi.org/01903/v1.3.2#" );

            // A SignatureValue that is present but not valid base64 makes FromBase64String throw.
            System.Xml.XmlNode xnode = signatureElement.SelectSingleNode( "./ds:SignatureValue" , nsmgr );
            if (xnode != null)
                retVal.ImzaDegeri = Convert.FromBase64String( xnode.InnerText );

            // Only the first X509Certificate under KeyInfo/X509Data becomes ImzaciSertifika.
            xnode = signatureElement.SelectSingleNode( "./ds:KeyInfo/ds:X509Data/ds:X509Certificate" , nsmgr );
            if (xnode != null)
                retVal.ImzaciSertifika = new Sertifika( Convert.FromBase64String( xnode.InnerText ) );

            // Every SignatureTimeStamp becomes a token paired with the canonical SignatureValue
            // bytes, so each token can be checked against the data it covers.
            System.Xml.XmlNodeList nodes = signatureElement.SelectNodes( "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:SignatureTimeStamp" , nsmgr );
            if (nodes.Count > 0)
            {
                List<ZamanDamgasi> damgalar = new List<ZamanDamgasi>();
                foreach (System.Xml.XmlNode nd in nodes)
                {
                    damgalar.Add( new ZamanDamgasi( Convert.FromBase64String( nd.InnerText ) , retVal.getSignatureValueNodeAsByteArray() ) );
                }
                retVal.ImzaZamandamgalari = damgalar.ToArray();
            }

            if (retVal.ImzaZamandamgalari != null)
            {
                // This takes the earliest token date. For tokens dated 10:05 and 10:02,
                // ImzalamaZamani becomes 10:02.
                DateTime minDate = retVal.ImzaZamandamgalari[ 0 ].Tarih;
                foreach (ZamanDamgasi zd in retVal.ImzaZamandamgalari)
                {
                    if (zd.Tarih < minDate)
                        minDate = zd.Tarih;
                }
                retVal.ImzalamaZamani = minDate;
            }
            else
            {
                // Without timestamps, SigningTime is parsed with DateTime.Parse using the current
                // culture. Without SigningTime, the current local time is used.
                xnode = signatureElement.SelectSingleNode( "./ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedSignatureProperties/xades:SigningTime" , nsmgr );
                if (xnode == null)
                    retVal.ImzalamaZamani = System.DateTime.Now;
                else
                    retVal.ImzalamaZamani = System.DateTime.Parse( xnode.InnerText );
            }

            // Counter-signatures are parsed last, after this signature's own fields are set.
            retVal.initCounterSignatures( nsmgr );

            return retVal;
        }

        /// <summary>
        /// Fills SeriImzalar from the XML. If there is no CounterSignature, SeriImzalar is left as
        /// it was.
        /// </summary>
        private void initCounterSignatures( System.Xml.XmlNamespaceManager nsmgr )
        {
            // Counter Sign Yoksa Yapılışmasına Gerek Yok
            if (!(this.XmlElement.SelectSingleNode( "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature" , nsmgr ) is System.Xml.XmlElement counterSigNode))
                return;

            // Only ds:Signature elements directly inside a CounterSignature are collected, across
            // all CounterSignature elements.
            System.Xml.XmlNodeList list = this.XmlElement.SelectNodes( "./ds:Object/xades:QualifyingProperties/xades:UnsignedProperties/xades:UnsignedSignatureProperties/xades:CounterSignature/ds:Signature" , nsmgr );
            List<XmlImza> imzalar = new List<XmlImza>();

            foreach (System.Xml.XmlNode node in list)
            {
                // FromSignatureNode builds each nested signature, including its own
                // counter-signatures, so nesting follows the document to any depth.
                imzalar.Add( FromSignatureNode( node as System.Xml.XmlElement ) );
            }
            // Each nested signature's counter-signatures are read again here, using the same
            // namespace manager and the same document.
            foreach (XmlImza imza in imzalar)
                imza.initCounterSignatures( nsmgr );

            // The array replaces any earlier SeriImzalar.
            this.SeriImzalar = imzalar.ToArray();
        }

        /// <summary>
        /// Compares the first Cert entry of the SigningCertificate signed property with
        /// ImzaciSertifika. Each failed step returns an Error result with its own message. Passing
        /// steps add Success inner results.
        /// </summary>
        private ZalneRio.Result validateSignedProperties()
        {
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager( this.XmlElement.OwnerDocument.NameTable );
            nsmgr.AddNamespace( "ds" , "http://www.w3.org/2000/09/xmldsig#" );
            nsmgr.AddNamespace( "xades" , "http://uri.etsi.org/01903/v1.3.2#" );
            System.Xml.XmlElement sigElement = this.XmlElement;

            ZalneRio.Result result = new ZalneRio.Result( this );

            System.Xml.XmlNode sigNode = sigElement.SelectSingleNode( "./ds:Object/xades:QualifyingProperties/xades:SignedProperties/xades:SignedSignatureProperties/xades:SigningCertificate" , nsmgr );
            if (sigNode == null)
            {
                result.Message = "İmzacı sertifikası referansı bulunamadı!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }

            System.Xml.XmlNode certDigestNode = sigNode.SelectSingleNode( "./xades:Cert/xades:CertDigest" , nsmgr ) as System.Xml.XmlElement;
            if (certDigestNode == null)
            {
                result.Message = "İmzacı sertifikası referansında sertifika özeti bulunamadı!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }

            System.Xml.XmlNode digestMethodNode = certDigestNode.SelectSingleNode( "./ds:DigestMethod" , nsmgr ) as System.Xml.XmlElement;
            System.Xml.XmlNode digetsValueNode = certDigestNode.SelectSingleNode( "./ds:DigestValue" , nsmgr ) as System.Xml.XmlElement;
            if (digestMethodNode == null || digetsValueNode == null || digestMethodNode.Attributes[ "Algorithm" ] == null)
            {
                result.Message = "İmzacı sertifikası referansında sertifika özeti elemanı düzgün biçimlendirilmemiş!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }

            System.Xml.XmlNode issuerSerialNode = sigNode.SelectSingleNode( "./xades:Cert/xades:IssuerSerial" , nsmgr ) as System.Xml.XmlElement;
            if (issuerSerialNode == null)
            {
                result.Message = "İmzacı sertifikası referansında IssuerSerial bulunamadı!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }

            System.Xml.XmlNode issuerNameNode = issuerSerialNode.SelectSingleNode( "./ds:X509IssuerName" , nsmgr ) as System.Xml.XmlElement;
            System.Xml.XmlNode serialNumberNode = issuerSerialNode.SelectSingleNode( "./ds:X509SerialNumber" , nsmgr ) as System.Xml.XmlElement;
            if (issuerNameNode == null || serialNumberNode == null)
            {
                result.Message = "İmzacı sertifikası referansında IssuerSerial düzgün biçimlendirilmemiş!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }

            // The hash algorithm is created from the DigestMethod Algorithm URI. The base64 hash
            // of the certificate bytes must equal the DigestValue text exactly, including any
            // whitespace.
            System.Security.Cryptography.HashAlgorithm hAlg = System.Security.Cryptography.CryptoConfig.CreateFromName(digestMethodNode.Attributes[ "Algorithm" ].Value) as System.Security.Cryptography.HashAlgorithm;
            if (Convert.ToBase64String( hAlg.ComputeHash( this.ImzaciSertifika.Veri ) ) != digetsValueNode.InnerText)
            {
                result.Message = "İmzacı sertifikası referansında özet değeri uyuşmuyor!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }
            result.AddInnerResult(new ZalneRio.Result(this,"İmzacı sertifikası referansında özet değeri geçerli", ZalneRio.ResultCode.Success));

            // The issuer name is compared to EshsDN as an exact string, so any difference in
            // spacing or attribute order fails.
            if (issuerNameNode.InnerText != this.ImzaciSertifika.EshsDN)
            {
                result.Message = "İmzacı sertifikası referansında X509IssuerName değeri uyuşmuyor!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }
            result.AddInnerResult(new ZalneRio.Result(this,"İmzacı sertifikası referansında X509IssuerName değeri geçerli", ZalneRio.ResultCode.Success));

            // The serial number must be written as a decimal string to match getCertSerial.
            if (serialNumberNode.InnerText != this.getCertSerial( this.ImzaciSertifika.CertificateInfo ))
            {
                result.Message = "İmzacı sertifikası referansında X509SerialNumber değeri uyuşmuyor!";
                result.Code = ZalneRio.ResultCode.Error;
                return result;
            }
            result.AddInnerResult(new ZalneRio.Result(this,"İmzacı sertifikası referansında X509SerialNumber değeri geçerli", ZalneRio.ResultCode.Success));

            result.Message = "İmzacı sertifikası referansı geçerli";
            result.Code = ZalneRio.ResultCode.Success;
            return result;
        }

        /// <summary>
        /// The serial octets are read as a big-endian two's-complement integer and printed in base
        /// 10. For example, octets 01 00 give "256".
        /// </summary>
        private string getCertSerial( ZalneRio.CertificateInfo certificateInfo )
        {
            Org.BouncyCastle.Math.BigInteger bigInt = new Org.BouncyCastle.Math.BigInteger( ( (BelmeTo.AsnBigInteger)certificateInfo.ToAsnCertificate().TbsCertificate.SerialNumber ).OctetString );
            return bigInt.ToString( 10 );
        }

        /// <summary>
        /// Produces the canonical bytes of SignatureValue. These are the data timestamped in
        /// ZamandamgasiEkle and checked against each token in FromSignatureNode.
        /// </summary>
        private byte[] getSignatureValueNodeAsByteArray()
        {
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager( this.XmlElement.OwnerDocument.NameTable );
            nsmgr.AddNamespace( "ds" , "http://www.w3.org/2000/09/xmldsig#" );
            System.Xml.XmlNode parentSignatureNode = null;
            #region << Large XML Workaround >>
            // With the large-XML option off, the element is canonicalized where it sits in the
            // full document.
            if( !ZalneRio.Config.WelvirexConfig.DefaultConfig.MinimizeLargeXMLFiles )
            {
                parentSignatureNode = this.XmlElement;
            }
            else
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.RemoveAll();
                // With the option on, the signature is copied into a new small document. The
                // root's xmlns attributes are copied onto it so namespaces declared there still
                // apply. Declarations on intermediate ancestors are not copied.
                parentSignatureNode = doc.ImportNode( this.XmlElement , true );
                foreach( System.Xml.XmlAttribute attr in this.XmlElement.OwnerDocument.DocumentElement.Attributes )
                {
                    if( attr.Name.StartsWith( "xmlns" ) )
                    {
                        System.Xml.XmlAttribute copy = doc.CreateAttribute( attr.Name );
                        copy.Value = attr.Value;
                        parentSignatureNode.Attributes.Append( copy );
                    }
                }
                doc.AppendChild( parentSignatureNode );
            }
            #endregion
            // The node set covers SignatureValue, its descendants and its attributes. Attributes
            // must be selected explicitly, or node-set canonicalization leaves them out. An empty
            // set throws.
            System.Xml.XmlNodeList list = parentSignatureNode.SelectNodes( "./ds:SignatureValue/descendant-or-self::node()|./ds:SignatureValue//@*" , nsmgr );
            if (list.Count == 0)
                throw new Exception( "SignatureValue elemanı bulunamadı." );

            System.Security.Cryptography.Xml.XmlDsigC14NTransform t = new System.Security.Cryptography.Xml.XmlDsigC14NTransform();
            t.LoadInput( list );
            // The transform's stream output is returned as a byte array.
            return ( (System.IO.MemoryStream)t.GetOutput( typeof( System.IO.Stream ) ) ).ToArray();
        }

        /// <summary>
        /// Returns the first ds:Object that has a QualifyingProperties child, or null if there is
        /// none.
        /// </summary>
        private System.Xml.XmlElement findObjectNode( System.Xml.XmlElement signatureNode )
        {
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager( signatureNode.OwnerDocument.NameTable );
            nsmgr.AddNamespace( "ds" , "http://www.w3.org/2000/09/xmldsig#" );
            nsmgr.AddNamespace( "xades" , "http://uri.etsi.org/01903/v1.3.2#" );

            string xp = "./ds:Object[xades:QualifyingProperties]";
            return (System.Xml.XmlElement)signatureNode.SelectSingleNode(xp, nsmgr);
        }

        /// <summary>
        /// Returns the first child with this local name in the given namespace, or appends a new
        /// one. New elements are created without a prefix, so the namespace is declared as the
        /// default namespace.
        /// </summary>
        private System.Xml.XmlElement selectOrAppendElement( System.Xml.XmlElement parent , string name , string _namespace )
        {
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager( parent.OwnerDocument.NameTable );
            nsmgr.AddNamespace( "ns" , _namespace );

            System.Xml.XmlElement node = parent.SelectSingleNode( "./ns:" + name , nsmgr ) as System.Xml.XmlElement;
            if (node == null)
            {
                node = parent.OwnerDocument.CreateElement( name , _namespace );
                parent.AppendChild( node );
            }

            return node;
        }


        /// <summary>
        /// Searches the current user's AddressBook store using the issuer and serial number from
        /// KeyInfo/SecurityTokenReference. If either node is missing, SelectSingleNode returns null
        /// and reading InnerText throws.
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertFromStore(System.Xml.XmlElement sigElement)
        {

            System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.AddressBook, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.MaxAllowed);


            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(this.XmlElement.OwnerDocument.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsmgr.AddNamespace("wsse", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");


            string serial = sigElement.SelectSingleNode("./ds:KeyInfo/wsse:SecurityTokenReference/ds:X509Data/ds:X509IssuerSerial/ds:X509SerialNumber", nsmgr).InnerText;
            string isser = sigElement.SelectSingleNode("./ds:KeyInfo/wsse:SecurityTokenReference/ds:X509Data/ds:X509IssuerSerial/ds:X509IssuerName", nsmgr).InnerText;

            
            // The results are filtered by serial number and then by issuer name. validOnly is
            // false, so expired or untrusted certificates are returned too, and the first match
            // wins.
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection found=
                store.Certificates.Find(
                System.Security.Cryptography.X509Certificates.X509FindType.FindBySerialNumber, serial, false).
                Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByIssuerDistinguishedName, isser, false);

            if (found == null || found.Count < 1)
            {
                return null;
            }
            return found[0];
        }
    }
}
