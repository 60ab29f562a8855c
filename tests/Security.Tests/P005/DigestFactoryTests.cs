using System.Text;
using Org.BouncyCastle.Security;
using Xunit;
using ZalneRio;

namespace Security.Tests.P005
{
    /// <summary>
    /// Job: each ZalneRio digestor, chosen through the digest factory from an OID.
    /// </summary>
    public class DigestFactoryTests
    {
        /// <summary>
        /// Non-ASCII text, so the digests run over multi-byte UTF-8.
        /// </summary>
        static readonly byte[] Data = Encoding.UTF8.GetBytes("özet alınacak veri");

        [Theory]
        [InlineData("1.2.840.113549.2.5", "MD5")]
        [InlineData("1.3.14.3.2.26", "SHA-1")]
        [InlineData("2.16.840.1.101.3.4.2.4", "SHA-224")]
        [InlineData("2.16.840.1.101.3.4.2.1", "SHA-256")]
        [InlineData("2.16.840.1.101.3.4.2.2", "SHA-384")]
        [InlineData("2.16.840.1.101.3.4.2.3", "SHA-512")]
        [InlineData("1.3.36.3.2.1", "RIPEMD160")]
        public void DigestChosenByOid(string oid, string bcName)
        {
            IDigest digest = new DotNetDigestFactory().GetInstance(new DigestParameters(oid));

            // BouncyCastle computes the reference digest independently of the factory.
            byte[] expected = DigestUtilities.CalculateDigest(bcName, Data);
            Assert.Equal(expected, digest.Digest(Data));
            Assert.Equal(expected.Length, digest.DigestLength);
            // The digestor must report the same OID it was chosen by.
            Assert.Equal(oid, digest.Algorithm.Algorithm.Value);
        }

        [Fact]
        public void UnknownOidIsRefused()
        {
            // An OID with no digest behind it; any exception type passes.
            Assert.ThrowsAny<Exception>(() => new DotNetDigestFactory().GetInstance(new DigestParameters("1.2.3.4.5")));
        }
    }
}
