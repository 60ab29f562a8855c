/*
 * Declares the handler delegate that receives XmlMobileSignerEventArgs from a sender.
 */
using Welvirex.CryptoHW;
using System.Security.Cryptography.X509Certificates;
using BelmeTo;

namespace CalvoTec.XmlSigning.Api
{
    public delegate void MobileSignHandler(object sender, XmlMobileSignerEventArgs e);
}
