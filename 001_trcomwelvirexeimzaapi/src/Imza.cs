/*
 * Wraps one signature of a signed document, a library SignatureInfo plus the ImzaliVeri it was
 * read from, and turns its attributes, certificate, timestamps and serial signatures into API
 * objects. Getters read signatureInfo on every call and build fresh wrappers, returning null for a
 * missing optional attribute or an empty collection. Serial signatures are wrapped with the same
 * imzaliVeri, and the CAdES conversion methods walk that tree by recursing through SeriImzalar.
 * Signing, validation, timestamp and archive operations reach a Lisans.LisansKontroluYap check for
 * their license type before delegating to the library.
 */
using System;
using System.Collections.Generic;
using CalvoTec.Archive;
using ZalneRio;
using Welvirex.CryptoHW;
using tr.com.welvirex.eimza.api.araclar;
using BelmeTo;
using BelmeTo.ESF;
using CalvoTec.TimeStamp;
using ZalveRia;



namespace tr.com.welvirex.eimza.api
{
    /// <summary>
    /// Bir imzayı temsil eder.
    /// </summary>
    public sealed class Imza : Arsivlenebilir
    {

        /// <summary>
        /// Library-level signature that every property reads from and every conversion, signing and
        /// archive call changes in place.
        /// </summary>
        SignatureInfo signatureInfo;
        /// <summary>
        /// Signed data this signature belongs to; passed unchanged to every serial signature
        /// wrapper built from this one.
        /// </summary>
        ImzaliVeri imzaliVeri;
        

        /// <summary>
        /// Stores both references without checks, so a null signatureInfo only fails on the first
        /// member access.
        /// </summary>
        internal Imza(SignatureInfo signatureInfo, ImzaliVeri imzaliVeri)
        {

            this.signatureInfo = signatureInfo;
            this.imzaliVeri = imzaliVeri;
        }

        internal SignatureInfo SignatureInfo
        {
            get { return signatureInfo; }
        }

        /// <summary>
        /// İmzalı Veriyi döndürür.
        /// </summary>
        public ImzaliVeri ImzaliVeri
        {
            get
            {
                return imzaliVeri;
            }
        }

        /// <summary>
        /// İmzalayan tarafından imzaya eklenmiş olan imzalama zamanını döndürür.
        /// </summary>
        public DateTime BeyanEdilenImzalamaTarihi
        {
            get
            {
                // The value comes straight from the attribute; use ImzalamaTarihiBeyanEdilmisMi to
                // know whether the attribute is present at all.
                return signatureInfo.SigningTimeAttrValue;
            }
        }

        /// <summary>
        /// İmzalayan tarafından imzaya imzalama zamanı eklenmiş mi?
        /// </summary>
        public bool ImzalamaTarihiBeyanEdilmisMi
        {
            get
            {
                return signatureInfo.HasSigningTimeAttribute;
            }
        }

        /// <summary>
        /// İmzalama zamanını döndürür.
        /// </summary>
        public DateTime ImzalamaZamani
        {
            get
            {
                // The level is read from the process-wide default settings on every call, so
                // changing VarsayilanAyarlar.Config.SigningTimeLevel changes this result even when
                // validation ran with other ApiAyarlari.
                return signatureInfo.GetSigningTime(tr.com.welvirex.eimza.api.araclar.ApiAyarlari.VarsayilanAyarlar.Config.SigningTimeLevel);
            }
        }
        /// <summary>
        /// İmza tipini alır.
        /// </summary>
        public ImzaTipi Tip
        {
            get
            {
                // Plain numeric cast, so ImzaTipi and the library's signature type must keep
                // matching values; an unmatched value becomes an unnamed enum value, not an
                // exception.
                return (ImzaTipi)signatureInfo.SignatureType;
            }
        }

        /// <summary>
        /// İmza algoritmasını alır.
        /// </summary>
        public string ImzaAlgoritmasi
        {
            get
            {
                return signatureInfo.SignatureAlgorithm;
            }
        }

