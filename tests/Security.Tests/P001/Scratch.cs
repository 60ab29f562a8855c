using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Utilities;
using Org.BouncyCastle.Cms;
using Security.Tests.Helpers;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using Xunit;
using Xunit.Abstractions;

namespace Security.Tests.P001
{
    [Collection("Token")]
    public class Scratch
    {
        readonly ITestOutputHelper o;
        public Scratch(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void S3()
        {
            ApiAyarlari a = ApiCard.Ayarlar;
            StandInServerFixture f = StandInServerFixture.Shared;
            var good = GatedTests.StandInCms(f.Signer);
            var r = new CalvoTec.DocumentValidator { Config = ZalneRio.Config.WelvirexConfig.DefaultConfig }.Validate(new ZalneRio.Document(good.ImzaliBelge), new ZalveRia.VerificationProvider());
            o.WriteLine(r.GetLog());
        }

        [Fact]
        public void S2()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            byte[] veri = CmsTests.Veri;
            byte[] cms = AracKutusu.AyrikImzala(kart, imzaci, Ozet.OzetAl(veri, OzetTipi.SHA256), OzetTipi.SHA256);
            ImzaliVeri iv = new ImzaliVeri(veri, cms);
            Imza imza = iv.Imzalar[0];
            byte[] seri = AracKutusu.SeriImzala(kart, imzaci, Ozet.OzetAl(imza.ImzaDegeri, OzetTipi.SHA256), OzetTipi.SHA256);
            o.WriteLine(Asn1Dump.DumpAsString(Asn1Object.FromByteArray(seri)));
            ImzaliVeri seriIle = AracKutusu.SeriImzaEkle(imza, seri);
            o.WriteLine(Asn1Dump.DumpAsString(Asn1Object.FromByteArray(seriIle.ImzaliBelge)));
        }
    }
}
