/*
 * Holds one document queued for an enveloping signature: its bytes, whether it should be embedded,
 * and the reference id it was added under.
 */
namespace CalvoTec.XmlSigning.Api
{
    public class DocumentEmbedInfo
    {
        public byte[] InputData { get; internal set; }
        public bool Embed { get; internal set; }
        public string ReferenceId { get; internal set; }

        public DocumentEmbedInfo(byte[] inputData, bool embed, string referenceId)
        {
            InputData = inputData;
            Embed = embed;
            ReferenceId = referenceId;
        }
    }
}