        /// <summary>
        /// İmzacı sertifikasını döndürür.
        /// </summary>
        public Sertifika ImzaciSertifikasi
        {
            get
            {
                // Builds a new Sertifika from the raw certificate bytes on each read, so two reads
                // give two distinct objects.
                return new Sertifika(signatureInfo.Certificate.RawData);
            }
        }

        /// <summary>
        /// İmza değerini döndürür.
        /// </summary>
        public byte[] ImzaDegeri
        {
            get
            {
                // ImzaliVeri.ImzaSil passes this value to RemoveSignature to pick which signature
                // to remove.
                return signatureInfo.SignatureValue;
            }
        }

        /// <summary>
        /// İmzaya eklenmiş imzacı konumu özelliğini döndürür.
        /// </summary>
        public ImzaciKonumu ImzaciKonumu
        {
            get
            {
                SignerLocation signerLocation = signatureInfo.GetSignerLocation();
                
                // No signer location attribute on the signature means null here rather than an
                // empty ImzaciKonumu.
                if (signerLocation == null)
                    return null;

                string ulke = null;                
                // Country and locality are each optional; a missing one stays null in the result.
                if (signerLocation.CountryName != null)
					ulke = BelmeTo.Utils.getStringValue( signerLocation.CountryName);


                string yerel = null;
                if (signerLocation.LocalityName != null)
					yerel = BelmeTo.Utils.getStringValue( signerLocation.LocalityName);

                string[] postaAdresi = null;
                // A missing or empty postal address list gives a null array, not a zero-length
                // one.
                if (signerLocation.PostalAdddress != null && signerLocation.PostalAdddress.Count > 0)
                {
                    postaAdresi = new string[signerLocation.PostalAdddress.Count];
                    for (int i = 0; i < postaAdresi.Length; i++)
                    {
						// Lines are converted one by one and keep their order, so three address
						// lines become a three-element array.
						postaAdresi[i] = BelmeTo.Utils.getStringValue( signerLocation.PostalAdddress[i]);
                    }
                }

                return new ImzaciKonumu(ulke, yerel, postaAdresi);
            }
        }

        /// <summary>
        /// İmzaya eklenmiş içerik referansı özelliğini döndürür.
        /// </summary>
        public IcerikReferansi IcerikReferansi
        {
            get
            {
                ContentReference cr = signatureInfo.GetContentReference();
                // Null when the signature carries no content reference attribute.
                if (cr == null)
                    return null;

                // Content type, identifier and originator signature value are read without null
                // checks, so all three are expected once the attribute exists.
                string icerikTipi = cr.ContentType.Value;
                // The identifier must be an AsnOctetString at runtime for this cast to succeed.
                byte[] icerikTanimlayici = ((AsnOctetString)cr.SignedContentIdentifier).Octet;
                byte[] kaynakImzaDegeri = (cr.OriginatorSignatureValue).Octet;

                return new IcerikReferansi(icerikTipi,icerikTanimlayici, kaynakImzaDegeri);
                
            }
        }

        /// <summary>
        /// İmzaya eklenmiş imza amacı özelliğini döndürür.
        /// </summary>
        public ImzaAmaci ImzaAmaci
        {
            get
            {
                CommitmentTypeIndication cti = signatureInfo.GetCommitmentType();
                
                if (cti == null)
                    return null;

                // Only the commitment type identifier's value is passed to ImzaAmaci.
                return new ImzaAmaci(cti.CommitmentTypeId.Value);
            }
        }

        /// <summary>
        /// İmzaya eklenmiş içerik ipuçları özelliğini döndürür.
        /// </summary>
        public IcerikIpuclari IcerikIpuclari
        {
            get
            {
                ContentHints ci = signatureInfo.GetContentHints();

                if (ci == null)
                    return null;

                // Content type and description are both dereferenced directly, so a hints
                // attribute without a description raises NullReferenceException.
                string icerikTipi = ci.ContentType.Value;
                String aciklama = ci.ContentDescription.Value;

                return new IcerikIpuclari(icerikTipi,aciklama);
            }
        }

