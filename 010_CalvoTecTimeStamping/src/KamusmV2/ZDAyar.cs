/*
 * Holds the time-stamp server address, port, numeric user number and password. The three-argument
 * constructor chains to the four-argument one with port 80, and a user number that is never set
 * stays -1.
 */
namespace CalvoTec.TimeStamping.KamusmV2
{
    public class ZDAyar
    {

        public string mHost;
        public int mHostPort = 80;
        public int mKullaniciNo = -1;
        public string mParola;

        public ZDAyar(string aHost, int aKullaniciNo, string aParola) : this(aHost, 80, aKullaniciNo, aParola)
        {
        }

        public ZDAyar(string aHost, int aPort, int aKullaniciNo, string aParola)
        {
            mHost = aHost;
            mHostPort = aPort;
            mKullaniciNo = aKullaniciNo;
            mParola = aParola;
        }
    }
}
