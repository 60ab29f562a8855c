using BelmeTo;
using BelmeTo.X509;
using System;

namespace tr.com.welvirex.eimza.api.pki
{
    /// <summary>
    /// SİL içindeki bir iptal edilmiş sertifika kaydı
    /// </summary>
    public class IptalSertifika
    {
        /// <summary>
        /// İptal edilen sertifikanın seri numarası
        /// </summary>
        public byte[] SeriNo { get; set; }

        /// <summary>
        /// İptal zamanı
        /// </summary>
        public DateTime IptalZamani { get; set; }

        /// <summary>
        /// İptal sebebi
        /// </summary>
        public IptalSebebi Sebep { get; set; }

        /// <summary>
        /// The CRL entry: serial number, revocation date (UTCTime) and, unless the reason is
        /// unspecified, the reasonCode entry extension (2.5.29.21, a DER ENUMERATED).
        /// </summary>
        internal RevokedCertificate ToAsn()
        {
            RevokedCertificate rc = new RevokedCertificate();
            rc.UserCertificate.OctetString = SeriNo;
            rc.RevocationDate.SetTime(TimeType.UTC, IptalZamani.ToUniversalTime());

            if (Sebep != IptalSebebi.Belirtilmemis)
            {
                Extension reasonExt = new Extension();
                reasonExt.ExtId.Value = ZalneRio.Oids.ce.reasonCode;
                reasonExt.ExtnValue.Octet = new byte[] { 0x0A, 0x01, (byte)Sebep };
                rc.CrlEntryExtensions.Add(reasonExt);
            }

            return rc;
        }
    }
}