        /// <summary>
        /// İmzaya eklenmiş içerik tanımlayıcı özelliğini döndürür.
        /// </summary>
        public byte[] IcerikTanimlayici
        {
            get
            {
                ContentIdentifier ci = signatureInfo.GetContentIdentifier();

                if (ci == null)
                    return null;

                // The identifier attribute is read as an octet string and its raw bytes are
                // returned.
                return ((AsnOctetString)ci).Octet;
            }
        }

        /// <summary>
        /// Bu imzaya paralel eklenmiş seri imzaları döndürür.
        /// </summary>
        public Imza[] SeriImzalar
        {
            get
            {
                // Returns null, not an empty array, when there are no serial signatures; the
                // conversion methods below rely on this null check.
                if (signatureInfo.SignatureInfos.Count == 0)
                    return null;

                List<Imza> seriImzalar = new List<Imza>();
                // The loop variable shadows the field; this.signatureInfo is the parent whose
                // children are being wrapped, each with the parent's imzaliVeri.
                foreach (SignatureInfo signatureInfo in this.signatureInfo.SignatureInfos)
                {
                    seriImzalar.Add(new Imza(signatureInfo, imzaliVeri));
                }

                return seriImzalar.ToArray();

            }

        }

        /// <summary>
        /// Bu imzaya imzalama zamanı özelliği referans gösterilerek eklenmiş zaman damgalarını döndürür.
        /// </summary>
        public ZamanDamgasi[] ImzaZamanDamgalari
        {
            get
            {
                // Only timestamps of type Signature are returned.
                return getTimeStamps(TimeStampType.Signature);
            }
        }

        /// <summary>
        /// Bu imzaya imzalanan içerik zaman özelliği referans gösterilerek eklenmiş zaman damgalarını döndürür.
        /// </summary>
        public ZamanDamgasi[] IcerikZamanDamgalari
        {
            get
            {
                // Only timestamps of type Content are returned.
                return getTimeStamps(TimeStampType.Content);
            }
        }

        /// <summary>
        /// A null type reads the unfiltered TimeStamps list, any other value asks GetTimeStamps for
        /// that type; an empty result gives null, so a signature without archive timestamps yields
        /// null from ArsivZamanDamgalari.
        /// </summary>
        private ZamanDamgasi[] getTimeStamps(TimeStampType? type)
        {

            List<TimeStampValues> zds = null;
            if (type == null) // all time stamps
            {
                zds = signatureInfo.TimeStamps;
            }
            else
            {
                zds =
                    signatureInfo.GetTimeStamps(type.Value);
            }

            if (zds.Count == 0)
                return null;

            List<ZamanDamgasi> zamanDamgalari = new List<ZamanDamgasi>();

            foreach (TimeStampValues timeStampValues in zds)
            {
                zamanDamgalari.Add(new ZamanDamgasi(timeStampValues));
            }

            return zamanDamgalari.ToArray();
            
        }

        /// <summary>
        /// İmza hakkındaki bilgiyi bir XML olarak string formatında döndürür.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The XML text is produced entirely by SignatureInfo.ToString.
            return signatureInfo.ToString();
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
        public void SeriImzaEkle(AkilliKart kart, Sertifika sertifika)
        {
            // Null parameters send the three-argument overload to its SHA1 branch with no signing
            // time attribute.
            SeriImzaEkle(kart, sertifika, null);
        }

		#endregion
        #endregion

        /// <summary>
        /// Acts only when this signature is ESXLONG; children are visited only in that case, and
        /// each child first tries the ESXLONG conversion and then the ESXLONGTYPE1 one, each
        /// guarded by the child's own current type.
        /// </summary>
        internal void CAdESXLongToEST()
        {
            if (Tip == ImzaTipi.ESXLONG)
            {
                this.signatureInfo.CAdESXLongToEST();

                // SeriImzalar builds new wrappers on each read, so the null check and the loop
                // each build their own array.
                if (SeriImzalar != null)
                {
                    foreach (Imza seriImza in SeriImzalar)
                    {
                        seriImza.CAdESXLongToEST();
                        seriImza.CAdEST1ToEST();
                    }
                }
            }
        }

