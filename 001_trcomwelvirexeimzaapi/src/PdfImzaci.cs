/*
 * Signs PDF bytes using a smart card's signing device and a chosen certificate. When timestamp
 * parameters are given, two small adapter classes are attached to the signer's events: one adds a
 * signature timestamp and, if archiving is requested, the other adds an archive timestamp. If
 * signing succeeds and archiving is requested, the method finds this signer's CMS in the output,
 * collects the timestamp authority certificate and the issuer chains, and adds LTV data through a
 * second signer call. A failed result is turned into an exception whose message prefix depends on
 * the result code.
 */
using System;
using System.Collections.Generic;
using CalvoTec.PdfSigning;
using ZalneRio;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api
{
    /// <summary>
    /// Pdf belgeleri üzerine imza atmayı sağlayan sınıftır.
    /// </summary>
    public sealed class PdfImzaci
    {

        private AkilliKart kart;
        private Sertifika imzaciSertifika;

        /// <summary>
        /// Pdf imzalayıcı nesnesi oluşturmayı sağlayan Yapıcı metottur.
        /// </summary>
        /// <param name="kart">İmzalama işlemini yapacak akıllı kartın doğru sertifika için seçilmiş halini burada kullanmamız gerekmektedir.</param>
        /// <param name="sertifika">İmzalama yapmak için kullanılan sertifikadır.</param>
        public PdfImzaci(AkilliKart kart, Sertifika sertifika)
        {
            this.kart = kart;
            this.imzaciSertifika = sertifika;
        }

        /// <summary>
        /// Imzalam yaparak imzalanmış Pdf'i döndürür.
        /// </summary>
        /// <param name="pdf">İmzalanacak Pdf belgesi.</param>
        /// <param name="parametreler">İmzalamada kullanılacak parametreler içerisinde zaman damgası ve imzalanırken atlayan/atlayamayan özellikler gibi detaylar bulunuyor.</param>
        /// <returns>İmzalı pdf belgesini döndürür.</returns>
        public byte[] Imzala(byte[] pdf, PdfImzalamaParametreleri parametreler)
        {
            // The signer is bound to the card's device and this certificate, so the card must hold
            // the matching private key.
            PdfSigner signer = new PdfSigner(kart.SigningDevice, imzaciSertifika.CertificateInfo);
            if (parametreler.ZamanDamgasiParametreleri != null)
            {
                // Archiving handlers are attached only when timestamp parameters exist. With
                // Arsivle set and no timestamp parameters, no handler is attached, but the LTV
                // block below still runs.
                if (parametreler.Arsivle)
                {
                    PdfArchiver archiver = new PdfArchiver(parametreler.ZamanDamgasiParametreleri);
                    signer.BeforeLTVZd += archiver.Archive;
                }
                PdfTimestamper ts = new PdfTimestamper(parametreler.ZamanDamgasiParametreleri);
                signer.AfterSign += ts.AddTimestamp;
            }
            // When the attached handlers run is decided by PdfSigner. The handlers only return the
            // bytes it embeds.
            PdfSigningResult sigResult = signer.Sign(pdf, parametreler.Parameters);
            
            if (sigResult.IsSuccessful && parametreler.Arsivle)
            {
                Console.WriteLine("Before Arsiv:" + DateTime.Now);
                byte[] signedPdf = sigResult.SignedPdf;
                // A match is decided by Sertifika.Equals, which compares subject DNs, and only the
                // first signer of each CMS is examined. If no CMS matches, imza stays null and the
                // following property access throws.
                List<byte[]> cmsList = PdfSigner.GetAsCMS(signedPdf);
                ImzaliVeri imzaliVeri = null;
                Imza imza = null;
                for (int i = 0; i < cmsList.Count; i++)
                {
                    imzaliVeri = new ImzaliVeri(cmsList[i]);
                    if (imzaliVeri.Imzalar[0].ImzaciSertifikasi.Equals(this.imzaciSertifika))
                    {
                        imza = imzaliVeri.Imzalar[0];
                        break;
                    }
                }

                // The list is built in this order: the TSA certificate, its chain, then the
                // signer's chain, with List.Contains skipping repeats. Only the first signature
                // timestamp is used, and tsaCertInfo stays null when there is none.
                List<CertificateInfo> extraCertsInfo = new List<CertificateInfo>();
                CertificateInfo tsaCertInfo = null;
                if (imza.ImzaZamanDamgalari != null)
                {
                    Sertifika tsaCert = imza.ImzaZamanDamgalari[0].Sertifika;
                    extraCertsInfo.Add(tsaCert.CertificateInfo);
                    tsaCertInfo = tsaCert.CertificateInfo;
                    if (tsaCert.UstKokler != null)
                    {
                        foreach (Sertifika s in tsaCert.UstKokler)
                        {
                            if (!extraCertsInfo.Contains(s.CertificateInfo))
                            {
                                extraCertsInfo.Add(s.CertificateInfo);
                            }
                        }
                    }
                }
                if (imza.ImzaciSertifikasi.UstKokler != null)
                {
                    foreach (Sertifika s in imza.ImzaciSertifikasi.UstKokler)
                    {
                        if (!extraCertsInfo.Contains(s.CertificateInfo))
                        {
                            extraCertsInfo.Add(s.CertificateInfo);
                        }
                    }
                }
                Console.WriteLine("Before AddLtv:" + DateTime.Now);
                // sigResult is replaced, so the success check below reflects the LTV step rather
                // than the original signing.
                sigResult = signer.AddLtvToSignature(signedPdf, imzaciSertifika.CertificateInfo, tsaCertInfo, extraCertsInfo, "SIL");
                Console.WriteLine("After AddLtv:" + DateTime.Now);
            }

            string errorMessage;
            if (sigResult.IsSuccessful)
            {
                return sigResult.SignedPdf;
            }
            else
            {
                errorMessage = string.Empty;
                // A code not listed below leaves the prefix empty, so the exception carries only
                // the signer's message.
                if (sigResult.ResultCode == 3)
                {
                    errorMessage = "Pdf İmzalama Hatası: ";
                }
                else if (sigResult.ResultCode == 2)
                {
                    errorMessage = "Geçersiz Sertifika Formatı: ";
                }
                else if (sigResult.ResultCode == 1)
                {
                    errorMessage = "Geçersiz Pdf Formatı: ";
                }
                else if (sigResult.ResultCode == 999)
                {
                    errorMessage = "Bilinmeyen Hata: ";
                }
                else if (sigResult.ResultCode == 4)
                {
                    errorMessage = "Bilinmeyen Pdf Hatası: ";
                }
                throw new Exception(errorMessage + sigResult.Message);
            }
        }


        /// <summary>
        /// İmzalamayı yapan akıllı kart nesnesi. (get)
        /// </summary>
        public AkilliKart Kart
        {
            get
            {
                return kart;
            }
        }

        private sealed class PdfTimestamper
        {
            private ZamanDamgasiParametreleri zdp;

            internal PdfTimestamper(ZamanDamgasiParametreleri zdp)
            {
                this.zdp = zdp;
            }
            
            /// <summary>
            /// Rebuilds the signed data with its detached signature, adds a signature timestamp,
            /// and returns the updated detached signature for the signer to embed.
            /// </summary>
            internal byte[] AddTimestamp(object sender, byte[] signedData, byte[] detachedSignature)
            {
               
                ImzaliVeri imzaliVeri = new ImzaliVeri(signedData, detachedSignature);
                ZamanDamgaci.ImzaZamanDamgasiEkle(imzaliVeri, zdp);
                return imzaliVeri.AyrikImzaDegeri;

            }
        }

        private sealed class PdfArchiver
        {
            private ZamanDamgasiParametreleri zdp;

            internal PdfArchiver(ZamanDamgasiParametreleri zdp)
            {
                this.zdp = zdp;
            }
            
            /// <summary>
            /// Timestamps the bytes the signer passes in and returns only the raw timestamp token.
            /// </summary>
            internal byte[] Archive(object sender, byte[] dataToLTVZd)
            {
                return ZamanDamgaci.ZamanDamgasiEkle(dataToLTVZd, zdp).ZamanDamgasi.Veri;
            }

        }

    }

}
