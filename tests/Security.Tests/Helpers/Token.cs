using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Security.Tests.Helpers
{
    /// <summary>
    /// The stand-in smart card for the tests: runs stubs/token/setup.sh once per test process
    /// (SoftHSM2 token in a folder of its own, the kernel32 shim and the ABI adapter), puts the
    /// kernel32 shim next to Security.dll where .NET looks for "kernel32.dll", and gives the
    /// adapter's path for the card-library setting (CardLibs / KartKutuphaneleri).
    /// Tests that use the token belong to the "Token" collection, so they never run at once.
    /// </summary>
    public static class Token
    {
        public const string Label = "SecurityTest";
        public const string UserPin = "123456";
        public const string SoPin = "12345678";

        private static readonly object sync = new object();
        private static string folder;

        /// <summary>Path of the adapter module (the stand-in vendor PKCS#11 library).</summary>
        public static string AdapterPath
        {
            get { return Path.Combine(Folder, "libp11adapter.so"); }
        }

        /// <summary>The token's folder; set up on first use.</summary>
        public static string Folder
        {
            get
            {
                lock (sync)
                {
                    if (folder == null)
                        folder = SetUp();
                    return folder;
                }
            }
        }

        private static string SetUp()
        {
            string dir = Path.Combine(Path.GetTempPath(), "security-token-" + Environment.ProcessId);
            var start = new ProcessStartInfo("sh")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Path.Combine(RepositoryRoot(), "stubs", "token", "setup.sh"));
            start.ArgumentList.Add(dir);
            start.Environment["TOKEN_LABEL"] = Label;
            start.Environment["TOKEN_USER_PIN"] = UserPin;
            start.Environment["TOKEN_SO_PIN"] = SoPin;
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException("stubs/token/setup.sh failed: " + output + error);
            }
            // SoftHSM2 reads SOFTHSM2_CONF natively; the adapter also finds softhsm2.conf next to itself.
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", Path.Combine(dir, "softhsm2.conf"));
            PlaceShim(Path.Combine(dir, "libkernel32.dll.so"));
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                try { Directory.Delete(dir, true); } catch (Exception) { }
            };
            return dir;
        }

        /// <summary>Copies the shim next to the test assembly (an atomic rename, so a loaded copy is never overwritten in place).</summary>
        private static void PlaceShim(string built)
        {
            string target = Path.Combine(AppContext.BaseDirectory, "libkernel32.dll.so");
            if (File.Exists(target))
                return;
            string temp = target + "." + Environment.ProcessId + ".tmp";
            File.Copy(built, temp, true);
            File.Move(temp, target, true);
        }

        private static string RepositoryRoot([CallerFilePath] string thisFile = "")
        {
            foreach (string start in new[] { Path.GetDirectoryName(thisFile), AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (string d = start; !string.IsNullOrEmpty(d); d = Path.GetDirectoryName(d))
                {
                    if (File.Exists(Path.Combine(d, "stubs", "token", "setup.sh")))
                        return d;
                }
            }
            throw new InvalidOperationException("stubs/token/setup.sh not found");
        }
    }
}
