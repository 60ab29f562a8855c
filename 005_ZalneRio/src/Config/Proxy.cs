using System.Net;

namespace ZalneRio.Config
{
    /// <summary>
    /// A named proxy entry that config settings refer to by Name; it is serialized with the config
    /// file, password included.
    /// </summary>
    public class Proxy
    {
        public Proxy()
        {
        }

        /// <summary>
        /// Proxy'nin configlerde kullanılacak ismi
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Proxy host
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Proxy domain'i se varsa domain
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Proxy kullanıcı adı
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Proxy şifresi
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Proxy port
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Config dosyasına atanan proxy bilgilerinden webproxy objesine çevrilirken kullanılıyorsa
        /// kullanılır.
        /// </summary>
        /// <returns></returns>
        public IWebProxy CreateWebProxy()
        {
            WebProxy webProxy = null;
            // A port of 0 means no port was set, so the host string alone is used and may carry
            // its own port.
            if (this.Port != 0)
            {
                webProxy = new WebProxy(this.Host, this.Port);
            }
            else
            {
                webProxy = new WebProxy(this.Host);
            }

            // Domain credentials need all three values; otherwise the next branch uses user name
            // and password only.
            if (!string.IsNullOrEmpty(this.UserName) &&
                !string.IsNullOrEmpty(this.Password) &&
                !string.IsNullOrEmpty(this.Domain)
                )
            {
                webProxy.Credentials = new NetworkCredential(this.UserName, this.Password, this.Domain);
            }
            else if (!string.IsNullOrEmpty(this.UserName) &&
                !string.IsNullOrEmpty(this.UserName)
                )
            {
                webProxy.Credentials = new NetworkCredential(this.UserName, this.Password);
            }
            // With no user name, no credentials are set on the proxy.
            return webProxy;
        }


        /// <summary>
        /// clone'lama
        /// </summary>
        /// <returns></returns>
        public Proxy Clone()
        {
            return new Proxy()
            {
                Name = this.Name,
                Host = this.Host,
                Domain = this.Domain,
                UserName = this.UserName,
                Password = this.Password,
                Port = this.Port
            };
        }
    }
}
