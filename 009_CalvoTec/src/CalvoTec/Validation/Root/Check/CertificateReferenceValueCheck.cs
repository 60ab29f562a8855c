/*
 * Checks the references of the certificates carried in a signature's validation data. It builds a
 * result tree with one inner result per certificate.
 */
using ZalneRio;
using ZalneRio.Config;
using BelmeTo.Exceptions;
using BelmeTo.X509;
using CalvoTec.Resources;

namespace CalvoTec.Validation.Root.Check
{
    class CertificateReferenceValueCheck : ReferenceValueCheck
    {
        /// <summary>
        /// Checks the references of each root certificate held in the
        /// validation data of the signature, stopping at the first failure.
        /// </summary>
        public override Result Process()
        {            
            Result result = new Result(this, ResultCode.Successfull);

            result.Code = ResultCode.Successfull;
            if (null == signatureInfo.CrlValues || signatureInfo.CrlValues.Count == 0)
            {
                result.Message = "İmza dahilinde kök sertifika yer almiyor.";
            }
            result.Message = "İmza dahilindeki kök sertifikalarin referanslari kontrol ediliyor...";
            Root.Check.RootCertificateReferencesChecker checker;
            // XML and XML time-stamp signature infos need the XML-specific reference checker;
            // every other kind uses the generic one.
            if (signatureInfo is ZalneRio.XmlSignatureInfo || signatureInfo is ZalneRio.XmlTimeStampSignatureInfo)
                checker = new Root.Check.XmlRootCertificateReferencesChecker(signatureInfo);
            else
                checker = new Root.Check.RootCertificateReferencesChecker(signatureInfo);
            Result subResult = null;

            // Post-incremented inside the format call, so the first message shows 1, the next 2,
            // and so on.
            int count = 1; // for result messages
            foreach (CertificateInfo cert in signatureInfo.CertificateValues)
            {
                subResult = new Result(this, ResultCode.Successfull);
                subResult.Code = ResultCode.Successfull;
                subResult.Message = string.Format("{0}. Kök sertifika icin referans kontrol ediliyor: [{1}]",
                    count++, cert.GetSubjectName(NameType.DistinguishedName));
              
                try
                {
                    // The checker's own result is nested under the numbered per-certificate
                    // sub-result.
                    subResult.AddInnerResult(checker.Check(cert.RawData));
                }
                catch (AsnOutofRangeException ex)
                {
                    // Only AsnOutofRangeException is caught here, and any other exception leaves
                    // this method. The new sub-result replaces the one built above, so its
                    // numbered message and subject name are lost.
                    subResult = new Result(this, ResultCode.UnSuccessfull);
                    subResult.Code = ResultCode.UnSuccessfull;
                    subResult.Message = string.Format("Sertifika icin referans kontrolü yapılırken hata olustu: " + ex.Message);
                }

                result.AddInnerResult(subResult);
                // Stops at the first failing certificate; AddInnerResult has already given the
                // overall result that certificate's code.
                if (subResult.Code != ResultCode.Successfull)
                    break;
            }
                        
            return result;
        }
    }
}
