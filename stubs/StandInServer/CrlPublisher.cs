// Stand-in for a CA's CRL publication (the CRL distribution point's content and the CRL web
// service's archive): issues a signed CRL per CA from the PKI's revocation list, with
// AuthorityKeyIdentifier and CRLNumber, and keeps every CRL it issued so that older ones can be
// found again by number.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace StandIn
{
    public class CrlPublisher
    {
        private readonly StandInPki pki;
        private readonly object sync = new object();
        private readonly Dictionary<string, List<X509Crl>> issued = new Dictionary<string, List<X509Crl>>();
        private readonly Dictionary<string, int> versionAtIssue = new Dictionary<string, int>();
        private long nextNumber = 1;

        public CrlPublisher(StandInPki pki)
        {
            this.pki = pki;
        }

        /// <summary>
        /// The CA's current CRL: a new one is issued (next CRL number) when none exists, the revocation list changed
        /// since the last one, or the last one is older than the PKI's CrlPeriod.
        /// </summary>
        public X509Crl Current(StandInCredential ca)
        {
            lock (sync)
            {
                List<X509Crl> list;
                if (!issued.TryGetValue(ca.Name, out list))
                    issued[ca.Name] = list = new List<X509Crl>();
                X509Crl last = list.Count == 0 ? null : list[list.Count - 1];
                if (last == null || versionAtIssue[ca.Name] != pki.RevocationVersion
                    || last.ThisUpdate.ToUniversalTime() + pki.CrlPeriod < DateTime.UtcNow)
                {
                    versionAtIssue[ca.Name] = pki.RevocationVersion;
                    last = Issue(ca);
                    list.Add(last);
                }
                return last;
            }
        }

        /// <summary>Every CRL issued for the CA so far, newest first (the current one is issued first if due).</summary>
        public List<X509Crl> All(StandInCredential ca)
        {
            Current(ca);
            lock (sync)
            {
                var list = new List<X509Crl>(issued[ca.Name]);
                list.Reverse();
                return list;
            }
        }

        private X509Crl Issue(StandInCredential ca)
        {
            var gen = new X509V2CrlGenerator();
            DateTime now = DateTime.UtcNow;
            // Whole seconds: the CRL's times carry no fraction, and FindReferencedCrl compares them.
            now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
            gen.SetIssuerDN(ca.Certificate.SubjectDN);
            gen.SetThisUpdate(now);
            gen.SetNextUpdate(now + pki.CrlValidity);
            foreach (var r in pki.RevokedBy(ca.Certificate.SubjectDN))
                gen.AddCrlEntry(r.Serial, r.RevocationTime, r.Reason);
            gen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false,
                StandInPki.KeyIdOnly(ca.Certificate.GetPublicKey()));
            gen.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(nextNumber++)));
            return gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", ca.PrivateKey, new SecureRandom()));
        }

        public static BigInteger NumberOf(X509Crl crl)
        {
            Asn1OctetString ext = crl.GetExtensionValue(X509Extensions.CrlNumber);
            return ext == null ? null : DerInteger.GetInstance(Asn1Object.FromByteArray(ext.GetOctets())).Value;
        }
    }
}
