/*
 * Collects the validity, serial number, digest algorithm and extension settings for issuing a
 * certificate, and turns the extension list into X.509 extensions.
 */
using BelmeTo.CMS;
using BelmeTo.X509;
using System;
using System.Collections.Generic;
using System.Linq;
using tr.com.welvirex.eimza.api.araclar;

namespace tr.com.welvirex.eimza.api.pki
{
    public class SertifikaUretimBilgileri
    {
        public SertifikaUretimBilgileri()
        {
            SertifikaUzantilari = new List<SertifikaUzantisi>();
        }
        public DateTime BaslangicZamani { get; set; }
        public DateTime BitisZamani { get; set; }
        public byte[] SeriNo { get; set; }
        public OzetTipi OzetAlgoritmasi { get; set; }
        public List<SertifikaUzantisi> SertifikaUzantilari { get; private set; }
        /// <summary>
        /// Key identifier extensions get their key before encoding. The subject identifier takes
        /// spki. The authority identifier takes the issuer's key, or spki itself when rootCert is
        /// null, as for a self-signed certificate. The list's extension objects are changed in
        /// place, and any extension whose ToExtension returns null is dropped.
        /// </summary>
        internal Extension[] GetExtensions(SubjectPublicKeyInfo spki, TBSCertificate rootCert)
        {
            List<Extension> exts = new List<Extension>();
            Extension ext = null;
            foreach (SertifikaUzantisi u in SertifikaUzantilari)
            {
                if (u is KonuAnahtarTanimlayiciUzantisi)
                {
                    (u as KonuAnahtarTanimlayiciUzantisi).SPKI = spki;
                }
                else if (u is OtoriteAnahtarTanimlayiciUzantisi)
                {
                    (u as OtoriteAnahtarTanimlayiciUzantisi).SPKI = rootCert != null ? rootCert.SubjectPublicKeyInfo : spki;
                }
                ext = u.ToExtension();
                if (ext != null)
                    exts.Add(ext);
            }
            return exts.ToArray();
        }
    }

}