        /// <summary>
        /// A root that is not ESXLONG is left alone together with all its children, whatever their
        /// types.
        /// </summary>
        internal void CAdESXLongToBES()
        {
            if (Tip == ImzaTipi.ESXLONG)
            {
                this.signatureInfo.CAdESXLongToBES();

                if (SeriImzalar != null)
                {
                    foreach (Imza seriImza in SeriImzalar)
                    {
                        seriImza.CAdESXLongToBES();
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for EST signatures: only children of an EST parent are considered, and each
        /// one converts only if it is EST itself.
        /// </summary>
        internal void CAdESESTToBES()
        {
            if (Tip == ImzaTipi.EST)
            {
                this.signatureInfo.CAdESESTToBES();

                if (SeriImzalar != null)
                {
                    foreach (Imza seriImza in SeriImzalar)
                    {
                        seriImza.CAdESESTToBES();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the conversions, this touches only this signature and never its serial
        /// signatures.
        /// </summary>
        internal void FixArchive()
        {
            if (Tip == ImzaTipi.ESXLONG)
            {
                this.signatureInfo.FixArchive();
            }
        }

        /// <summary>
        /// Converts ESXLONGTYPE1 signatures and, under such a parent, every child that is
        /// ESXLONGTYPE1 too.
        /// </summary>
        internal void CAdEST1ToEST()
        {
            if (Tip == ImzaTipi.ESXLONGTYPE1)
            {
                this.signatureInfo.CAdEST1ToEST();

                if (SeriImzalar != null)
                {
                    foreach (Imza seriImza in SeriImzalar)
                    {
                        seriImza.CAdEST1ToEST();
                    }
                }
            }
        }

        #region Paralel İmza Ekleme
        #region Paralel İmza Ekleme

		/// <summary>
        /// Bu imzaya paralel bir imza ekler.
        /// </summary>
        /// <param name="kart">Bu imzaya paralel imzayı atan akıllı kart</param>
        /// <param name="sertifika">Bu imzaya paralel imzayı atan sertifika.</param>
        /// <param name="parametreler">Paralel imza atılırken sistemde kullanılacak olan özet ve diğer parametreler.</param>
        /// <remarks>
        /// Bu metod ile imza atıldığında akıllı kart PIN kod isteyecektir.
        /// </remarks>
        /// 
        public void SeriImzaEkle(AkilliKart kart, Sertifika sertifika, ImzalamaParametreleri parametreler)
        {
            // The license check runs before the certificate check, so a missing signing license
            // fails first.
            Lisans.LisansKontroluYap(LisansTipi.Imzalama);
            // The certificate must report that it can sign; otherwise a generic Exception is
            // thrown before any card access.
            if (!sertifika.ImzalamaYapabilirMi)
            {
                throw new Exception("Bir sertifika ile imzalama yapabilmek için sertifikanın kapalı anahtarının ve kendisinin aynı akıllı kart içersinde yer alması gerekmektedir!");
            }
            // The signature provider is bound to the card's signing device and this certificate.
            ISignatureProvider signatureProvider = new DeviceSignFactory(kart.SigningDevice).GetInstance(sertifika.CertificateInfo);
            List<Pkcs9Attribute> signedAttributes = new List<Pkcs9Attribute>();
            
            // With parameters, the digest follows OzetAlgoritmasi, and a signing time attribute is
            // added only after the ImzalamaZamani setter has been called.
            if (parametreler != null)
            {
                signatureProvider.SetDigest(Ozet.CreateDigestor(parametreler.OzetAlgoritmasi));

                if (parametreler.ImzalamaZamaniEklenecekMi) {
                    signedAttributes.Add(new SigningTimeAttr(parametreler.ImzalamaZamani));
                }
            }
            else
            {
                // Without parameters the digest defaults to SHA1 and the signed attribute list
                // stays empty.
                signatureProvider.SetDigest(Ozet.CreateDigestor(OzetTipi.SHA1));
            }           

            // The new signature is made through this signature's SignatureInfo, not through the
            // document as ImzaliVeri.ParalelImzaEkle does.
            signatureInfo.SignOver(signatureProvider, signedAttributes);
            
            
        }

        #endregion
        #endregion

        /// <summary>
        /// Supplied settings, with serial signatures validated as well.
        /// </summary>
        internal override KontrolBilgisi GecerliliginiKontrolEt(ApiAyarlari ayarlar)
        {
            return GecerliliginiKontrolEt(ayarlar, true);
        }

        /// <summary>
        /// Default settings, with serial signatures validated as well.
        /// </summary>
        internal override KontrolBilgisi GecerliliginiKontrolEt()
        {
            return GecerliliginiKontrolEt(tr.com.welvirex.eimza.api.araclar.ApiAyarlari.VarsayilanAyarlar, true);
        }

        internal KontrolBilgisi GecerliliginiKontrolEt(bool seriImzalariKontrolEt)
        {
            // Caller chooses only the serial flag; settings come from VarsayilanAyarlar.
            return GecerliliginiKontrolEt(tr.com.welvirex.eimza.api.araclar.ApiAyarlari.VarsayilanAyarlar, seriImzalariKontrolEt);
        }


        /// <summary>
        /// All overloads end here: license check, then a validator for this signature configured
        /// with the settings' Config and the serial flag.
        /// </summary>
        internal KontrolBilgisi GecerliliginiKontrolEt(ApiAyarlari ayarlar, bool seriImzalariKontrolEt)
        {
            Lisans.LisansKontroluYap(LisansTipi.Dogrulama);

            CalvoTec.SignatureValidator signatureValidator = new CalvoTec.SignatureValidator(signatureInfo);
            signatureValidator.ValidateSerialSignatures = seriImzalariKontrolEt;
            signatureValidator.Config = ayarlar.Config;

            // The validator's result is wrapped in a KontrolBilgisi using a new
            // VerificationProvider.
            return new KontrolBilgisi(signatureValidator.Validate(new VerificationProvider()));
        }

        internal ZamanDamgasi[] ZamanDamgalari
        {
            get
            {
                // Even reading timestamps needs the archiving license; null type means the
                // unfiltered list.
                Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
                return getTimeStamps(null);
            }
        }

        internal ZamanDamgasi[] ReferanslarZamanDamgalari
        {
            get
            {
                Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
                // Returns only CAdES_X_T2 timestamps.
                return getTimeStamps(TimeStampType.CAdES_X_T2);
            }
        }

        internal ZamanDamgasi[] ImzaVeReferanslarZamanDamgalari
        {
            get
            {
                Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
                // Returns only CAdES_X_T1 timestamps.
                return getTimeStamps(TimeStampType.CAdES_X_T1);
            }
        }

        internal ZamanDamgasi[] ArsivZamanDamgalari
        {
            get
            {
                Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
                // Returns only Archive timestamps.
                return getTimeStamps(TimeStampType.Archive);
            }
        }

        internal override void ZamanDamgasiEkle(ZamanDamgasiParametreleri parametreler)
        {
            Lisans.LisansKontroluYap(LisansTipi.ZamanDamgasi);
            // ZamanDamgasiTipi is cast through int to TimeStampType, so both enums must keep the
            // same numeric values; the handler comes from createTsHandler with the given
            // parameters.
            ArchiveManager.DefaultInstance.AddTimeStamp(signatureInfo, createTsHandler(parametreler), (TimeStampType)(int)parametreler.ZamanDamgasiTipi);
        }

        internal override void ArsivReferanslariniEkle()
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            // Uses the shared ArchiveManager.DefaultInstance and changes signatureInfo in place.
            ArchiveManager.DefaultInstance.AddArchiveReferences(signatureInfo);
        }

        internal override void ArsivDegerleriniEkle()
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            // Same shared manager, adding archive values to this signature.
            ArchiveManager.DefaultInstance.AddArchiveValues(signatureInfo);
        }

        internal override void ArsivReferansVeDegerleriniEkle(DateTime kontrolZamani)
        {
            Lisans.LisansKontroluYap(LisansTipi.Arsivleme);
            // The control time is passed through unchanged to the archive manager.
            ArchiveManager.DefaultInstance.AddArchiveReferencesAndValues(signatureInfo, kontrolZamani);
        }
    }
}
