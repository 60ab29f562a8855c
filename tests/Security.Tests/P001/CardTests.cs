using Security.Tests.Helpers;
using tr.com.welvirex.eimza.api;
using tr.com.welvirex.eimza.api.araclar;
using Xunit;

namespace Security.Tests.P001
{
    /// <summary>Jobs: cards and their certificates; login, logout, PIN change and unblock.</summary>
    [Collection("Token")]
    public class CardTests
    {
        [Fact]
        public void Cards_readers_and_certificates_are_listed()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);

            Assert.True(imzaci.ImzalamaYapabilirMi);
            Assert.Same(kart, imzaci.AkilliKart);
            Assert.False(string.IsNullOrEmpty(kart.KartOkuyucu.OkuyucuMarkasi));
            Assert.Contains(Sertifika.SertifikalariAl(ApiCard.Ayarlar), s => s.KonuDN.Contains(ApiCard.SignerName));
            Assert.NotNull(Sertifika.ImzalamaSertifikasiniAl(ApiCard.Ayarlar));
            using (AkilliKartSeti set = new AkilliKartSeti(ApiCard.Ayarlar.KartKutuphaneleri))
            {
                Assert.NotEmpty(set.AkilliKartlariAl(true));
            }
        }

        [Fact]
        public void Login_logout_pin_change_and_unblock()
        {
            AkilliKart kart = ApiCard.Card();
            Sertifika imzaci = ApiCard.Signer(kart);
            Assert.True(kart.OturumAcikMi);
            kart.OturumKapat();
            // Without a session the card reports none and no longer signs.
            Assert.False(kart.OturumAcikMi);
            Assert.ThrowsAny<Exception>(() => AracKutusu.AyrikImzala(kart, imzaci, new byte[32], OzetTipi.SHA256));
            Assert.False(kart.OturumAc("000000"));

            AracKutusu.PinKoduDegistir(kart, Token.UserPin, "654321");
            try
            {
                Assert.True(kart.OturumAc("654321"));
                kart.OturumKapat();
                // Unblock: the SO PIN (PUK) sets a new user PIN, here the original one.
                AracKutusu.PinKoduAc(kart, Token.SoPin, Token.UserPin);
            }
            catch
            {
                AracKutusu.PinKoduDegistir(kart, "654321", Token.UserPin);
                throw;
            }
            Assert.True(kart.OturumAc(Token.UserPin));
            Assert.Throws<KartHatasi>(() => AracKutusu.PinKoduDegistir(kart, "000000", "111111"));
        }
    }
}
