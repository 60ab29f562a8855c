/*
 * Gathers static helpers for CMS (PKCS#7) signing, smart-card PIN management, hex and Base64
 * conversion, and XML handling. The class has no fields, so no state is shared between calls. In
 * the card signing path, imzaliOzellikleriOlustur encodes the signed attributes and ayrikImzala
 * has the card sign those bytes. ayrikImzala then builds a SignerInfo and a detached SignedData
 * through buildSignerInfo and buildSignedData and wraps them in a ContentInfo. SeriImzala makes
 * the same structure for a counter signature, and SeriImzaEkle grafts it onto an existing signer,
 * while ImzalariBirlestir merges several signed documents over one content. The public
 * ImzaliOzellikleriOlustur and ImzaliVeriOlustur overloads split this into steps, so that the
 * signature value can be produced elsewhere and assembled afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.X509;
using Welvirex.CardUs;
using SeltaTo.DataTypes;
using SeltaTo.Exceptions;
using SeltaTo.Flags;
using ZalneRio;
using ZalneRio.Parsing;
using Welvirex.CryptoHW;
using Welvirex.CryptoHW.SlibWrapper;
using Welvirex.Math;
using Org.BouncyCastle.Math;
using CalvoTec.Helper;
using CalvoTec.Mobile;
using CalvoTec.Validation.Root;
using ZalveRia;
using AlgorithmIdentifier = BelmeTo.AlgorithmIdentifier;
using Attribute = BelmeTo.X509.Attribute;
using Certificate = BelmeTo.X509.Certificate;
using BelmeTo.Pkcs1;
using SeltaTo;
using SubjectPublicKeyInfo = BelmeTo.X509.SubjectPublicKeyInfo;
using System.Linq;

namespace tr.com.welvirex.eimza.api.araclar
{
    /// <summary>
    /// Base64 dönüşüm, şifre değiştirme, şifre açma, e-imza oluşturma vb işlemleri 
    /// kolay adımlarla yapabilmek amacıyla bu aracı sınıfta bir araya toplamıştır.
    /// </summary>
    public static class AracKutusu
    {
        /// <summary>
        /// byte[] dizisindeki bytelari base64'e cevirir
        /// </summary>
        /// <param name="data">Base64'e cevirilecek veri</param>
        /// <returns>Base64 metin</returns>
        public static String Base64StringeCevir(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Base64'lenmiş veriyi okur
        /// </summary>
        /// <param name="data">Base64'lenmiş veri</param>
        /// <returns>Base64'ü önceden kaldırılmış veri</returns>
        public static byte[] Base64StringtenOku(String data)
        {
            return Convert.FromBase64String(data);
        }

        /// <summary>
        /// Specified byte dizisini hexa decimal'e cevirir
        /// </summary>
        /// <param name="data">Hexa decimal'e çevrilecek dizi</param>
        /// <returns>Boşlukla ayrılmış hexa sayılar</returns>
        public static String HexaDecimalStringeCevir(byte[] data)
        {
            // BitConverter yields upper-case pairs joined by dashes, for example "0A-1B-FF". The
            // result becomes "0a 1b ff", which HexaDecimalByteCevir can read back.
            return BitConverter.ToString(data).ToLower().Replace("-", " ");
        }

        /// <summary>
        /// Tire veya boşlukla ayrılmış hexa decimal dizginin byte[] dizisine dönüştürülmesini sağlar
        /// </summary>
        /// <param name="data">Tire veya boşlukla ayrılmış hexa decimal dizgi</param>
        /// <returns>Byte[] dizisi</returns>
        public static byte[] HexaDecimalByteCevir(string data)
        {
            // Dashes and spaces are stripped before parsing, so "0a-1B ff" becomes "0A1BFF" and
            // decodes to { 0x0A, 0x1B, 0xFF }. An empty string gives an empty array.
            string normalString = data.Replace("-", "").Replace(" ", "").ToUpper();
            // After separators are removed, an odd count means a half byte is left over, as in
            // "ABC". That case is rejected here rather than silently dropping the last digit.
            if (normalString.Length%2 != 0)
                throw new ArgumentException("Geçersiz hex yapısı: "+data);

            byte[] binaryEquivalent = new byte[normalString.Length/2];
            for (int i = 0; i < binaryEquivalent.Length; i++)
            {
                var hexByte = normalString.Substring(i*2, 2);
                // Each byte comes from two consecutive characters at offset i*2. A non-hex pair
                // such as "ZZ" makes Byte.Parse throw a FormatException.
                binaryEquivalent[i] = Byte.Parse(hexByte, System.Globalization.NumberStyles.HexNumber);
            }
            return binaryEquivalent;
        }

        /// <summary>
        /// Akıllı kart üzerindeki PIN kodunu değiştirmeye yarayan metot
        /// </summary>
        /// <param name="kart">PİN kodu değiştirilecek kart referansı</param>
        /// <param name="eskiPin">Kartın eski pin kodu</param>
        /// <param name="yeniPin">Kartın yeni pin kodu</param>
        public static void PinKoduDegistir(AkilliKart kart, string eskiPin, string yeniPin)
        {
            // PIN değiştirme olayı

            try
            {
                // The old PIN must open a session before TokenManager will accept a change. A
                // refused login becomes a KartHatasi.
                if (!kart.OturumAc(eskiPin))
                {
                    throw new KartHatasi(new CardusException("Hatalı PIN Kodu!"));
                }

                // Metot donus degerini sebebi ne olursa olsun kontrol edelim
                Result sonuc = new TokenManager(kart.SigningDevice).SetPin(kart.SlotId, eskiPin, yeniPin); 
                // A failed SetPin does not throw by itself; any non-success code is turned into an
                // exception that carries the device message.
                if (sonuc.Code != ResultCode.Success)
                    throw new Exception(sonuc.Message);
            }
            finally
            {
                // The session is closed in finally. This also runs when OturumAc returned false or
                // threw, so the card is never left logged in after this method.
                kart.OturumKapat();
            }
        }

        /// <summary>
        /// Akıllı kartı PUK kodu ile açmaya yarayan metot
        /// </summary>
        /// <param name="kart">PUK kodu ile açılacak kart referansı</param>
        /// <param name="pukKodu">Kart sahibinin PUK kodu</param>
        /// <param name="yeniPin">Kart sahibinin yeni PIN kodu</param>
        public static void PinKoduAc(AkilliKart kart, string pukKodu, string yeniPin)
        {
            // PUK ile PIN açma olayı
            Result sonuc = new TokenManager(kart.SigningDevice).InitializePin(kart.SlotId, pukKodu, yeniPin);

            // Metot donus degerini sebebi ne olursa olsun kontrol edelim
            if (sonuc.Code != ResultCode.Success)
                throw new Exception(sonuc.Message);
        }

        /// <summary>
        /// Kart üzerinde bulunan özel anahtar ile imzalama gerçekleştiren metot
        /// </summary>
        /// <param name="kart">İmza atmak için kullanılacak akıllı kart referansı</param>
        /// <param name="sertifika">Kart sahibine ait sertifika</param>
        /// <param name="mesajOzeti">İmzalanacak verinin özet değeri</param>
        /// <returns>İmzalanmış hali döndürülür</returns>
        public static byte[] AyrikImzala(AkilliKart kart, Sertifika sertifika, byte[] mesajOzeti)
        {
            // Uses SHA1 as the digest type when the caller names none.
            return AyrikImzala(kart, sertifika, mesajOzeti, OzetTipi.SHA1);
        }

        /// <summary>
        /// Kart üzerinde bulunan özel anahtar ile imzalama gerçekleştiren metot
        /// </summary>
        /// <param name="kart">İmza atmak için kullanılacak akıllı kart referansı</param>
        /// <param name="sertifika">Kart sahibine ait sertifika</param>
        /// <param name="mesajOzeti">İmzalanacak verinin özet değeri</param>
        /// <param name="ozetTipi">Kullanılacak hash yöntemi</param>
        /// <returns>İmzalanmış hali döndürülür</returns>
        public static byte[] AyrikImzala(AkilliKart kart, Sertifika sertifika, byte[] mesajOzeti, OzetTipi ozetTipi)
        {
            // Both flags are true, so the signed attributes carry a signing time and a
            // content-type attribute next to the message digest of mesajOzeti. The
            // signing-certificate attribute is always hashed with SHA1, whatever ozetTipi is.
            byte[] dtbs = imzaliOzellikleriOlustur(sertifika, mesajOzeti, true, true);
            return ayrikImzala(kart, sertifika, ozetTipi, dtbs);
        }

        /// <summary>
        /// Bir veriye attılmış imzaları
        /// birleştirip tek bir veri olarak döndürür
        /// </summary>
        /// <param name="imzaliVeriler">Birleştirilecek imzalı belge referansları</param>
        /// <returns>Birleştirilmiş imzalar</returns>
        public static ImzaliVeri ImzalariBirlestir(params ImzaliVeri[] imzaliVeriler)
        {
            // Only the content of the first input that carries one is used. Content held by later
            // inputs is not compared with it, and an empty argument list leads to the exception
            // below.
            byte[] icerik = null;

            foreach (ImzaliVeri imzaliVeri in imzaliVeriler)
                if (imzaliVeri.ImzalananBelgeIcerigi != null)
                {
                    icerik = imzaliVeri.ImzalananBelgeIcerigi;
                    break;
                }

            if (icerik == null)
                throw new Exception("İmzalanan belge içeriği bulunamadı!");

            // These lists remember what has already been copied into the merged SignedData.
            // Certificates and CRLs are keyed by the lower-case hex SHA1 of their encoding, and
            // digest algorithms by their OID text.
            var digestAlgorithms = new List<string>();
            var certificates = new List<string>();
            var revocations = new List<string>();

            var ssd = new SignedData();
            // A CMS ContentInfo holds its content under an explicit [0] tag. The SignedData is
            // tagged the same way so that its encoding can be decoded into outer.Content at the
            // end.
            ssd.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
            // The merged SignedData is fixed at version 1 with the PKCS7 data content type, and
            // its content is the one found above.
            ssd.Version.Value = 1;
            ssd.EncapContentInfo.EContentType.Value = "1.2.840.113549.1.7.1";  // PKCS7 data identifier
            ssd.EncapContentInfo.EContent.Octet = icerik;

            foreach (var imzalıVeri in imzaliVeriler)
            {
                var ci = new ContentInfo();
                // Every input must have a SignedDocument. Its encoded ContentInfo is decoded, and
                // the [0]-tagged content is then re-decoded as a SignedData tagged the same way.
                ci.Decode(imzalıVeri.SignedDocument.SignedData);
                var sd = new SignedData();
                sd.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
                sd.Decode(ci.Content.Encode());

                /* collect all the certificates */

                foreach (CertificateChoices cc in sd.Certificates)
                {
                    // Two inputs that embed the same certificate give the same SHA1 hex, so the
                    // certificate appears once in the merged result.
                    String hex = HexaDecimalStringeCevir(Ozet.OzetAl(cc.Encode(), OzetTipi.SHA1));

                    // only add distinct certificates
                    if (!certificates.Contains(hex))
                    {
                        ssd.Certificates.Add(cc);
                        certificates.Add(hex);
                    }
                }

                /* collect all the crls */

                foreach (RevocationInfoChoice rc in sd.Crls)
                {
                    String hex = HexaDecimalStringeCevir(Ozet.OzetAl(rc.Encode(), OzetTipi.SHA1));

                    // only add distinct revocations
                    if (!revocations.Contains(hex))
                    {
                        ssd.Crls.Add(rc);
                        revocations.Add(hex);
                    }
                }

                // collect all the digest algorithms
                foreach (DigestAlgorithmIdentifier a in sd.DigestAlgorithms)
                {
                    // only add distinct digest algorithm identifiers
                    if (!digestAlgorithms.Contains(a.Algorithm.Value))
                    {
                        ssd.DigestAlgorithms.Add(a);
                        digestAlgorithms.Add(a.Algorithm.Value);
                    }
                }

                // collect all the signer infos
                foreach (SignerInfo si in sd.SignerInfos)
                    ssd.SignerInfos.Add(si);


            }

            var outer = new ContentInfo();
            outer.ContentType.Value = "1.2.840.113549.1.7.2";    // PKCS7 signed identifier
            // The inner SignedData already carries the explicit [0] tag, so its encoding can be
            // decoded straight into the ContentInfo content field.
            outer.Content.Decode(ssd.Encode());

            return new ImzaliVeri(outer.Encode());
        }

        public static byte[] SeriImzala(AkilliKart kart, Sertifika sertifika, byte[] imzaOzeti)
        {
            // SHA1 is the default digest type for the counter signature, as in AyrikImzala.
            return SeriImzala(kart, sertifika, imzaOzeti, OzetTipi.SHA1);
        }

    
        public static byte[] SeriImzala(AkilliKart kart, Sertifika sertifika, byte[] imzaOzeti, OzetTipi ozetTipi)
        {
            // contentTypeEkle is false because CMS does not allow a content-type attribute among a
            // counter signature's signed attributes. imzaOzeti is placed in the message-digest
            // attribute as given.
            byte[] dtbs = imzaliOzellikleriOlustur(sertifika, imzaOzeti, true, false);
            return ayrikImzala(kart, sertifika, ozetTipi, dtbs);
        }

        public static ImzaliVeri SeriImzaEkle(Imza imza, byte[] seriImza)
        {
            new ImzaliVeri(imza.ImzaDegeri, seriImza);
            var ci = new ContentInfo();
            // The existing signed document is decoded down to its SignedData so that certificates
            // and the counter signature can be added in place.
            ci.Decode(imza.ImzaliVeri.ImzaliBelge);
            var sd = new SignedData();
            sd.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
            sd.Decode(ci.Content.Encode());
            // seriImza is a whole CMS (SeriImzala's result): its SignerInfo becomes the counter
            // signature and its certificates join the signed data.
            var seriCi = new ContentInfo();
            seriCi.Decode(seriImza);
            var seriSd = new SignedData();
            seriSd.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
            seriSd.Decode(seriCi.Content.Encode());
            // A certificate from the counter-signing CMS is added only when no certificate already
            // present has byte-identical encoding.
            foreach (CertificateChoices cc in seriSd.Certificates)
            {
                bool mevcut = false;
                foreach (CertificateChoices c in sd.Certificates)
                    mevcut |= BelmeTo.Utils.AreEqual(c.Encode(), cc.Encode());
                if (!mevcut)
                    sd.Certificates.Add(cc);
            }
            var signedDataW = new SignedDataW(sd);
            // imza.ImzaDegeri selects which existing signer receives the counter signature. Only
            // the first SignerInfo of seriImza is used.
            signedDataW.AddCounterSignature(imza.ImzaDegeri, seriSd.SignerInfos[0].Encode());
            // The modified SignedData replaces the content of the original ContentInfo, so the
            // content type and wrapping of the input are kept.
            ci.Content.Decode(signedDataW.Encode());
            var imzaliVeri = new ImzaliVeri(ci.Encode());
            return imzaliVeri;
        }

        public static byte[] ImzaliOzellikleriOlustur(Sertifika sertifika, byte[] mesajOzeti)
        {
            // Adds the signing time by default. The private builder below also always adds the
            // content-type attribute for these two overloads.
            return ImzaliOzellikleriOlustur(sertifika, mesajOzeti, true);
        }

        public static byte[] ImzaliOzellikleriOlustur(Sertifika sertifika, byte[] mesajOzeti, bool imzalamaZamaniEkle)
        {
            return imzaliOzellikleriOlustur(sertifika, mesajOzeti, imzalamaZamaniEkle, true);
        }

        public static byte[] ImzaliOzellikleriOlustur(byte[] sertifikaOzeti, byte[] issuerDN, String sertifikaSeriNo, byte[] mesajOzeti, bool imzalamaZamaniEkle, bool seri)
        {
            // Without an explicit digest type this overload builds a signing-certificate-v2
            // attribute with SHA256 as its hash algorithm.
            return ImzaliOzellikleriOlustur(sertifikaOzeti,issuerDN,sertifikaSeriNo,mesajOzeti,imzalamaZamaniEkle,seri,OzetTipi.SHA256);
        }

        public static byte[] ImzaliOzellikleriOlustur(byte[] sertifikaOzeti, byte[] issuerDN, String sertifikaSeriNo, byte[] mesajOzeti,
            bool imzalamaZamaniEkle, bool seri, OzetTipi ozetTipi)
        {
            // Only SHA1 uses the original signing-certificate attribute, whose ESSCertID has no
            // hash algorithm field. Every other type takes the v2 branch, which records the
            // algorithm and throws for TANIMSIZ through getDigestAlgIdentifier.
            if (ozetTipi == OzetTipi.SHA1)
            {
                var attributes = new SignedAttributes();

                var digestAttr = new MessageDigestAttr();
                digestAttr.HashValue = mesajOzeti;
                attributes.Add(digestAttr.ToAsnAttribute());

                // seri marks a counter signature, and for those the content-type attribute is left
                // out.
                if (!seri)
                {
                    var contentType = new ContentTypeAttr("1.2.840.113549.1.7.1");
                    attributes.Add(contentType.ToAsnAttribute());
                }

                var signingCertificateAttr = new ESSCertID();
                signingCertificateAttr.CertHash.Octet = sertifikaOzeti;
                var essIssuer = new Name();
                // issuerDN must be the DER encoding of an X.509 Name. GeneralName choice 4 is
                // directoryName, so the issuer is stored as a distinguished name.
                essIssuer.Decode(issuerDN);
                var issuer = new GeneralName();
                issuer.SetValueAndType(essIssuer, 4);
                signingCertificateAttr.IssuerSerial.Issuer.Add(issuer);
                // The serial number is read as base-10 text. BouncyCastle ToByteArray gives
                // big-endian two's complement, so "255" becomes { 0x00, 0xFF }.
                var sno = new BigInteger(sertifikaSeriNo, 10);
                signingCertificateAttr.IssuerSerial.SerialNumber.OctetString = sno.ToByteArray();

                BelmeTo.AsnOpenType attrValue = new BelmeTo.AsnOpenType();

                SigningCertificate sc = new SigningCertificate();
                sc.Certs.Add(signingCertificateAttr);
                attrValue.Decode(sc.Encode());


                // The attribute-value is a SET OF containing a SigningCertificate

                // Create the actual attribute itself
                BelmeTo.X509.Attribute signingCertificateAtt = new BelmeTo.X509.Attribute();
                // This OID is the well-known S/MIME signing-certificate attribute. Its single
                // value is the encoded SigningCertificate carried in an open type.
                signingCertificateAtt.Type.Value = "1.2.840.113549.1.9.16.2.12";
                signingCertificateAtt.Values.Add(attrValue);
                signingCertificateAtt.Encode();
                attributes.Add(signingCertificateAtt);

                if (imzalamaZamaniEkle)
                {
                    // DateTime.Now makes the encoding differ on each call. The caller must
                    // therefore sign and later embed exactly the bytes returned, not a rebuilt
                    // copy.
                    SigningTimeAttr timeAttr = new SigningTimeAttr(DateTime.Now);
                    attributes.Add(timeAttr.ToAsnAttribute());
                }

                var encodedAttributes = attributes.Encode();
                return encodedAttributes;
            }
            else
            {
                var attributes = new SignedAttributes();

                var digestAttr = new MessageDigestAttr();
                digestAttr.HashValue = mesajOzeti;
                attributes.Add(digestAttr.ToAsnAttribute());

                if (!seri)
                {
                    var contentType = new ContentTypeAttr("1.2.840.113549.1.7.1");
                    attributes.Add(contentType.ToAsnAttribute());
                }
                

                var signingCertificateAttrV2 = new ESSCertIDv2();
                signingCertificateAttrV2.CertHash.Octet = sertifikaOzeti;
                // Only the algorithm OID is copied from getDigestAlgIdentifier. sertifikaOzeti
                // must already be the certificate hash computed with that same ozetTipi.
                signingCertificateAttrV2.HashAlgorithm.Algorithm.Value = getDigestAlgIdentifier(ozetTipi).Algorithm.Value;
                var essIssuer = new Name();
                essIssuer.Decode(issuerDN);
                var issuer = new GeneralName();
                issuer.SetValueAndType(essIssuer, 4);
                signingCertificateAttrV2.IssuerSerial.Issuer.Add(issuer);
                var sno = new BigInteger(sertifikaSeriNo, 10);
                signingCertificateAttrV2.IssuerSerial.SerialNumber.OctetString = sno.ToByteArray();

                BelmeTo.AsnOpenType attrValue = new BelmeTo.AsnOpenType();
                SigningCertificateV2 sc = new SigningCertificateV2();
                sc.Certs.Add(signingCertificateAttrV2);
                attrValue.Decode(sc.Encode());


                // The attribute-value is a SET OF containing a SigningCertificate

                // Create the actual attribute itself
                BelmeTo.X509.Attribute signingCertificateAtt = new BelmeTo.X509.Attribute();
                // This is the signing-certificate-v2 attribute OID. Apart from it and the v2
                // ESSCertID, this branch builds the same attribute set as the SHA1 branch.
                signingCertificateAtt.Type.Value = "1.2.840.113549.1.9.16.2.47";
                signingCertificateAtt.Values.Add(attrValue);
                signingCertificateAtt.Encode();
                attributes.Add(signingCertificateAtt);

                if (imzalamaZamaniEkle)
                {
                    SigningTimeAttr timeAttr = new SigningTimeAttr(DateTime.Now);
                    attributes.Add(timeAttr.ToAsnAttribute());
                }

                var encodedAttributes = attributes.Encode();
                return encodedAttributes;
            }


        }


        public static ImzaliVeri ImzaliVeriOlustur(byte[] veri, byte[] imzaciSertifika, byte[] imzaDegeri, byte[] imzaliOzellikler)
        {
            // Assembles a CMS from parts made elsewhere: the signer certificate, the raw signature
            // value, the data, and the encoded signed attributes from ImzaliOzellikleriOlustur.
            var buildCms = MobileUtils.BuildCms(imzaciSertifika, imzaDegeri, veri, imzaliOzellikler);
            return new ImzaliVeri(buildCms);
        }

        public static ImzaliVeri ImzaliVeriOlustur(byte[] veri, byte[] imzaciSertifika, byte[] imzaDegeri, byte[] imzaliOzellikler, OzetTipi ozetTipi)
        {
            // This overload also hands BuildCms a digestor for ozetTipi, so the digest type used
            // for the attributes can be passed along.
            var buildCms = MobileUtils.BuildCms(imzaciSertifika, imzaDegeri, veri, imzaliOzellikler, Ozet.CreateDigestor(ozetTipi));
            return new ImzaliVeri(buildCms);
        }

        public static byte[] MesajOzetiAl(ImzaliVeri imzaliVeri)
        {
            // Unsigned input gives null instead of a digest.
            if (imzaliVeri.ImzaliMi == false)
                return null;
            // The content is hashed with the digest algorithm of the first SignatureInfo only.
            // Signers that use another algorithm are not considered.
            return
                new VerificationProvider().DigestFactory.GetInstance(new DigestParameters( imzaliVeri.SignedDocument.SignatureInfos[0].DigestAlgorithm)).Digest(
                    imzaliVeri.ImzalananBelgeIcerigi);
        }

        public static bool ImzaSil(ImzaliVeri iv, Imza silinecekImza)
        {
            // Delegates to the ImzaliVeri instance, which returns whether the signature was
            // removed.
            return iv.ImzaSil(silinecekImza);
        }

        public static System.Xml.XmlDocument XmlYukle(String path)
        {
            return XmlYukle(File.ReadAllBytes(path));
        }
        public static System.Xml.XmlDocument XmlYukle(byte[] xmlBytes)
        {
            System.Xml.XmlDocument outerSignedXmlDocument = new System.Xml.XmlDocument();
            // Whitespace is kept on load because XML signature digests are computed over the exact
            // text. Dropping whitespace would change the canonical form of signed nodes.
            outerSignedXmlDocument.PreserveWhitespace = true;
            outerSignedXmlDocument.Load(new XmlOkuyucu(xmlBytes));

            return outerSignedXmlDocument;
        }

        public static byte[] ByteDizisineDonustur(System.Xml.XmlDocument xml)
        {
            using (var ms = new MemoryStream())
            {
                using (var xw = System.Xml.XmlWriter.Create(ms))
                {
                    // This sets PreserveWhitespace on the caller's document as a side effect,
                    // before writing.
                    xml.PreserveWhitespace = true;
                    xml.WriteTo(xw);
                    xw.Flush();
                }
                // The writer is disposed before this point, so its output is complete. ToArray
                // copies the whole buffer regardless of Position.
                ms.Position = 0;
                return ms.ToArray();
            }

        }

        public static byte[] ByteDizisineDonustur(System.Xml.XmlDocument xml, System.Text.Encoding encoding)
        {
            using (var ms = new MemoryStream())
            {
                // Same as the overload above, but the writer encodes the output with the given
                // encoding.
                using (var xw = System.Xml.XmlWriter.Create(ms, new XmlWriterSettings() { Encoding = encoding }))
                {
                    xml.PreserveWhitespace = true;
                    xml.WriteTo(xw);
                    xw.Flush();
                }
                ms.Position = 0;
                return ms.ToArray();
            }
        }

        public static XmlElement SelectOrAppendElement(XmlElement parent, String name, String _namespace)
        {
            var nsmgr = new System.Xml.XmlNamespaceManager(parent.OwnerDocument.NameTable);
            nsmgr.AddNamespace("ns", _namespace);

            // The "ns" prefix is bound to _namespace, so only a direct child with that local name
            // and namespace matches. When several match, the first is returned.
            XmlElement ret = parent.SelectSingleNode("./ns:" + name, nsmgr) as XmlElement;
            if (ret == null)
            {
                // When no such child exists, one is created and appended as the last child.
                // Repeated calls therefore return the same element instead of adding duplicates.
                ret = parent.OwnerDocument.CreateElement(name, _namespace);
                parent.AppendChild(ret);
            }
            return ret;
        }

        public static XmlElement AppendElement(XmlElement parent, String name, String _namespace)
        {
            var nsmgr = new System.Xml.XmlNamespaceManager(parent.OwnerDocument.NameTable);
            nsmgr.AddNamespace("ns", _namespace);

            // Always creates a new element, even when one with the same name already exists under
            // parent.
            XmlElement ret = parent.OwnerDocument.CreateElement(name, _namespace);
            parent.AppendChild(ret);

            return ret;
        }


        public static XmlElement InsertElement(XmlElement neighbor, String name, String _namespace)
        {
            var nsmgr = new System.Xml.XmlNamespaceManager(neighbor.OwnerDocument.NameTable);
            nsmgr.AddNamespace("ns", _namespace);

            XmlElement ret = neighbor.OwnerDocument.CreateElement(name, _namespace);
            // The new element goes directly after neighbor under the same parent. neighbor must
            // have a parent node.
            neighbor.ParentNode.InsertAfter(ret, neighbor);
            return ret;
        }

        public static byte[] ByteDizisineDonustur(long l)
        {
            // Convert.ToString with base 16 gives lower-case hex without leading zeros. A negative
            // value gives its 16-digit two's complement form.
            string str = Convert.ToString(l, 16);

            if ((str.Length % 2) == 1)
            {
                // A single leading zero makes whole bytes: 10 becomes "a" and then "0a", giving {
                // 0x0A }. 4096 stays "1000" and gives { 0x10, 0x00 }.
                str = "0" + str;
            }

            return ZalveRia.Hex.Decode(str);
        }

        public static String DNOlustur(byte[] nameBytes)
        {
            Name dn = new Name();
            dn.Decode(nameBytes);

            StringBuilder simpleDistName = new StringBuilder();
            RdnParser rdnParser = null;
            string simpleName = null, attrValue = null;

            // RDNs are walked from last to first. A Name encoded as C=TR, O=X, CN=Y is printed as
            // "CN=Y, O=X, C=TR".
            for (int i = dn.Count - 1; i >= 0; i--)
            {
                rdnParser = new RdnParser(dn[i]);

                for (int j = 0; j < dn[i].Count; j++)
                {
                    // Each attribute type is written with its short name from RdnParser, and its
                    // value is read back by type from the RDN.
                    simpleName = RdnParser.GetShortDNString(dn[i][j].AttributeType.Value);
                    attrValue = rdnParser.GetString(dn[i][j].AttributeType.Value);

                    simpleDistName.AppendFormat("{0}={1}, ", simpleName, attrValue);
                }
            }

            // Only the trailing ", " separator is meant to go. TrimEnd also drops any commas or
            // spaces that end the last value, and an empty Name yields "".
            return simpleDistName.ToString().TrimEnd(new char[] { ',', ' ' });
        }

        public static void CAdEST1ImzalariESTYap(ImzaliVeri iv)
        {
            // A null document or signature list is treated as nothing to convert. The same guard
            // opens each of the batch conversions below.
            if (iv == null || iv.Imzalar == null)
                return;
            foreach (var imza in iv.Imzalar)
            {
                // Each signature is converted in place, and the document object passed in holds
                // the changed signatures afterwards.
                imza.CAdEST1ToEST();
            }
        }

        public static void CAdESXLongImzalariESTYap(ImzaliVeri iv)
        {
            if (iv == null || iv.Imzalar == null)
                return;
            foreach (var imza in iv.Imzalar)
            {
                // Each signature in the document is converted in place from X-Long form to EST
                // form.
                imza.CAdESXLongToEST();
            }
        }

        public static void CAdESXLongImzalariBESYap(ImzaliVeri iv)
        {
            if (iv == null || iv.Imzalar == null)
                return;
            foreach (var imza in iv.Imzalar)
            {
                // Each signature in the document is converted in place from X-Long form to BES
                // form.
                imza.CAdESXLongToBES();
            }
        }

        public static void CAdESESTImzalariBESYap(ImzaliVeri iv)
        {
            if (iv == null || iv.Imzalar == null)
                return;
            foreach (var imza in iv.Imzalar)
            {
                // Each signature in the document is converted in place from EST form to BES form.
                imza.CAdESESTToBES();
            }
        }

        public static void FixArchive(ImzaliVeri iv)
        {
            if(iv == null || iv.Imzalar == null)
                return;
            foreach (var imza in iv.Imzalar)
            {
                // Each signature runs its own FixArchive step, in list order.
                imza.FixArchive();
            }
        }

        internal static byte[] ImzalaRSA(AkilliKart kart, byte[] data, SubjectPublicKeyInfo acikAnahtar, OzetTipi ozetAlgoritmasi)
        {
            RsaPublicKey rsaAcikAnahtar = new RsaPublicKey();
            // The RSA modulus and exponent from the certificate's public key are used below to
            // find the matching private key object on the card.
            rsaAcikAnahtar.Decode(acikAnahtar.SubjectPublicKey.OctetString);

            Device device = kart.SigningDevice;

            // This needs an open session on the device. HSession is used both to find the key and
            // to sign.
            uint privKeyHandle = CapiHelper.GetRsaPrivateKey(device.Capi, device.HSession, rsaAcikAnahtar.Modulus.OctetString, rsaAcikAnahtar.PublicExponent.OctetString);
            // CKM RSA_PKCS only applies PKCS#1 v1.5 padding. The DigestInfo, made of the hash plus
            // its algorithm OID, must be built here before signing.
            Mechanism mech = new Mechanism(CKM.RSA_PKCS);

            byte[] ozetData = Ozet.OzetAl(data, ozetAlgoritmasi);
            IDigest digest = Ozet.CreateDigestor(ozetAlgoritmasi);
            string objKimlik = digest.Algorithm.Algorithm.Value;
            // For SHA256 this wraps the 32-byte hash of data with the SHA256 OID taken from the
            // digestor, which is the structure a PKCS#1 v1.5 verifier expects.
            byte[] dinfo = Formatter.GetDigestInfo(ozetData, objKimlik);

            // SignInit must come right before Sign on the same session. Together they form one
            // PKCS#11 signing operation.
            device.Capi.SignInit(device.HSession, mech, privKeyHandle);
            byte[] signature = device.Capi.Sign(device.HSession, dinfo);
            
            return signature;
        }

        internal static OzetTipi OzetTipiAl(DigestAlgorithmType digType)
        {
            // Maps the validation library's digest enum to OzetTipi. Types without a case,
            // including RIPEMD160, become TANIMSIZ, which getDigestAlgIdentifier rejects.
            switch (digType)
            {
                case DigestAlgorithmType.Sha1:
                    return OzetTipi.SHA1;
                case DigestAlgorithmType.Sha256:
                    return OzetTipi.SHA256;
                case DigestAlgorithmType.Sha224:
                    return OzetTipi.SHA224;
                case DigestAlgorithmType.Sha384:
                    return OzetTipi.SHA384;
                case DigestAlgorithmType.Sha512:
                    return OzetTipi.SHA512;
                case DigestAlgorithmType.Md5:
                    return OzetTipi.MD5;
                default:
                    return OzetTipi.TANIMSIZ;
            }
        }

        private static byte[] imzaliOzellikleriOlustur(Sertifika sertifika, byte[] mesajOzeti, bool imzalamaZamaniEkle, bool contentTypeEkle)
        {
            // The attribute order here is message digest, the optional content type, the signing
            // certificate, and then the optional signing time.
            SignedAttributes attributes = new SignedAttributes();

            MessageDigestAttr digestAttr = new MessageDigestAttr();
            digestAttr.HashValue = mesajOzeti;
            attributes.Add(digestAttr.ToAsnAttribute());

            if (contentTypeEkle)
            {
                ContentTypeAttr contentType = new ContentTypeAttr("1.2.840.113549.1.7.1");
                attributes.Add(contentType.ToAsnAttribute());
            }

            // The signing-certificate attribute hashes the signer certificate bytes with SHA1 for
            // every digest type.
            SigningCertificateAttr signingCertificateAttr = new SigningCertificateAttr(new DotNetSha1Digestor(), sertifika.Veri);
            attributes.Add(signingCertificateAttr.ToAsnAttribute());


            if (imzalamaZamaniEkle)
            {
                SigningTimeAttr timeAttr = new SigningTimeAttr(DateTime.Now);
                attributes.Add(timeAttr.ToAsnAttribute());
            }

            // The returned bytes are the SET OF encoding that ayrikImzala signs and then embeds in
            // the SignerInfo.
            return attributes.Encode();
        }

        private static byte[] ayrikImzala(AkilliKart kart, Sertifika sertifika, OzetTipi ozetTipi, byte[] dtbs)
        {
            SignedAttributes attributes = new SignedAttributes();
            // The same bytes are decoded back into attributes so they can be placed in the
            // SignerInfo without being rebuilt. Rebuilding would repeat DateTime.Now and break the
            // signature.
            attributes.Decode(dtbs);

            DeviceSignFactory factory = new DeviceSignFactory(kart.SigningDevice);
            // The factory picks a signer for the card certificate, and the digest type set on it
            // decides how dtbs is hashed before the card signs.
            ISignatureProvider signer = factory.GetInstance(sertifika.CertificateInfo);
            signer.SetDigest(Ozet.CreateDigestor(ozetTipi));
            // The signature covers dtbs exactly as encoded, meaning the SET OF form that CMS
            // requires for signed attributes.
            byte[] signatureValue = signer.Sign(dtbs);

            Certificate cert = sertifika.CertificateInfo.ToAsnCertificate();
            SignerInfo signerInfo = buildSignerInfo(attributes, signer, signatureValue, cert);
            SignedData signedData = buildSignedData(ozetTipi, cert, signerInfo);

            ContentInfo result = new ContentInfo();
            result.ContentType.Value = "1.2.840.113549.1.7.2";
            // The result is a detached ContentInfo with the PKCS7 signed content type. It holds
            // one signer and its certificate but not the signed data itself.
            result.Content.Decode(signedData.Encode());

            return result.Encode();
        }

        private static SignerInfo findSignerInfo(SignerInfos signerInfos, byte[] signatureValue)
        {
            SignerInfo result = null;

            foreach (SignerInfo si in signerInfos)
            {
                // A direct match on the raw signature value ends the search.
                if (BelmeTo.Utils.AreEqual(si.Signature.Octet, signatureValue))
                {
                    result = si;
                    break;
                }

                // This OID is the CMS countersignature attribute. Its values are decoded as
                // SignerInfos and searched recursively, so nested counter signers at any depth are
                // found depth-first.
                Attribute e = BelmeTo.Utils.GetAttributeByOid(si.UnsignedAttrs, "1.2.840.113549.1.9.6");
                if (e != null)
                {
                    SignerInfos counterSigners = new SignerInfos();
                    counterSigners.Decode(e.Values.Encode());

                    result = findSignerInfo(counterSigners, signatureValue);
                    if (result != null)
                        break;
                }
            }

            // null means no signer or counter signer at any depth has this signature value.
            return result;
        }

        private static SignerInfo buildSignerInfo(SignedAttributes sd, ISignatureProvider signer, byte[] signatureValue, Certificate cert)
        {
            SignerInfo result = new SignerInfo();
            
            IssuerAndSerialNumber signer_id = new IssuerAndSerialNumber();
            signer_id.Issuer.Decode(cert.TbsCertificate.Issuer.Encode());
            signer_id.SerialNumber.Decode(cert.TbsCertificate.SerialNumber.Encode());
            // Choice 0 identifies the signer by issuer and serial number. CMS pairs that choice
            // with SignerInfo version 1, set just below.
            result.Sid.SetValueAndType(signer_id, 0);
            
            result.Version.Value = 1;
            result.DigestAlgorithm.Decode(signer.Digest.Algorithm.Encode());
            result.SignatureAlgorithm.Decode(signer.Algorithm.Encode());
            result.Signature.Octet = signatureValue;

            // Signed attributes sit in SignerInfo under [0] IMPLICIT, while the signature was
            // computed over the SET OF form. Retagging here keeps that rule, and it changes the
            // tagging of the passed-in object.
            sd.SetImplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
            result.SignedAttrs.Decode(sd.Encode());

            return result;
        }

        private static SignedData buildSignedData(OzetTipi ozetTipi, Certificate cert, SignerInfo sinfo)
        {
            /* construct the SignedData */

            SignedData result = new SignedData();
            result.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
            result.Version.Value = 1;

            // A null eContent makes the signature detached, so the signed data must be supplied
            // separately when verifying.
            result.EncapContentInfo.EContent.Octet = null;

            result.EncapContentInfo.EContentType.Value = "1.2.840.113549.1.7.1";

            result.SignerInfos.Add(sinfo);

            // Each digest algorithm is added at most once, compared by DER encoding.
            DigestAlgorithmIdentifier oid = getDigestAlgIdentifier(ozetTipi);
            bool alreadyContains = false;
            foreach (DigestAlgorithmIdentifier doid in result.DigestAlgorithms)
            {
                if(BelmeTo.Utils.AreEqual(doid.Encode(), oid.Encode()))
                {
                    alreadyContains = true;
                    break;
                }
            }
            if (!alreadyContains)
                result.DigestAlgorithms.Add(oid);

            /* add the X509 certificate to the collection */
            BelmeTo.CMS.CertificateChoices cc = new CertificateChoices();
            // The X.509 certificate is re-decoded as a CertificateChoices, so that it is stored in
            // the certificate choice of the CMS set.
            cc.Decode(cert.Encode());
            byte[] tmpEnc = cc.Encode();

            alreadyContains = false;

            foreach (BelmeTo.CMS.CertificateChoices item in result.Certificates)
            {
                if(BelmeTo.Utils.AreEqual(item.Encode(), tmpEnc))
                {
                    alreadyContains = true;
                    break;
                }
            }

            if (!alreadyContains)
                result.Certificates.Add(cc);

            return result;
        }

        private static DigestAlgorithmIdentifier getDigestAlgIdentifier(OzetTipi ozetTipi)
        {
            // Maps OzetTipi to the algorithm identifier of the matching .NET digestor. TANIMSIZ,
            // and any value without a case, throws ArgumentException.
            switch (ozetTipi)
            {
                case OzetTipi.SHA224:
                    return new DotNetSha224Digestor().Algorithm;
                case OzetTipi.SHA256:
                    return new DotNetSha256Digestor().Algorithm;
                case OzetTipi.RIPEMD160:
                    return new DotNetRipemd160Digestor().Algorithm;
                case OzetTipi.MD5:
                    return new DotNetMd5Digestor().Algorithm;
                case OzetTipi.SHA384:
                    return new DotNetSha384Digestor().Algorithm;
                case OzetTipi.SHA512:
                    return new DotNetSha512Digestor().Algorithm;
                case OzetTipi.SHA1:
                    return new DotNetSha1Digestor().Algorithm;
                case OzetTipi.TANIMSIZ:
                default:
                    throw new ArgumentException("Tanımsız OzetTipi");
            }
        }


        public static bool AttachXMLSignature(XmlDocument originalDoc, String signatureId, byte[] signatureValue, Sertifika certificate)
        {
            var nsMan = new XmlNamespaceManager(originalDoc.NameTable);
            nsMan.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsMan.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");
            nsMan.AddNamespace("xades141", "http://uri.etsi.org/01903/v1.4.1#");

            // The first element anywhere in the document whose Id attribute equals signatureId is
            // taken as the signature root. The value is placed inside quotes in the XPath.
            String xpath = "//*[@Id='" + signatureId + "']";
            var sigs = originalDoc.SelectNodes(xpath);
            if (sigs == null || sigs.Count < 1)
            { return false; }
            XmlNode signatureRoot = sigs[0];

            // Only a direct ds:SignatureValue child of the signature root is looked up.
            var sigVals = signatureRoot.SelectNodes("./ds:SignatureValue", nsMan);
            if (sigVals == null || sigVals.Count < 1)
            { return false; }
            var sigVal = sigVals[0];

            ((XmlElement) sigVal).InnerText = Convert.ToBase64String(signatureValue);

            // If KeyInfo is missing, false is returned, but the signature value above has already
            // been written into the document.
            var keyInfos = signatureRoot.SelectNodes("./ds:KeyInfo", nsMan);
            if (keyInfos == null || keyInfos.Count < 1)
            { return false; }
            
            var keyInfo = (XmlElement) keyInfos[0];
            // RemoveAll drops the KeyInfo's attributes as well as its children. Afterwards KeyInfo
            // holds only the X509Data built below.
            keyInfo.RemoveAll();
            XmlElement x509Data = originalDoc.CreateElement("X509Data", "http://www.w3.org/2000/09/xmldsig#");
            keyInfo.AppendChild(x509Data);

            XmlElement x509Certificate = originalDoc.CreateElement("X509Certificate", "http://www.w3.org/2000/09/xmldsig#");
            x509Data.AppendChild(x509Certificate);

            // The certificate is stored as Base64 of its DER bytes, and the element uses the
            // XMLDSig namespace without a prefix.
            x509Certificate.InnerText = Convert.ToBase64String(certificate.Veri);

            return true;
        }

        public static byte[] getPkiPathV1ForCertificate(Sertifika cert)
        {
            var sertInfo = new CertificateInfo(cert.Veri);
            AsnSequenceOf<Certificate> arr = new AsnSequenceOf<Certificate>();
            // The sequence starts with the certificate itself, followed by the chain certificates
            // in the order RootStore returns them.
            arr.Add(sertInfo.ToAsnCertificate());

            foreach (CertificateInfo item in CalvoTec.Validation.Root.RootStore.GetRootCertChain(sertInfo))
            {
                arr.Add(item.ToAsnCertificate());
            }

            return arr.Encode();
        }

        public static Device getDeviceOfAkilliKart(AkilliKart kart)
        {
            // Exposes the card's signing device so that device-level calls can be made outside
            // this class.
            return kart.SigningDevice;
        }

        public static CertificateInfo getCertInfoOfSertifika(Sertifika cert)
        {
            // Exposes the parsed certificate data held by the Sertifika.
            return cert.CertificateInfo;
        }

        public static byte[] zamanDamgasiWelvirexToZamaneCevir(byte[] welvirexBytes)
        {
            ContentInfo contOuter = new ContentInfo();
            contOuter.Decode(welvirexBytes);

            // GetValue is applied to the encoding of the [0]-tagged content.
            // zamanDamgasiZamaneToWelvirexCevir performs the opposite wrapping from bare
            // SignedData bytes.
            return BelmeTo.AsnType.GetValue(contOuter.Content.Encode());
        }

        public static byte[] zamanDamgasiZamaneToWelvirexCevir(byte[] zamaneBytes)
        {
            SignedData sd = new SignedData();
            // The input is decoded as untagged SignedData first. Only after that is the explicit
            // [0] tag set, so the encoding below carries the tag that ContentInfo needs.
            sd.Decode(zamaneBytes);
            sd.SetExplicitTagged(AsnClass.CONTEXT_SPECIFIC, 0);
            
            BelmeTo.CMS.ContentInfo contOuter = new BelmeTo.CMS.ContentInfo();            
            contOuter.ContentType.Value = "1.2.840.113549.1.7.2";
            
            contOuter.Content.Decode(sd.Encode());

            return contOuter.Encode();
        }

        public static byte[] SeriImzaEkleToSonImza(byte[] imzaliVeri, byte[] counterSignatureAttValue, byte[] counterSignerCertificate)
        {
            // Delegates the whole task to ZalberenHelper, passing the signed data, the
            // counter-signature attribute value and the counter signer's certificate unchanged.
            return ZalberenHelper.AddCounterSignatureToLastSignature(imzaliVeri,counterSignatureAttValue,counterSignerCertificate);
        }
    }

}
