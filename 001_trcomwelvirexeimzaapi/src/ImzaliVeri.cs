using System;
using System.Collections.Generic;
using ZalneRio;
using tr.com.welvirex.eimza.api.araclar;
using CalvoTec;
using Welvirex.CryptoHW;
using CalvoTec.Archive;
using ZalveRia;

using CalvoTec.Info;
using SignatureInfo = ZalneRio.SignatureInfo;
using CertificateInfo = ZalneRio.CertificateInfo;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
    /// İmzalanmış bir belgenin içerisindeki imzaları ve imzalanan orijinal veriye ulaşmak için kullanılan sınıftır.
	/// <para>Bu sınıfı kullanabilmek için bir tane lisans nesnesine ihtiyacınız vardır. Lisans olmadan imzalanmış verinin doğrulaması <c>EImza.Imza.GecerliliginiKontrolEt</c> metodu ile
	/// yapılamaz.</para>    
	/// </summary>
    /// <seealso cref="Arsiv.ArsivledigiUyari">Arsivledigi Sınıfı</seealso>  
    public class ImzaliVeri : Arsivlenebilir
    {
        
        /// <summary>
        /// All public members read through to this document object. Imza wrappers reach it through
        /// their ImzaliVeri reference.
        /// </summary>
        protected Document signedDocument;

        internal Document SignedDocument
        {
            get
            {
                return signedDocument;
            }
        }

        #region Constructors
        #region Constructors

		/// <summary>
        /// İmzalı veri nesnesi kurar.
	    /// </summary>
        /// <param name="data">İmzalı veri.</param>
        public ImzaliVeri(byte[] data)
        {
            // Attached form: the signature and the signed content are both taken from data.
            signedDocument = new Document(data);
        }

        /// <summary>
        /// Base64 olarak kodlanmış bir imzalı veri nesnesi kurar.
        /// </summary>
        /// <param name="base64Data">Base64 olarak kodlanmış imzalı veri.</param>
        public ImzaliVeri(string base64Data) : this(Convert.FromBase64String(base64Data)) { }

        /// <summary>
        /// İmzalanmış bir ayrık imzayı ve imzanın geçerliliğini kontrol edeceğimiz veriyi belirterek imzalı veri nesnesi kurar.
        /// </summary>        
        /// <param name="data">İmzanın geçerliliğini kontrol edeceğimiz veri.</param>
        /// <param name="ayrikImza">İmza.</param>
        public ImzaliVeri(byte[] data,byte[] ayrikImza)
        {
            // Detached form: data is the signed content and ayrikImza is the signature over it.
            signedDocument = new Document(data,ayrikImza);
        }

        /// <summary>
        /// İmzalanmış bir ayrık imzayı ve imzanın geçerliliğini kontrol edeceğimiz veriyi belirterek imzalı veri nesnesi kurar.
        /// </summary>        
        /// <param name="base64Data">İmzanın geçerliliğini kontrol edeceğimiz veri.</param>
        /// <param name="base64AyrikImza">İmza.</param>
        public ImzaliVeri(string base64Data,string base64AyrikImza) : this(Convert.FromBase64String(base64Data), Convert.FromBase64String(base64AyrikImza)) { }


        #endregion
        #endregion

		/// <summary>
        /// İmza atılan orjinal veriyi döndürür.
		/// </summary>
        public byte[] ImzalananBelgeIcerigi
        {
            get
            {
                return signedDocument.PlainData;
            }
        }

        /// <summary>
        /// İmza atılan orjinal veriyi Base64 formatında döndürür.
        /// </summary>
        public string ImzalananBelgeIcerigiBase64
        {
            get
            {
                return signedDocument.PlainDataAsBase64;
            }
        }

        /// <summary>
        /// İmzalı belgeyi döndürür.
        /// </summary>
        public byte[] ImzaliBelge
        {
            get
            {
                return signedDocument.SignedData;
            }
        }

        /// <summary>
        /// Base64 kodlanmış ImzaliBelge
        /// </summary>
        public string ImzaliBelgeBase64
        {
            get
            {
                return signedDocument.SignedDataAsBase64;
            }
        }

        /// <summary>
        /// Ayrık imza değerini döndürür
        /// </summary>
        public byte[] AyrikImzaDegeri
        {
            get
            {
                return signedDocument.DetachedSignedData;
            }
        }

        /// <summary>
        /// Base64 olarak kodlanmış ayrık imza
        /// </summary>
        public string AyrikImzaDegeriBase64
        {
            get
            {
                return signedDocument.DetachedSignedDataAsBase64;
            }
        }

        /// <summary>
        /// İmzaları döndürür.
        /// </summary>
        public Imza[] Imzalar
        {
            get
            {
                // This returns null rather than an empty array when the document is unsigned. Only
                // top-level signatures are listed; nested ones are reached through
                // Imza.SeriImzalar. Each read builds new wrappers.
                if (!signedDocument.IsSigned)
                    return null;

                List<Imza> imzalar = new List<Imza>();
                foreach(SignatureInfo signature in signedDocument.SignatureInfos)                
                {
                    imzalar.Add(new Imza(signature,this));
                }

                return imzalar.ToArray();
            }
        }

        /// <summary>
        /// Verilmiş imzalı dosya imzalanmış mı
        /// </summary>
        public bool ImzaliMi
        {
            get
            {
                return signedDocument.IsSigned;
            }
        }

		#region Paralel İmza Ekleme
	    #region Paralel İmza Ekleme

		/// <summary>
        /// Sadece imzaladığını belirten bir paralel imzayı bu imzaya ekler.
		/// </summary>
        /// <param name="kart">Bu imzaya paralel imzayı atan akıllı kart.</param>
        /// <param name="sertifika">Bu imzaya paralel imzayı atan sertifika.</param>
		/// <remarks>
        /// Bu metod ile imza atıldığında akıllı kart PIN kod isteyecektir.
		/// </remarks>
        public void ParalelImzaEkle(AkilliKart kart, Sertifika sertifika)
        {
            ParalelImzaEkle(kart, sertifika, null);
        }

		#endregion
		#endregion


        /// <summary>
        /// Bu belgeyi imzalayan imzacı sertifikalarını döndürür.
        /// </summary>
        public Sertifika[] ImzaciSertifikalar
        {
            get
            {
                // This returns null rather than an empty array when the document holds no
                // certificates. Each read builds new Sertifika objects from the raw bytes.
                if (signedDocument.Certificates.Count == 0)
                    return null;

                List<Sertifika> sertifikalar = new List<Sertifika>();
                foreach(CertificateInfo ci in signedDocument.Certificates){
                    sertifikalar.Add(new Sertifika(ci.RawData));

                }

                return sertifikalar.ToArray();
            }
        }

		#region Bilgileri XML olarak Alma
	    #region Basit Bilgileri XML olarak Alma

		/// <summary>
        /// İmzalı verinin bilgilerini XML formatında string olarak alır.
		/// </summary>
        /// <returns>İmzalı verinin bilgilerini içeren XML.</returns>
        /// <remarks>
        /// Bu method ile dönen sonuç nesnesi Api tarafından tanımlanmış olan visualization.xsl kullanılarak Html Dökümantasyonu oluşturulabilir. İlgili XML 'in örnek hali;
        /// 
        /// <br/>
        /// Örnek XML: <a href="imzali_veri_ornek.xml">İmzalı Veri Örneği</a>
        /// 
        /// <br/>
        /// Örnek XML+XSL Sonuç: <a href="belge_bilgileri.htm">Belge Bilgileri</a>
        /// 
        /// <br/>
        /// Automation Visualization C# örnekleri: <a href="BelgeBilgileriniYazdir.cs">BelgeBilgileriniYazdir.cs</a>
        /// 
        /// </remarks>
		public string BilgileriXMLOlarakAl()
        {
            // A null kontrolBilgisi means the XML carries no validation results.
            return BilgileriXMLOlarakAl(null);
        }

		#endregion
	    #region Kontrol Bilgileri ile XML Alma

		/// <summary>
        /// İmzalı verinin bilgilerini XML formatında string olarak alır. Parametre olarak geçilen kontrol bilgisine göre kontrol bilgilerini de ek bilgi olarak XML' e ekler.
		/// </summary>
        /// <param name="kontrolBilgisi">Kontrol bilgisi.</param>
        /// <returns>İmzalı verinin bilgilerini içeren XML.</returns>
        public string BilgileriXMLOlarakAl(KontrolBilgisi kontrolBilgisi) {
            return BilgileriAl(kontrolBilgisi).Serialize();
        }

		#endregion
	    #region Bilgileri Alma

		/// <summary>
        /// İmzalı verinin bilgilerini temsil eden DocumentInfo nesnesini oluşturur.
		/// </summary>
        /// <returns>İmzalı verinin bilgilerini içeren DocumentInfo.</returns>
        public DocumentInfo BilgileriAl() {
            return BilgileriAl(null);
        }

		#endregion
	    #region Kontrol Bilgileri ile Bilgileri Alma

		/// <summary>
        /// İmzalı verinin bilgilerini temsil eden DocumentInfo nesnesini oluşturur.
		/// </summary>
        /// <param name="kontrolBilgisi">Kontrol bilgisi.</param>
        /// <returns>İmzalı verinin bilgilerini içeren DocumentInfo.</returns>
        public DocumentInfo BilgileriAl(KontrolBilgisi kontrolBilgisi) {
            DocumentInfo docinfo = null;
            // Without a validation result, only the document information is built.
            if (kontrolBilgisi == null)
            {
                docinfo = DocumentInfo.Create(signedDocument);
            }
            else
            {
                docinfo = DocumentInfo.Create(signedDocument, kontrolBilgisi.Result);
            }

            return docinfo;
        }

        #endregion
        #endregion
        #region Paralel İmza Ekleme
	    #region Paralel İmza Ekleme

	    /// <summary>
        /// Bu imzalı veriye paralel bir imza ekler.
	    /// </summary>
        /// <param name="kart">Bu imzaya paralel imzayı atan akıllı kart.</param>
        /// <param name="sertifika">Bu imzaya paralel imzayı atan sertifika.</param>
        /// <param name="parametreler">Paralel imza atılırken sistemde kullanılacak olan özet ve diğer parametreler.</param>
		/// <remarks>
        /// Bu metod ile imza atıldığında akıllı kart PIN kod isteyecektir.
		/// </remarks>
		/// <seealso cref="EImza.ImzalamaParametreleri">ImzalamaParametreleri sınıfı</seealso>
        public void ParalelImzaEkle(AkilliKart kart, Sertifika sertifika, ImzalamaParametreleri parametreler)
        {
            // The license check and the key-on-card check run before the card is used, the same as
            // in Imza.SeriImzaEkle.
            Lisans.LisansKontroluYap(LisansTipi.Imzalama);

            if (!sertifika.ImzalamaYapabilirMi)
            {
                throw new Exception("Bir sertifika ile imzalama yapabilmek için sertifikanın kapalı anahtarının ve kendisinin aynı akıllı kart içersinde yer alması gerekmektedir!");
            }
            ISignatureProvider signatureProvider = new DeviceSignFactory(kart.SigningDevice).GetInstance(sertifika.CertificateInfo);
            List<Pkcs9Attribute> signedAttributes = new List<Pkcs9Attribute>();

            // Each optional field that is not null becomes a signed attribute, in the order shown.
            // The signing time is the exception: it follows the flag, not a null test.
            if (parametreler != null)
            {
                
                signatureProvider.SetDigest(Ozet.CreateDigestor(parametreler.OzetAlgoritmasi));

                // The flag is checked first because the ImzalamaZamani getter throws when no time
                // was set.
                if (parametreler.ImzalamaZamaniEklenecekMi)
                {
                    signedAttributes.Add(new SigningTimeAttr(parametreler.ImzalamaZamani));
                }

                if (parametreler.TanimliImzaProfili != null)
                {
                    signedAttributes.Add(new SignaturePolicyIdentifierAttr(parametreler.TanimliImzaProfili.Id, parametreler.TanimliImzaProfili.Algoritma, parametreler.TanimliImzaProfili.Ozet, parametreler.TanimliImzaProfili.SPuri));
                }

                if (parametreler.ImzaciKonumu != null)
                {
                    signedAttributes.Add(new SignerLocationAttr(parametreler.ImzaciKonumu.Ulke,parametreler.ImzaciKonumu.Yerel, parametreler.ImzaciKonumu.PostaAdresi));
                }

                if (parametreler.ImzaAmaci != null) {
                    signedAttributes.Add(new CommitmentTypeIndicationAttr(parametreler.ImzaAmaci.amacKoduIdAl()));
                }

                if (parametreler.IcerikIpuclari != null)
                {
                    signedAttributes.Add(new ContentHintsAttr(parametreler.IcerikIpuclari.IcerikTipi, parametreler.IcerikIpuclari.Aciklama));
                }

                if (parametreler.IcerikTanimlayici != null) {
                    signedAttributes.Add(new ContentIdentifierAttr(parametreler.IcerikTanimlayici));
                }

                if (parametreler.IcerikReferansi != null)
                {
                    signedAttributes.Add(new ContentReferenceAttr(parametreler.IcerikReferansi.IcerikTipi, parametreler.IcerikReferansi.ImzaliIcerikTanimlayici, parametreler.IcerikReferansi.KaynakImzaDegeri));
                }
            }
            else
            {
                // Without parameters the digest is SHA1 and no signed attributes are added.
                signatureProvider.SetDigest(Ozet.CreateDigestor(OzetTipi.SHA1));
            }

            // This signs the document itself, so the new signature sits beside the existing ones
            // rather than over one of them.
            signedDocument.Sign(signatureProvider, signedAttributes);
            
        }

		#endregion
		#endregion

        #region Imzali Belge Dogrulama
		#region Imzali Belge Dogrulama

	    /// <summary>
	    /// İmzalı belgenin geçerliliğini kontrol eder.
		/// </summary>
        /// <remarks>
        /// Bu metod geriye kontrol sonuçlarının öğelerine göre ağaç yapısında bir liste şeklinde dönderecektir. Mesela 1 İmza ve 1 Zaman Damgası kontrol edilirken seçili parametreler doğrultusunda kontrol yapılacaktır. Bu
        /// kontrol işlemleri ek bilgileri de içerebilir.
        /// <para >Visual Studio yardım veritabanı üzerinde Sonuc sınıfını arama yaptığınızda sonuçlarda yer alan ağaç yapısına bakarak sonuçları yorumlayabilirsiniz.
        /// </para>
        /// <para >Sonuç nesnesinin ToString metodu kullanılarak sonuç listesi ağaç yapısı ile yazdırılableceği gibi aşağıdaki örnek kod kullanılarak da tüm ek bilgiler de dahil olmak üzere
        /// sonuç listesi ekrana yazdırılarak sonuç yorumlanabilir.
        /// <para >
        /// private void SonuclariYazdir(Sonuc sonuc)
        ///{
        ///    if (sonuc.AltSonuclar == null)
        ///    {
        ///        Console.WriteLine("------------------------------------------");
        ///        Console.Write("Tip=" + sonuc.Tip + "      ");
        ///        Console.WriteLine("Mesaj=" + sonuc.Mesaj);
        ///
        ///        if(sonuc.EkBilgi != null) {
        ///            foreach (Object o in sonuc.EkBilgi)
        ///            {
        ///                Console.WriteLine("EkBilgi=" + o.ToString());
        ///            }
        ///        }
        ///
        ///        if (sonuc.Exception != null) { 
        ///            Console.WriteLine("Exception " + sonuc.Exception);
        ///        }
        ///        Console.WriteLine("------------------------------------------");
        ///    }
        ///    else
        ///    {
        ///        Console.WriteLine("------------------------------------------");
        ///        Console.Write("Tip=" + sonuc.Tip + "      ");
        ///        Console.WriteLine("Mesaj=" + sonuc.Mesaj);
        ///
        ///        if (sonuc.EkBilgi != null)
        ///        {
        ///            foreach (Object o in sonuc.EkBilgi)
        ///            {
        ///                Console.WriteLine("EkBilgi=" + o.ToString());
        ///            }
        ///        }
        ///
        ///        if (sonuc.Exception != null)
        ///        {
        ///            Console.WriteLine("Exception " + sonuc.Exception);
        ///        }
        ///        Console.WriteLine("------------------------------------------");
        ///
        ///        foreach (Sonuc altSonuc in sonuc.AltSonuclar)
        ///        {
        ///            SonuclariYazdir(altSonuc);
        ///        }
        ///    }
        ///
        ///}
        ///
        ///private void MyMethod(byte[] imzaliData, bool ca){
        ///   
        ///   ImzaliVeri imzaliVeri = new ImzaliVeri(imzaliData);
        ///   KontrolBilgisi kB = imzaliVeri.GecerliliginiKontrolEt();
        ///
        ///   Sonuc sonuc = kB.Sonuc;
        ///   SonuclariYazdir(sonuc);
        ///   
        /// }
        /// </para>
        /// </para>
        /// </remarks>
        /// <returns>İmzalanan verinin kontrol bilgisini geri dönderir.</returns>        
        internal override KontrolBilgisi GecerliliginiKontrolEt(tr.com.welvirex.eimza.api.araclar.ApiAyarlari ayarlar)
        {
            // The whole document is validated with the given settings. Unlike Imza, this offers no
            // switch to skip nested signatures.
            Lisans.LisansKontroluYap(LisansTipi.Dogrulama);

            DocumentValidator documentVerification = new DocumentValidator();
            documentVerification.Config = ayarlar.Config;

            return new KontrolBilgisi(documentVerification.Validate(signedDocument, new VerificationProvider()));
        }

        internal override void ZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler)
        {
            Lisans.LisansKontroluYap(LisansTipi.ZamanDamgasi);
            // The API time stamp type is converted through int, so both enums must keep the same
            // numeric values.
            ArchiveManager.DefaultInstance.AddTimeStamp(signedDocument, createTsHandler(parametreler),(CalvoTec.TimeStamp.TimeStampType)(int)parametreler.ZamanDamgasiTipi);
        }

        internal override void ArsivReferanslariniEkle()
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            ArchiveManager.DefaultInstance.AddArchiveReferences(signedDocument);
        }

        internal override void ArsivDegerleriniEkle()
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            ArchiveManager.DefaultInstance.AddArchiveValues(signedDocument);
        }

        internal override void ArsivReferansVeDegerleriniEkle(DateTime kontrolZamani)
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            ArchiveManager.DefaultInstance.AddArchiveReferencesAndValues(signedDocument, kontrolZamani);
        }

		#endregion
		#endregion

        internal bool ImzaSil(Imza silinecekImza)
        {
            // The signature is identified by its signature value bytes, not by the Imza object.
            return signedDocument.RemoveSignature(silinecekImza.ImzaDegeri);
        }

        /// <summary>
        /// Depth-first search over nested signatures that returns the first match by signature
        /// value, or null if none match. A null child list is treated as having no children.
        /// </summary>
        private SignatureInfo findSignatureInfo(SignatureInfo signature, byte[] signatureValue)
        {
            if (ZalneRio.Utils.AreEqual(signature.SignatureValue, signatureValue))
            {
                return signature;
            }
            
            if (signature.SignatureInfos == null || signature.SignatureInfos.Count == 0)
            {
                return null;
            }

            SignatureInfo outSignature = null;

            foreach (SignatureInfo tmpSignature in signature.SignatureInfos)
            {
                outSignature = findSignatureInfo(tmpSignature,signatureValue);
                if (outSignature != null)
                    break;
            }

            return outSignature;
           
        }

        internal void DosyaOzetiBelirle(byte[] ozetDegeri)
        {
            // The same precomputed digest is set on every top-level signature. Nested signatures
            // are not visited here.
            foreach (SignatureInfo signatureInfo in signedDocument.SignatureInfos)
            {             
                signatureInfo.PDataDigest = ozetDegeri;
            }
        }
    }
}
