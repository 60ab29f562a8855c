/*
 * Runs a single-part digest on the device session: subclasses supply the mechanism, the algorithm
 * identifier and the output length, and Digest calls DigestInit before Digest on the shared
 * session for every input.
 */
using BelmeTo.CMS;
using BelmeTo.X509;
using ZalneRio;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;


namespace Welvirex.CryptoHW.Digestion
{
    public abstract class DeviceDigest : IDigest
    {
        protected abstract Mechanism digestMec { get; }

        public abstract DigestAlgorithmIdentifier Algorithm { get; }

        public abstract int DigestLength { get; }

        Device device;

        public DeviceDigest(Device device)
        {
            this.device = device;
        }

        public byte[] Digest(byte[] data)
        {
            device.capi.DigestInit(device.hSession, digestMec);
            return device.capi.Digest(device.hSession, data);
        }
    }
}
