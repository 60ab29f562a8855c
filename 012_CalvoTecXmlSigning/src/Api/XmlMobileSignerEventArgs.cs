/*
 * Carries data both ways between XmlMobileSigner.sign and its OnMobileSign handler. The signer
 * fills HashToBeSigned. The handler returns SignatureValue and the raw Certificate bytes, or sets
 * Cancel to leave the document unsigned.
 */
namespace CalvoTec.XmlSigning.Api
{
    public class XmlMobileSignerEventArgs
    {
        private byte[] hashToBeSigned;
        private byte[] signatureValue;
        private byte[] certificate;
        private bool cancel;

        public byte[] HashToBeSigned
        {
            get { return hashToBeSigned; }
            set { hashToBeSigned = value; }
        }

        public byte[] SignatureValue
        {
            get { return signatureValue; }
            set { signatureValue = value; }
        }


        public byte[] Certificate
        {
            get { return certificate; }
            set { certificate = value; }
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
    }
}
