using System;
using System.Collections.Generic;
using System.Text;
using CalvoTec;
using Security.Tests.P006;
using Xunit;
using ZalneRio;
using ZalneRio.Config;
namespace Security.Tests.P009
{
    [Collection("Token")]
    public class Scratch
    {
        [Fact]
        public void Dump()
        {
            WelvirexConfig cfg = P009Support.Config(RevocationCheckTypes.CRL, CrlCheckOption.ESHS, OcspCheckOption.EshsOnly);
            var good = new Document(Encoding.UTF8.GetBytes("x"));
            var revoked = new Document(Encoding.UTF8.GetBytes("x"));
            using (var token = new LoggedInToken())
            {
                good.Sign(P009Support.Signer(token.Device, P009Support.Fx.NewSigner("Dogrulanan Imzaci")), new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.UtcNow) });
                revoked.Sign(P009Support.Signer(token.Device, P009Support.Fx.Revoked), new List<Pkcs9Attribute> { new SigningTimeAttr(DateTime.UtcNow) });
            }
            var v = new ZalveRia.VerificationProvider();
            string s = new DocumentValidator { Config = cfg }.Validate(good.SignedData, v).GetLog() + "\n=====\n" + new DocumentValidator { Config = cfg }.Validate(revoked.SignedData, v).GetLog();
            System.IO.File.WriteAllText("/tmp/E-dump.txt", s);
        }
    }
}
