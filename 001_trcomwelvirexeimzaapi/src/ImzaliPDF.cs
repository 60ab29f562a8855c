using System;
using System.Collections.Generic;
using tr.com.welvirex.eimza.api.araclar;
using CalvoTec.PdfSigning;
using ZalneRio;

namespace tr.com.welvirex.eimza.api
{
    /// <summary>
    /// PDF formatında imzalanarak oluşturulmuş belgeleri temsil eder.
    /// </summary>
    /// <example>Aşağıdaki örnek kullanıcıdan PIN alarak PDF içersindeki imzaları listeler.
    /// <code>
    ///        string filename = @"imzali.pdf";
    ///
    ///        FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
    ///        byte[] data = new byte[fs.Length];
    ///        fs.Read(data, 0, (int)fs.Length);
    ///        fs.Close();
    ///
    ///      
    ///
    ///        ImzaliPdf imzaliPdf = new ImzaliPdf(data);
    ///        if (!imzaliPdf.ImzaliMi)
    ///        {
    ///            return;
    ///        }
    ///        if (imzaliPdf.Imzalar.Length == 0)
    ///        {
    ///            return;
    ///        }
    ///
    ///        KontrolBilgisi kontrolBilgisi = imzaliPdf.GecerliliginiKontrolEt();
    ///
    ///        Sonuc sonuc = kontrolBilgisi.Sonuc;
    ///        Imza[] imzalar = imzaliPdf.Imzalar;
    ///
    ///        for (int i = 0; i < imzalar.Length; i++)
    ///        {
    ///            Imza imza = imzalar[i];
    ///
    ///            Sertifika sertifika = imza.ImzaciSertifikasi;
    ///            bool imzaciEIMZAKullanictisiMi = sertifika.KullaniciTipleriKonrolEt(KarakterSetleri.Turkce, Api.Araclar.GercekTuzelKullaniciTipi.EImzaKullanicisi) != null;
    ///
    ///            Console.WriteLine("{0}. imzayı " + sertifika.KokSertifikaId + " kök sertifika id si ile atan " + sertifika.KisiIsmi + " isimli sertifika sahibi EImza kullanıcısı mı ? "
    ///                    + imzaciEIMZAKullanictisiMi, i + 1);
    ///            Console.WriteLine(sonuc);
    ///        }
    ///
    /// </code>
    /// </example>
    public class ImzaliPdf
    {
        /// <summary>
        /// The original bytes are kept so GecerliliginiKontrolEt can parse the PDF again for
        /// validation.
        /// </summary>
        private byte[] pdfDocument;

        #region Constructors
        #region Constructors

		/// <summary>
        /// Yeni bir imzalı PDF nesnesi oluşturur.
		/// </summary>
		/// <param name="pdfBytes">PDF dosyasına ilişkin otokleri dizi.</param>
        public ImzaliPdf(byte[] pdfBytes)
        {
            this.pdfDocument = pdfBytes;
            // If the PDF has no CMS signatures, Imzalar stays null. ImzaliMi uses that null to
            // report an unsigned PDF.
            initializeSignatures(pdfBytes);
        }

		#endregion
        #endregion

        #region PDF özellikleri
        #region PDF özellikleri

		/// <summary>
        /// PDF içersinde bulunan imzaları döndürür.
		/// </summary>
        public Imza[] Imzalar
        {
            get;
            private set;
        }

		/// <summary>
        /// PDF içersinde belirtilmiş olan imza zamanlarını döndürür.
		/// </summary>
        public DateTime[] ImzaZamani
        {
            get;
            private set;
        }

		/// <summary>
        /// PDF içersinde bulunan zaman damgalarını döndürür.
		/// </summary>
        public ZamanDamgasi[] ZamanDamgalari
        {
            get;
            private set;
        }

		/// <summary>
        /// PDF imzalanmış mı ?
	    /// </summary>
	    public bool ImzaliMi
	    {
            get { return Imzalar != null; }
	    }

	    #endregion
        #endregion

