/*
 * Turns a ZalneRio.Document and an optional validation result into a tree of XML-serializable info
 * objects rooted at DocumentInfo ("data"), and converts that tree to and from XML text. Create
 * fills IsSigned and an optional ValidationInfo, and fills the SignatureInfos tree only for signed
 * documents. Serialize and FromXml pass the object to DocumentSerializer, which drives
 * XmlSerializer with the ISO-8859-9 encoding held in its static field.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using ZalneRio;

namespace CalvoTec.Info
{
    [XmlRoot("data"), Serializable]
    public class DocumentInfo
    {
        private bool isSigned;
        private SignatureInfos signatureInfos;
        private ValidationInfo validationInfo;

        public bool IsSigned
        {
            get { return isSigned; }
            set { isSigned = value; }
        }

        public ValidationInfo ValidationInfo
        {
            get { return validationInfo; }
            set { validationInfo = value; }
        }

        public SignatureInfos SignatureInfos
        {
            get { return signatureInfos; }
            set { signatureInfos = value; }
        }

        public DocumentInfo() { }

        /// <summary>
        ///  Belgeye ait bilgileri create eden method
        /// </summary>
        /// <param name="document">Belge</param>
        /// <returns>Belgeden uretilen DocumentInfo</returns>
        public static DocumentInfo Create(ZalneRio.Document document)
        {
            // Passing null skips the validation block, so ValidationInfo stays null and no
            // validationInfo element is written to the XML.
            return Create(document, null);
        }

        /// <summary>
        ///  Belgeye ait bilgileri create eden method
        /// </summary>
        /// <param name="document">Belge</param>
        /// <returns>Belgeden uretilen DocumentInfo</returns>
        public static DocumentInfo Create(ZalneRio.Document document, ZalneRio.Result validationResult)
        {
            DocumentInfo di = new DocumentInfo();

            //documentInfo icine belge bilgileri ekleniyor
            di.isSigned = document.IsSigned;

            // Validation is recorded before the IsSigned check, so an unsigned document still
            // carries its log and flag. IsSuccessful is true only when the result code equals
            // ResultCode.SUCCESS.
            if (validationResult != null)
            {
                di.ValidationInfo = new ValidationInfo();
                di.ValidationInfo.Log = validationResult.GetLog();
                di.ValidationInfo.IsSuccessful = validationResult.Code == ResultCode.SUCCESS;
            }

            // For an unsigned document SignatureInfos stays null. For a signed one it holds one
            // entry per top-level signature, each with its counter-signatures nested recursively.
            if (!di.isSigned)
                return di;

            // belgedeki imzalara ait bilgiler dolduruluyor.
            di.SignatureInfos = CalvoTec.Info.SignatureInfos.Create(document.SignatureInfos);

            return di;
        }

        /// <summary>
        /// XML serialize edilmis halini DocumentInfo nesenesine donusturur.
        /// </summary>
        /// <param name="xml">XML degeri</param>
        /// <returns>Donusturulmus DocumentInfo</returns>
        public static DocumentInfo FromXml(string xml)
        {
            return DocumentSerializer.Deserialize<DocumentInfo>(xml);
        }

        /// <summary>
        /// XML serialize edilmis halini verir
        /// </summary>
        /// <returns>XML serialize edilmis hali</returns>
        public string Serialize()
        {
            return DocumentSerializer.Serialize(this);
        }
    }

    class DocumentSerializer
    {
        private const string ISO_8859_9 = "iso-8859-9";

        /// <summary>
        /// Nesneyi xml serialize eder
        /// </summary>
        public static string Serialize(Object obj)
        {
            // The writer is declared outside the try so the finally block can close it even when
            // constructing the serializer or calling Serialize throws.
            XmlWriter xmlWriter = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(obj.GetType());

                StringBuilder builder = new StringBuilder(String.Empty);

                XmlWriterSettings settings = new XmlWriterSettings();
                // OmitXmlDeclaration keeps any encoding name out of the output. Because the writer
                // targets a StringBuilder, the result is a .NET string, not encoded bytes, and it
                // has no indentation.
                settings.Encoding = ISO_8859_9_ENCODING;
                settings.Indent = false;
                settings.OmitXmlDeclaration = true;

                xmlWriter = XmlWriter.Create(builder, settings);

                serializer.Serialize(xmlWriter, obj);

                return builder.ToString();
            }
            finally
            {
                if (xmlWriter != null)
                    xmlWriter.Close();
            }

        }
        /// <summary>
        /// Resolved once from CodePagesEncodingProvider, which supplies code-page encodings such as
        /// ISO-8859-9 that .NET Core lacks by default. Both Serialize and Deserialize read this
        /// field.
        /// </summary>
        private static readonly Encoding ISO_8859_9_ENCODING = CodePagesEncodingProvider.Instance.GetEncoding("iso-8859-9");

        /// <summary>
        /// Xml serialize edilmis xml'i nesneye cevirir
        /// </summary>
        /// <typeparam name="T">Nesenin tipi</typeparam>
        /// <param name="xml">Serialized xml</param>
        /// <returns>Deserialized nesne</returns>
        public static T Deserialize<T>(string xml)
        {
            MemoryStream mStream = null;
            StreamReader sReader = null;
            XmlReader xmlReader = null;

            try
            {
                // The string is encoded to ISO-8859-9 bytes and decoded back with the same
                // encoding. Characters that code page cannot represent are therefore replaced by
                // the encoding's fallback before XmlSerializer sees them. A null xml throws from
                // GetBytes.
                mStream = new MemoryStream(ISO_8859_9_ENCODING.GetBytes(xml));
                sReader = new StreamReader(mStream, ISO_8859_9_ENCODING);

                xmlReader = XmlReader.Create(sReader);
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                return (T)serializer.Deserialize(xmlReader);
            }
            finally
            {
                // Readers are closed from the outermost inward. Each Close is null-guarded because
                // a failure part-way leaves the later objects unassigned.
                if (xmlReader != null)
                    xmlReader.Close();
                if (sReader != null)
                    sReader.Close();
                if (mStream != null)
                    mStream.Close();
            }

        }
    }
}
