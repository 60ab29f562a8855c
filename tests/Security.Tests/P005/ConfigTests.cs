using System.Text;
using Xunit;
using ZalneRio.Config;

namespace Security.Tests.P005
{
    /// <summary>
    /// Job: settings with Turkish characters saved to WelvirexApi.config and loaded back through
    /// WelvirexConfig.
    /// </summary>
    [Collection("Token")] // with the API's settings tests, which save the same file
    public class ConfigTests
    {
        [Fact]
        public void TurkishSettingsSurviveSaveAndLoad()
        {
            // A GUID-named folder keeps runs apart. The finally block removes it with everything
            // in it.
            string dir = Path.Combine(Path.GetTempPath(), "welvirex-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string path = Path.Combine(dir, "WelvirexApi.config");
                WelvirexConfig saved = new WelvirexConfig();
                saved.MakeDefaultSettings();
                // Every Turkish letter here exists in ISO-8859-9, so all must survive the
                // single-byte code page.
                saved.CrlBase = Path.Combine(dir, "Çağrı Şükrü İğdır ölçü");
                saved.SignatureProfileFolder = Path.Combine(dir, "İmza Profilleri");
                saved.TimestampMethod = TimestampMethod.WelvirexService;
                saved.CustomTimestampServerUrl = "http://127.0.0.1:1/zaman-damgası";
                // List equality below checks order too, so the options must load back in this
                // order.
                saved.CrlCheckOptions = new List<CrlCheckOption> { CrlCheckOption.Eshs, CrlCheckOption.OfflineSavedData };
                saved.Serialize(path);

                // The file is written in the ISO-8859-9 code page it is read with.
                string text = File.ReadAllText(path, ConfigSerializer.ISO_8859_9_ENCODING);
                Assert.Contains("Çağrı Şükrü İğdır ölçü", text);

                WelvirexConfig loaded = new WelvirexConfig();
                loaded.Deserialize(path);
                Assert.Equal(saved.CrlBase, loaded.CrlBase);
                Assert.Equal(saved.SignatureProfileFolder, loaded.SignatureProfileFolder);
                Assert.Equal(TimestampMethod.WelvirexService, loaded.TimestampMethod);
                Assert.Equal(saved.CustomTimestampServerUrl, loaded.CustomTimestampServerUrl);
                Assert.Equal(saved.CrlCheckOptions, loaded.CrlCheckOptions);
                // StoreLevel is left at its default and must still round-trip.
                Assert.Equal(saved.StoreLevel, loaded.StoreLevel);

                // The clone must carry the loaded values, not defaults.
                WelvirexConfig cloned = loaded.Clone();
                Assert.Equal(saved.CustomTimestampServerUrl, cloned.CustomTimestampServerUrl);
                Assert.Equal(TimestampMethod.WelvirexService, cloned.TimestampMethod);
                Assert.Equal(saved.SignatureProfileFolder, cloned.SignatureProfileFolder);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DefaultConfigIsSavedBesideTheAssembly()
        {
            // The file SaveDefaultConfig writes beside the assembly. Any existing copy is kept in
            // memory and put back in finally, for the other tests in the same collection.
            string path = Path.Combine(Path.GetDirectoryName(typeof(WelvirexConfig).Assembly.Location), "WelvirexApi.config");
            byte[] before = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                // The file is deleted first, so File.Exists below proves this call wrote it.
                if (before != null)
                    File.Delete(path);
                WelvirexConfig.SaveDefaultConfig();
                Assert.True(File.Exists(path));
                WelvirexConfig loaded = new WelvirexConfig();
                loaded.Deserialize(path);
                Assert.Equal(WelvirexConfig.DefaultConfig.CrlBase, loaded.CrlBase);
            }
            finally
            {
                if (before != null)
                    File.WriteAllBytes(path, before);
                else if (File.Exists(path))
                    File.Delete(path);
            }
        }
    }
}
