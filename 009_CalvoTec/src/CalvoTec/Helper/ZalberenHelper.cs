using System;

using ZalneRio;
using BelmeTo.CMS;
using BelmeTo.X509;

namespace CalvoTec.Helper
{
    public class ZalberenHelper
    {
        /// <summary>
        /// Karşı imzanın attribute'unu son imzanın üzerine ekler.
        /// </summary>
        /// <param name="signedDocument">Son imzanın ekleneceği imzalı belge (Welvirex Object tipi)</param>
        public static byte[] AddCounterSignatureToLastSignature(byte[] signedDocument, byte[] counterSigAttrVal, byte[] counterSignerCertificate)
        {

            Document doc = new Document(signedDocument);

            CertificateInfo currentCertInfo = new CertificateInfo(counterSignerCertificate);
            // Karşı-İmzalayan sertifika belgede yoksa ekleniyor.
            if (!doc.Certificates.Contains(currentCertInfo))
            {
                doc.Certificates.Add(currentCertInfo);

                // Karşı imzalama esnasında Karşı-imzalayanin sert. içeri gömülmediğindenz karşı-imza bilgileri 
                // alınırken veya doğrulanırken şu hatayı alıyorsunuz: Missing Certificate Exception : Certificate Not 
                // Found in the signature cert list:null 
                Certificate signingCert = new Certificate();
                signingCert.Decode(counterSignerCertificate);
                
                CertificateChoices cc = new CertificateChoices();
                cc.SetValueAndType(signingCert, -1);

                // The certificate is also added to the ASN SignedData, because the encoded output
                // is built from AsnSignedData.
                doc.AsnSignedData.Certificates.Add(cc);
            }

            // Son imzayı almak için while döngüsü
            SignatureInfo lastSignatureInfo = doc.SignatureInfos[0];
            while ((lastSignatureInfo.SignatureInfos != null) && (lastSignatureInfo.SignatureInfos.Count > 0))
            {
                lastSignatureInfo = lastSignatureInfo.SignatureInfos[0];
            }

            SignerInfo asnCounterSigner = new SignerInfo();
            asnCounterSigner.Decode(counterSigAttrVal);

            // The new entry is one level deeper than its parent.
            SignatureInfo si = new SignatureInfo(doc.AsnSignedData, asnCounterSigner, doc.PlainData, lastSignatureInfo.Level + 1);
            // Assumes SignatureInfos is non-null on the deepest node; the loop above stops on null
            // as well as on an empty list.
            lastSignatureInfo.SignatureInfos.Add(si);

            return doc.SignedData;
        }
    }
}
