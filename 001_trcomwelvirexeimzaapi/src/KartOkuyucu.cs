using System;
using Welvirex.CryptoHW;

namespace tr.com.welvirex.eimza.api
{
    /// <summary>
    /// Akıllı kart okuyucularını temsil eder.
    /// </summary>
    public sealed class KartOkuyucu
    {
        private AkilliKart kart;
        private DeviceInfo deviceInfo;
        private int yuvaNumarasi;

        internal KartOkuyucu(AkilliKart kart, DeviceInfo deviceInfo, int yuvaNo)
        {
            this.kart = kart;
            this.deviceInfo = deviceInfo;
            // The slot number is stored as given and is never checked against the device.
            this.yuvaNumarasi = yuvaNo;
        }

        /// <summary>
        /// Akıllı kart okuyucusunun üretici markasını döndürür.
        /// </summary>
        public String OkuyucuMarkasi
        {
            get
            {
                // This is the manufacturer id exactly as the device reports it.
                return deviceInfo.ManufacturerID;
            }
        }

        /// <summary>
        /// Akıllı kart okuyucusunun yuva numarasını döndürür.
        /// </summary>
        public int YuvaNumarasi
        {
            get
            {
                return yuvaNumarasi;
            }
        }
    }
}
