using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ZalneRio.Config
{
    /// <summary>
    /// Binary değerleri Config ler içerisinde
    /// serialize/deserialize yaparken xml versionlarına uyumlu
    /// olduğundan, veri tipini ISO_8859_9 setleyerek
    /// exception'dan kurtulmak için deserialize ederken 
    /// XmlSerializer'a XMLReader ile parametre veriyoruz.
    /// </summary>
    public class ConfigSerializer
    {
        /// <summary>
        /// RevocationPoint.xml : indexDocument elementi olan versiyonu yazıyoruz burada.
        /// Veri setinin ISO-8859-9 dan geldiğini belirtiyoruz.
        /// Binary convert işleminin sıkıntısız yapılabilmesi için.
        /// </summary>
        public const string ISO_8859_9 = "iso-8859-9";

        /// <summary>
        /// Resolved once at type load, after registering the code-pages provider that .NET needs
        /// for this code page.
        /// </summary>
        public static readonly Encoding ISO_8859_9_ENCODING = getIso88599Encoding();

        private static Encoding getIso88599Encoding()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(ISO_8859_9);
        }

        /// <summary>
        /// RevocationPoint.xml : indexDocument elementlı versiyonu 
        /// serialize işlemi için tercih ettik.
        /// </summary>
        /// <param name="obj"></param>
        public static string Serialize(object obj)
        {
            XmlWriter xmlWriter = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                StringBuilder builder = new StringBuilder(string.Empty);

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = ISO_8859_9_ENCODING;

                // Output is one line without indentation.
                settings.Indent = false;
                // No declaration is written, since a StringBuilder-backed writer would otherwise
                // claim UTF-16 rather than the chosen encoding.
                settings.OmitXmlDeclaration = true;

                xmlWriter = XmlWriter.Create(builder, settings);
                xmlSerializer.Serialize(xmlWriter, obj);
                return builder.ToString();
            }
            finally
            {
                if (xmlWriter != null)
                    xmlWriter.Close();
            }
        }

        /// <summary>
        /// Config instance
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string xml)
        {
            MemoryStream memoryStream = null;
            StreamReader streamReader = null;
            XmlReader xmlReader = null;
            try
            {
                // The string is turned back into bytes with the same code page and read through a
                // matching StreamReader, so characters in that code page come back as they were
                // written.
                memoryStream = new MemoryStream(ISO_8859_9_ENCODING.GetBytes(xml));
                streamReader = new StreamReader(memoryStream, ISO_8859_9_ENCODING);
                xmlReader = XmlReader.Create(streamReader);

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                return (T)xmlSerializer.Deserialize(xmlReader);
            }
            finally
            {
                // Closed in reverse order of creation; each is checked because any constructor
                // above may throw first.
                if (xmlReader != null)
                    xmlReader.Close();
                if (streamReader != null)
                    streamReader.Close();
                if (memoryStream != null)
                    memoryStream.Close();
            }
        }
    }

}
