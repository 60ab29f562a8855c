/*
 * Holds the subject fields of a certificate request and converts between them and ASN.1 names.
 * FromCertificationRequest reads a decoded PKCS#10 request back into the fields and its
 * alternative name. ToName builds the subject name that Sertifikaci puts into a new request.
 */
using BelmeTo.pkcs10;
using ZalneRio;
using ZalneRio.Parsing;
using System;

namespace tr.com.welvirex.eimza.api.pki
{
    public class SertifikaTalepBilgisi
    {
        public SertifikaTalepBilgisi()
        {
            // Starts with an empty alternative name so that ToExtension can always be called on
            // it. It is replaced only when a request carries one.
            KonuAlternatifAdi = new KonuAlternatifAdiUzantisi();
        }
        public string OrtakAd { get; set; }
        public string KimlikNo { get; set; }
        public string Unvan { get; set; }
        public string Kurum { get; set; }
        public string Birim { get; set; }
        public string Ulke { get; set; }
        public string Yer { get; set; }
        public KonuAlternatifAdiUzantisi KonuAlternatifAdi { get; private set; }
        internal static SertifikaTalepBilgisi FromCertificationRequest(CertificationRequest certReq)
        {
            NameParser p = new NameParser(certReq.CertificationRequestInfo.Subject);
            SertifikaTalepBilgisi talep = new SertifikaTalepBilgisi();
            talep.Birim = p.GetNameValue(NameType.OrganizationUnit);
            talep.KimlikNo = p.GetNameValue(NameType.SerialNumber);
            talep.Kurum = p.GetNameValue(NameType.Organization);
            talep.OrtakAd = p.GetNameValue(NameType.CommonName);
            talep.Ulke = p.GetNameValue(NameType.Country);
            talep.Unvan = p.GetNameValue(NameType.Title);
            talep.Yer = p.GetNameValue(NameType.LocalityName);
            if (certReq.CertificationRequestInfo.Attributes.Count > 0)
            {
                foreach (BelmeTo.X509.Attribute attr in certReq.CertificationRequestInfo.Attributes)
                {
                    // The PKCS#9 extensionRequest; "2.5.4.14" is read too, as earlier requests made by Sertifikaci carry it.
                    if (attr.Type.Value == "1.2.840.113549.1.9.14" || attr.Type.Value == "2.5.4.14")
                    {
                        if (attr.Values.Count > 0)
                        {
                            BelmeTo.X509.Extensions exts = new BelmeTo.X509.Extensions();
                            // Only the first attribute value is decoded, and it is read as a DER
                            // sequence of extensions.
                            exts.Decode(attr.Values[0].Encode());
                            foreach (BelmeTo.X509.Extension ext in exts)
                            {
                                if (ext.ExtId.Value == "2.5.29.17")
                                {
                                    BelmeTo.X509.SubjectAlternativeName san = new BelmeTo.X509.SubjectAlternativeName();
                                    san.Decode(ext.ExtnValue.Octet);
                                    talep.KonuAlternatifAdi = KonuAlternatifAdiUzantisi.FromSubjectAlternativeName(san);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return talep;
        }
        internal BelmeTo.Name ToName()
        {
            var nb = new Welvirex.Asn1Utils.NameBuilder();
            // Null or empty fields are left out of the name. A value of only spaces passes this
            // check and is added as an empty string after Trim. Fields are added in this fixed
            // order.
            if (!string.IsNullOrEmpty(OrtakAd)) nb.AddMember(NameType.CommonName, OrtakAd.Trim());
            if (!string.IsNullOrEmpty(KimlikNo)) nb.AddMember(NameType.SerialNumber, KimlikNo.Trim());
            if (!string.IsNullOrEmpty(Unvan)) nb.AddMember(NameType.Title, Unvan.Trim());
            if (!string.IsNullOrEmpty(Yer)) nb.AddMember(NameType.LocalityName, Yer.Trim());
            if (!string.IsNullOrEmpty(Ulke)) nb.AddMember(NameType.Country, Ulke.Trim());
            if (!string.IsNullOrEmpty(Kurum)) nb.AddMember(NameType.Organization, Kurum.Trim());
            if (!string.IsNullOrEmpty(Birim)) nb.AddMember(NameType.OrganizationUnit, Birim.Trim());
            return nb.ToName();
        }
    }
}
