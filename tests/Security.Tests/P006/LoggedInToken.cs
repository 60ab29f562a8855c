using System.Text;
using Security.Tests.Helpers;
using Welvirex.CryptoHW;
using Xunit;

namespace Security.Tests.P006
{
    /// <summary>A Device on the stand-in token, logged in as the user; logs out and finalises on Dispose.</summary>
    internal sealed class LoggedInToken : IDisposable
    {
        public Device Device { get; }
        public Slot Slot { get; }

        public LoggedInToken()
        {
            Device = new Device(Token.AdapterPath, true);
            Slot = FindSlot(Device);
            Assert.True(Device.Login(Slot, Token.UserPin), Device.GetLoginError(Slot.Id));
        }

        /// <summary>The slot holding the initialised token (SoftHSM2 also lists an empty one).</summary>
        public static Slot FindSlot(Device device)
        {
            return device.Slots.First(s => Encoding.UTF8.GetString(device.Capi.GetTokenInfo(s.Id).label).Trim() == Token.Label);
        }

        public void Dispose()
        {
            Device.Logout();
            Device.Dispose();
        }
    }
}