        /// <summary>
        /// PDF imzalarını ve içerisindeki zaman damgalarını kontrol eder ve PDF anlık zaman damgasını bir sonuç olarak döndürür.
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
        ///private void MyMethod(byte[] pdf, bool ca){
        ///   
        ///   ImzaliPdf imzaliPDF = new ImzaliPdf(pdf);
        ///   KontrolBilgisi kB = imzaliPDF.GecerliliginiKontrolEt();
        ///
        ///   Sonuc sonuc = kB.Sonuc;
        ///   SonuclariYazdir(sonuc);
        ///   
        /// }
        /// </para>
        /// </para>
        /// </remarks>
        /// <returns>İmzalanan verinin kontrol bilgisini geri dönderir.</returns>  
        public KontrolBilgisi GecerliliginiKontrolEt()
        {
            // These empty lists are replaced through the out arguments.
            List<byte[]> crls = new List<byte[]>();
            List<byte[]> ocspResponses = new List<byte[]>();
            PdfSignerInfo[] pdfSignerInfoes = PdfSigner.validate(pdfDocument,out crls, out ocspResponses);
            // CRLs embedded in the PDF are put into the shared default settings, so revocation
            // checks during this validation can find them. This changes global state for the
            // duration of the call.
            tr.com.welvirex.eimza.api.araclar.ApiAyarlari.VarsayilanAyarlar.OzelSilBulucu = new pdfimza.PdfCrlFinder(crls);

            Result result = new Result(this);

            // A first pass counts the entries so the arrays can be sized exactly. For example, 2
            // signatures and 1 time stamp give arrays of length 2 and 1.
            int zamanDamgaSayisi = 0;
            int imzaSayisi = 0;
            foreach (PdfSignerInfo psi in pdfSignerInfoes)
            {
                if (psi.IsTimeStamp)
                    zamanDamgaSayisi++;
                else
                {
                    imzaSayisi++;
                }
            }

            // Imzalar is replaced only when at least one signature exists; otherwise the value
            // from construction stays. ImzaZamani and ZamanDamgalari always get new arrays, which
            // may be empty.
            if (imzaSayisi > 0)
                Imzalar = new Imza[imzaSayisi];

            ImzaZamani = new DateTime[imzaSayisi];
            ZamanDamgalari = new ZamanDamgasi[zamanDamgaSayisi];

            int indexImza = 0;
            int indexZamanDamgasi = 0;
            foreach (PdfSignerInfo psi in pdfSignerInfoes)
            {
                if (psi.IsTimeStamp)
                {
                    ZamanDamgalari[indexZamanDamgasi] = new ZamanDamgasi(TimeStampValues.Create(psi.SignatureValue, psi.SignedData));
                    KontrolBilgisi kBTs = ZamanDamgalari[indexZamanDamgasi].GecerliliginiKontrolEt();
                    result.AddInnerResult(kBTs.Result);
                    // Validation stops at the first entry whose result is not GECERLI. The result
                    // then holds only the entries checked so far, later array slots stay null, and
                    // the CRL finder set above is not reset.
                    if (kBTs.GecerlilikTipi != GecerlilikTipi.GECERLI)
                    {
                        return new KontrolBilgisi(result);
                    }

                    indexZamanDamgasi++;
                }
                else
                {
                    // Each signature entry is treated as a detached signature over its signed PDF
                    // bytes. Only the first signature of each is used.
                    ImzaliVeri iv = new ImzaliVeri(psi.SignedData, psi.SignatureValue);
                    Imza im = iv.Imzalar[0];
                   
                    KontrolBilgisi kBImza = iv.GecerliliginiKontrolEt();
                    result.AddInnerResult(kBImza.Result);

                    Imzalar[indexImza] = iv.Imzalar[0];
                    ImzaZamani[indexImza] = psi.SignatureDate;
                    indexImza++;
                    if (kBImza.GecerlilikTipi != GecerlilikTipi.GECERLI)
                    {
                        return new KontrolBilgisi(result);
                    }
                }
            }
            // An empty finder is put back so later validations do not use this PDF's CRLs.
            tr.com.welvirex.eimza.api.araclar.ApiAyarlari.VarsayilanAyarlar.OzelSilBulucu = new pdfimza.PdfCrlFinder(new List<byte[]>());
            return new KontrolBilgisi(result);
        }
        /// <summary>
        /// Only the first signature of each embedded CMS structure is kept.
        /// </summary>
        private void initializeSignatures(byte[] content)
        {
            List<byte[]> signatures = PdfSigner.GetAsCMS(content);

            if (signatures.Count == 0) {
                return;
            }

			Imzalar = new Imza[signatures.Count];
            ImzaliVeri imzaliVeri = null;
            for (int i = 0; i < signatures.Count; i++) {
                imzaliVeri = new ImzaliVeri(signatures[i]);
                
                Imzalar[i] = imzaliVeri.Imzalar[0];

            }
        }
    }
}
