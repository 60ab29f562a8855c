/*
 * Holds one signature's name, signed bytes, Contents value, signing date and timestamp flag, as
 * validate fills them.
 */
using System;

namespace CalvoTec.PdfSigning
{
    public class PdfSignerInfo
    {
        public string SignatureName { get; set; }
        public bool IsTimeStamp { get; set; }
        public byte[] SignedData { get; set; }
        public byte[] SignatureValue { get; set; }
        public DateTime SignatureDate { get; set; }
    }
}
