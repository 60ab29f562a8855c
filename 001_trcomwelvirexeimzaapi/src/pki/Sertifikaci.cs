/*
 * Issues keys, certificate requests and certificates on a smart card. SertifikaTalebiUret
 * generates an RSA key with the card and signs a PKCS#10 request with it. KokSertifikaUret turns
 * such a request into a self-signed certificate, and SertifikaUret turns one into a certificate
 * signed through a root certificate's card. Both certificate methods write the result onto this
 * instance's card and return it bound to that card.
 */
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.pkcs10;
using BelmeTo.X509;
using Welvirex.CryptoHW;
using ZalneRio;
using ZalneRio.Parsing;
using System;
using System.Collections.Generic;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api.pki
{
    public class Sertifikaci
    {
        /// <summary>
        /// This card's signing device generates keys, signs requests and root certificates, and
        /// receives every issued certificate.
        /// </summary>
        private AkilliKart kart;
        public Sertifikaci(AkilliKart kart)
        {
            this.kart = kart;
        }
        public SertifikaTalebi SertifikaTalebiUret(SertifikaTalepBilgisi talepBilgisi, OzetTipi ozetAlgoritmasi, SifrelemeAlgoritmasi imzaAlgoritmasi, int anahtarUzunlugu)
        {
            // Throws unless the algorithm is RSA and the length is 1024, 2048 or 4096.
            SubjectPublicKeyInfo newSPKI = genereateKeyPair(imzaAlgoritmasi, anahtarUzunlugu);
            CertificationRequest csr = new CertificationRequest();
            csr.CertificationRequestInfo.Subject.Decode(talepBilgisi.ToName().Encode());
            csr.CertificationRequestInfo.SubjectPKInfo.Decode(newSPKI.Encode());
            // Version 0 is the only PKCS#10 request version.
            csr.CertificationRequestInfo.Version.Value = 0;

            Extensions exts = new Extensions();
            Extension ext = talepBilgisi.KonuAlternatifAdi.ToExtension();
            if (ext != null)
                exts.Add(ext);

            // The extensions attribute is added only when there is an alternative name, so a
            // request without one has no attributes.
            if (exts.Count > 0)
            {
                BelmeTo.X509.Attribute attr = new BelmeTo.X509.Attribute();
                // The PKCS#9 extensionRequest type, under which FromCertificationRequest reads the
                // alternative name back.
                attr.Type.Value = "1.2.840.113549.1.9.14";
                AsnOpenType o = new AsnOpenType();
                o.Decode(exts.Encode());
                attr.Values.Add(o);
                csr.CertificationRequestInfo.Attributes.Add(attr);
            }
            // The signature covers the encoded request info, so that info must be fully built
            // before it is encoded as the data to sign.
            csr.SignatureAlgorithm.Decode(getSignatureAlgId(imzaAlgoritmasi, ozetAlgoritmasi).Encode());
            byte[] toBeSigned = csr.CertificationRequestInfo.Encode();
            // Only RSA reaches this point, because key generation already rejects other types.
            if (imzaAlgoritmasi == SifrelemeAlgoritmasi.RSA)
                csr.Signature.OctetString = AracKutusu.ImzalaRSA(kart, toBeSigned, newSPKI, ozetAlgoritmasi);
            // The internal constructor parses the new request back into Bilgi.
            return new SertifikaTalebi(csr);
        }
        public Sertifika KokSertifikaUret(SertifikaTalebi talep, SertifikaUretimBilgileri sub)
        {
            Certificate cert = new Certificate();
            // Value 2 marks an X.509 version 3 certificate, which is the version that carries
            // extensions.
            cert.TbsCertificate.Version.Value = 2;
            cert.TbsCertificate.Subject.Decode(talep.Pkcs10Request.CertificationRequestInfo.Subject.Encode());
            // The issuer equals the subject, so the certificate is self-signed.
            cert.TbsCertificate.Issuer.Decode(talep.Pkcs10Request.CertificationRequestInfo.Subject.Encode());
            cert.TbsCertificate.SerialNumber.OctetString = sub.SeriNo;
            cert.TbsCertificate.SubjectPublicKeyInfo.Decode(talep.Pkcs10Request.CertificationRequestInfo.SubjectPKInfo.Encode());
            cert.TbsCertificate.Validity.NotBefore.SetTime(BelmeTo.TimeType.UTC, sub.BaslangicZamani);
            cert.TbsCertificate.Validity.NotAfter.SetTime(BelmeTo.TimeType.UTC, sub.BitisZamani);
            // A null root makes the authority key identifier use the request's own key. Here the
            // alternative name goes after the extensions from sub, while in SertifikaUret it goes
            // before them.
            cert.TbsCertificate.Extensions.AddRange(sub.GetExtensions(talep.Pkcs10Request.CertificationRequestInfo.SubjectPKInfo, null));
            Extension ext = talep.Bilgi.KonuAlternatifAdi.ToExtension();
            if (ext != null)
                cert.TbsCertificate.Extensions.Add(ext);
            SifrelemeAlgoritmasi sifAlg = getSignatureAlgorithm(talep.Pkcs10Request.CertificationRequestInfo.SubjectPKInfo);
            // Only RSA keys can sign, and the key type is read from the request's public key. For
            // example, 1.2.840.113549.1.1.1 gives RSA, while 1.2.840.10045.2.1 gives ECDSA and
            // throws.
            if (sifAlg != SifrelemeAlgoritmasi.RSA)
            {
                throw new Exception("Anahtar algoritması deteklenmemektedir: " + sifAlg);
            }
            AlgorithmIdentifier algId = getSignatureAlgId(sifAlg, sub.OzetAlgoritmasi);
            cert.SignatureAlgorithm.Decode(algId.Encode());
            // The same identifier goes into both the outer signature algorithm and the
            // to-be-signed part. It must be set before TbsCertificate is encoded for signing.
            cert.TbsCertificate.Signature.Decode(algId.Encode());
            // Signed with this instance's card, passing the request's own public key, as for a
            // self-signed certificate.
            cert.SignatureValue.OctetString = AracKutusu.ImzalaRSA(kart, cert.TbsCertificate.Encode(), talep.Pkcs10Request.CertificationRequestInfo.SubjectPKInfo, sub.OzetAlgoritmasi);
            // The certificate is stored on the card before it is returned.
            TokenObjectManager mgr = new TokenObjectManager(kart.SigningDevice);
            mgr.AddCertificate(new CertificateInfo(cert));
            return new Sertifika(cert.Encode(), kart);
        }
        public Sertifika SertifikaUret(SertifikaTalebi talep, SertifikaUretimBilgileri sub, Sertifika kokSertifika)
        {
            // The root's to-be-signed part supplies the issuer name, the public key for the
            // authority key identifier, and the key type that chooses the signature algorithm.
            TBSCertificate rootCert = kokSertifika.CertificateInfo.ToAsnCertificate().TbsCertificate;
            Certificate cert = new Certificate();
            cert.TbsCertificate.Version.Value = 2;
            cert.TbsCertificate.Subject.Decode(talep.Pkcs10Request.CertificationRequestInfo.Subject.Encode());
            cert.TbsCertificate.Issuer.Decode(rootCert.Subject.Encode());
            cert.TbsCertificate.SerialNumber.OctetString = sub.SeriNo;
            cert.TbsCertificate.SubjectPublicKeyInfo.Decode(talep.Pkcs10Request.CertificationRequestInfo.SubjectPKInfo.Encode());
            cert.TbsCertificate.Validity.NotBefore.SetTime(BelmeTo.TimeType.UTC, sub.BaslangicZamani);
            cert.TbsCertificate.Validity.NotAfter.SetTime(BelmeTo.TimeType.UTC, sub.BitisZamani);
            Extension ext = talep.Bilgi.KonuAlternatifAdi.ToExtension();
            if (ext != null)
                cert.TbsCertificate.Extensions.Add(ext);
            cert.TbsCertificate.Extensions.AddRange(sub.GetExtensions(talep.Pkcs10Request.CertificationRequestInfo.SubjectPKInfo, rootCert));
            SifrelemeAlgoritmasi sifAlg = getSignatureAlgorithm(rootCert.SubjectPublicKeyInfo);
            if (sifAlg != SifrelemeAlgoritmasi.RSA)
            {
                throw new Exception("Anahtar algoritması deteklenmemektedir: " + sifAlg);
            }

            AlgorithmIdentifier algId = getSignatureAlgId(sifAlg, sub.OzetAlgoritmasi);
            cert.SignatureAlgorithm.Decode(algId.Encode());
            cert.TbsCertificate.Signature.Decode(algId.Encode());
            // Signed with the root certificate's card, while the result is stored on and bound to
            // this instance's card, which may be a different card.
            cert.SignatureValue.OctetString = AracKutusu.ImzalaRSA(kokSertifika.AkilliKart, cert.TbsCertificate.Encode(), rootCert.SubjectPublicKeyInfo, sub.OzetAlgoritmasi);
            TokenObjectManager mgr = new TokenObjectManager(kart.SigningDevice);
            mgr.AddCertificate(new CertificateInfo(cert));
            return new Sertifika(cert.Encode(), kart);
        }
        /// <summary>
        /// Maps a public key's algorithm identifier to a key type. Any identifier not listed gives
        /// TANIMSIZ rather than throwing.
        /// </summary>
        private SifrelemeAlgoritmasi getSignatureAlgorithm(SubjectPublicKeyInfo spki)
        {
            switch (spki.Algorithm.Algorithm.Value)
            {
                case "1.2.840.113549.1.1.1":
                    return SifrelemeAlgoritmasi.RSA;
                case "1.2.840.113549.1.1.10":
                    return SifrelemeAlgoritmasi.RSAPSS;
                case "1.2.840.10045.2.1":
                    return SifrelemeAlgoritmasi.ECDSA;
                case "1.2.840.10040.4.1":
                    return SifrelemeAlgoritmasi.DSA;
                default:
                    return SifrelemeAlgoritmasi.TANIMSIZ;
            }
        }
        /// <summary>
        /// For RSA, the digest picks the signature identifier; for example, SHA256 gives
        /// 1.2.840.113549.1.1.11. Any digest other than the five listed throws.
        /// </summary>
        private SignatureAlgorithmIdentifier getSignatureAlgId(SifrelemeAlgoritmasi sigAlg, OzetTipi digAlg)
        {
            SignatureAlgorithmIdentifier sigAlgId = new SignatureAlgorithmIdentifier();
            if (sigAlg == SifrelemeAlgoritmasi.RSA)
            {
                if (digAlg == OzetTipi.SHA1)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.5";
                }
                else if (digAlg == OzetTipi.SHA224)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.14";
                }
                else if (digAlg == OzetTipi.SHA256)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.11";
                }
                else if (digAlg == OzetTipi.SHA384)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.12";
                }
                else if (digAlg == OzetTipi.SHA512)
                {
                    sigAlgId.Algorithm.Value = "1.2.840.113549.1.1.13";
                }
                else
                {
                    throw new Exception("RSA için desteklenmeyen ozet algoritmasi: " + digAlg);
                }
            }
            return sigAlgId;
        }
        /// <summary>
        /// Maps a digest type to its digest algorithm identifier; for example, SHA1 gives
        /// 1.3.14.3.2.26. Any other digest type throws.
        /// </summary>
        private DigestAlgorithmIdentifier getDigestAlgId(OzetTipi digAlg)
        {
            DigestAlgorithmIdentifier digAlgId = new DigestAlgorithmIdentifier();
            if (digAlg == OzetTipi.SHA1)
            {
                digAlgId.Algorithm.Value = "1.3.14.3.2.26";
            }
            else if (digAlg == OzetTipi.SHA224)
            {
                digAlgId.Algorithm.Value = "2.16.840.1.101.3.4.2.4";
            }
            else if (digAlg == OzetTipi.SHA256)
            {
                digAlgId.Algorithm.Value = "2.16.840.1.101.3.4.2.1";
            }
            else if (digAlg == OzetTipi.SHA384)
            {
                digAlgId.Algorithm.Value = "2.16.840.1.101.3.4.2.2";
            }
            else if (digAlg == OzetTipi.SHA512)
            {
                digAlgId.Algorithm.Value = "2.16.840.1.101.3.4.2.3";
            }
            else
            {
                throw new Exception("Desteklenmeyen ozet algoritmasi: " + digAlg);
            }
            return digAlgId;
        }
        /// <summary>
        /// Generates the key pair with the card's signing device and returns only its public key
        /// info. For example, a length of 3072 throws even for RSA.
        /// </summary>
        private SubjectPublicKeyInfo genereateKeyPair(SifrelemeAlgoritmasi anahtarTipi, int anahtarUzunlugu)
        {
            if (anahtarTipi != SifrelemeAlgoritmasi.RSA)
            {
                throw new Exception("Anahtar algoritması deteklenmemektedir: " + anahtarTipi);
            }
            switch (anahtarUzunlugu)
            {
                case 1024:
                case 2048:
                case 4096:
                    IAsymmetricKeyGenerator generator = null;
                    KeyGenerationParameters kgp = null;
                    if (anahtarTipi == SifrelemeAlgoritmasi.RSA)
                    {
                        generator = new RsaKeyGenerator(this.kart.SigningDevice);
                        kgp = new RsaKeyGenerationParameters(anahtarUzunlugu);
                    }
                    return generator.Generate(kgp);
                default:
                    throw new Exception("Anahtar uzunluğu deteklenmemektedir: " + anahtarUzunlugu);
            }
        }
    }
}
