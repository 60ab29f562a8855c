/*
 * Static routines that load stored signature, timestamp and OCSP files from fixed paths and run
 * archive, hashing, OCSP and store code on them. Results are computed and discarded, except for
 * one message box. GetRevocationRefValsFrom_ESX_L_T1 also fills the CRL and OCSP stores with the
 * revocation values embedded in a signature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BelmeTo;
using BelmeTo.X509;
using ZalneRio;
using ZalneRio.Config;
using CalvoTec.Archive;
using CalvoTec.Ocsp;
using CalvoTec.Validation.Ocsp.Check;
using CalvoTec.Validation.Root.Store;

namespace CalvoTec.Test
{
    public class TubitakTest
    {
        /// <summary>
        /// Wraps the bytes in a SEQUENCE: the length is inserted at the front first and the tag
        /// before it, giving tag, length, content; e.g. 3 content bytes get a length encoding of 3,
        /// then the SEQUENCE tag in front.
        /// </summary>
        protected static byte[] combineEncodings(byte[] v)
        {
            List<byte> encoding = new List<byte>(v);
            AsnLength asnLength = new AsnLength(encoding.Count);
            encoding.InsertRange(0, asnLength.Encode());
            AsnTag asnTag = new AsnTag(AsnClass.Universal, AsnStructure.Constructed, AsnType.SEQUENCE);
            encoding.InsertRange(0, asnTag.Encode());
            return encoding.ToArray();
        }
        /// <summary>
        /// Digests the data covered by the CAdES-X type 1 timestamp with DotNetSha1Digestor and
        /// compares it, as hex, with the message imprint in that timestamp's TSTInfo.
        /// </summary>
        public static void MessageImprintForT1_Timestamp2()
        {
            try
            {
                byte[] p7b = System.IO.File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\20090813\esa_tub.p7b");
                Document doc = new Document(p7b);
                SignatureInfo sigInfo = doc.SignatureInfos[0];
                byte[] timeStampData = ArchiveManager.DefaultInstance.GetTimeStampDataForCAdES_X_T1(sigInfo);
                string calculatedHash = TubitakTest.toHex(new DotNetSha1Digestor().Digest(timeStampData));
                TSTInfo tstInfo = new TSTInfo();
                tstInfo.Decode(sigInfo.GetCAdES_T1_TimeStamp().TimeStamp.PlainData);
                string hash = TubitakTest.toHex(tstInfo.MessageImprint.HashedMessage.Octet);
                bool result = calculatedHash == hash;
                result.ToString();
                
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed, so failures produce no output.
                ex.ToString();
            }
        }
        /// <summary>
        /// Digests the concatenation of signature, timestamp, certificate refs and revocation refs,
        /// in that order, and compares it as hex with a stored message imprint.
        /// </summary>
        public static void MessageImprintForT1_Timestamp()
        {
            string messageImprint = TubitakTest.toHex(File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\20090817\cadeshash\mesimp_tub.dat"));
            DotNetSha1Digestor digestor = new DotNetSha1Digestor();
            Document document = new Document(File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\20090817\cadeshash\Signature-C-X-1.p7b"));
            string doc_string = document.ToString();
            byte[] signature = File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\20090817\cadeshash\signature");
            byte[] timestamp = File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\20090817\cadeshash\timestamp");
            byte[] certrefs = File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\20090817\cadeshash\certrefs");
            byte[] revrefs = File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\20090817\cadeshash\revrefs");
            MemoryStream stream = new MemoryStream();
            byte[] b = signature;
            stream.Write(b, 0, b.Length);
            b = timestamp;
            stream.Write(b, 0, b.Length);
            b = certrefs;
            stream.Write(b, 0, b.Length);
            b = revrefs;
            stream.Write(b, 0, b.Length);
            byte[] hash = stream.ToArray();
            hash = digestor.Digest(hash);
            string calculatedHash = TubitakTest.toHex(hash);
            if (messageImprint == calculatedHash)
            {
                MessageBox.Show("OLOL");
            }
        }
        /// <summary>
        /// Checks the signature's first embedded OCSP value against its OCSP references.
        /// </summary>
        public static void OcspRefCheck()
        {
            Document doc = new Document(File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\esa_eija.p7b"));
            SignatureInfo sigInfo = doc.SignatureInfos[0];
            OcspReferenceChecker checker = new OcspReferenceChecker(sigInfo);
            byte[] ocsp = sigInfo.OcspValues[0].Encode();
            checker.Check(ocsp);
        }
        public static void ArchiveTsCheck()
        {
            Document doc = new Document(File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\esa_tub.p7b"));
            SignatureInfo sigInfo = doc.SignatureInfos[0];
            // Builds the data covered by the archive timestamp.
            ArchiveManager.DefaultInstance.GetTimeStampDataForArcihveValidation(sigInfo, sigInfo.GetArchiveTimeStamp());
        }
        /// <summary>
        /// Writes both the inner BasicOCSPResponse bytes of a decoded OCSPResponse and their
        /// decode-then-encode result, so the two files can be compared byte for byte.
        /// </summary>
        public static void OcspVersionCheck()
        {
            OCSPResponse dotnetOcsp = new OCSPResponse();
            dotnetOcsp.Decode(System.IO.File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\ocsp_raw.dat"));
            System.IO.File.WriteAllBytes(@"D:\test\arsiv\java\tubitak\basicOcsp_raw.dat", dotnetOcsp.ResponseBytes.Response.Octet);
            BasicOCSPResponse basicOcspResp = new BasicOCSPResponse();
            basicOcspResp.Decode(dotnetOcsp.ResponseBytes.Response.Octet);
            System.IO.File.WriteAllBytes(@"D:\test\arsiv\java\tubitak\basicOcsp_net_encode.dat", basicOcspResp.Encode());
        }
        /// <summary>
        /// Two uppercase hex digits per byte: 10 gives "0a", padded and then uppercased to "0A";
        /// 255 gives "FF". An empty array gives an empty string.
        /// </summary>
        private static string toHex(byte[] bArr)
        {
            string s= String.Empty;
            foreach (byte b in bArr)
            {
                s += (b < 16 ? "0" : "") + Convert.ToString(b, 16);
            }
            s=s.ToUpper();

            return s;
        }
        /// <summary>
        /// Equal only when the lengths match and every byte matches at the same position.
        /// </summary>
        private static bool compare(byte[] b1, byte[] b2)
        {
            if (b1.Length != b2.Length)
            {
                return false;
            }
            for (int i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i])
                {
                    return false;
                }
            }
            return true;
        }
        public static void GetRevocationRefValsFrom_ESX_L_T1()
        {
            // Points the default configuration at a root certificate directory before the stores
            // below are created.
            WelvirexConfig.DefaultConfig.RootBase = @"C:\WELVIREX\RootBase\WELVIREXKokSertifikalar\";
            Document doc = new Document(File.ReadAllBytes(@"D:\test\arsiv\java\tubitak\esx-l-t1_tub.p7b"));
            SignatureInfo sigInfo = doc.SignatureInfos[0];
            List<CertificateList> crlList = sigInfo.CrlValues;
            List<BasicOCSPResponse> ocspList = sigInfo.OcspValues;

            CrlStore welvirexCrlStore = new CrlStore();
            foreach (CertificateList crl in crlList)
            {
                welvirexCrlStore.AddCrlFile(crl.Encode());
            }

            // Uses the default configuration, so without either disk-write flag both adds do
            // nothing.
            OcspStore welvirexOcspStore = new OcspStore();
            welvirexOcspStore.AddOcsp(sigInfo.Certificate, ocspList[0].Encode());
            // The second OCSP value is stored under the signer's issuer certificate; at least two
            // OCSP values must be present, or the index throws.
            welvirexOcspStore.AddOcsp(ExternalRootCertificateStore.Instance.GetIssuerCert(sigInfo.Certificate), ocspList[1].Encode());
        }
    }
}
