namespace CalvoTec.TimeStamping.KamusmV2
{
    /// <summary>
    /// The Kamusm request builder; the imprint is labelled with the given digest OID.
    /// </summary>
    public class ZDHazirlayici : CalvoTec.TimeStamping.Kamusm.ZDHazirlayici
    {
        public ZDHazirlayici(byte[] aDamgalanacak, int aKullaniciNo, string aParola, string aOzetAlgoritmasi)
            : base(aDamgalanacak, aKullaniciNo, aParola, aOzetAlgoritmasi)
        {
        }
    }
}
