/*
 * Wraps a root certificate store and runs every certificate it returns through a set of checkers
 * before handing it on. The store and the checkers come from factories, either built for a given
 * signature info or taken as the defaults. Each lookup first asks the wrapped store, then passes
 * the result to check. A failing result becomes null, or an empty list for chains.
 */
using System.Collections.Generic;
using System.Linq;
using CalvoTec.Validation.Root.Store;
using CalvoTec.Validation.Root.Check;
using ZalneRio;

using ZalneRio.Config;

namespace CalvoTec.Validation.Root
{
    internal class RootSource : RootCertificateStoreBase
    {
        /// <summary>
        /// A certificate passes only if every checker reports ResultCode.Valid for its raw data.
        /// </summary>
        protected IChecker[] checkers;
        protected RootCertificateStoreBase store;

        internal RootSource(SignatureInfo signatureInfo)
            : base()
        {
            store = RootCertificateStoreFactory.CreateStore(signatureInfo);
            checkers = RootCertificateCheckerFactory.CreateCheckers(signatureInfo);
            // CopyConfig runs only after both fields are assigned, because it takes them as
            // arguments.
            WelvirexConfig.CopyConfig(this, store);
            WelvirexConfig.CopyConfig(this, checkers);
        }

        internal RootSource()
            : base()
        {
            store = RootCertificateStoreFactory.DefaultStore;
            checkers = RootCertificateCheckerFactory.DefaultCheckers;

            WelvirexConfig.CopyConfig(this, store);
            WelvirexConfig.CopyConfig(this, checkers);
        }

        /// <summary>
        /// Empty or null input passes, but a null entry fails. The first failing checker ends the
        /// loop: with three certificates and two checkers, a failure on the second certificate
        /// skips the third.
        /// </summary>
        protected virtual bool check(params CertificateInfo[] certs)
        {
            if (certs == null || certs.Length == 0)
            {
                return true;
            }
            foreach (CertificateInfo cert in certs)
            {
                if (cert == null)
                {
                    return false;
                }
                foreach (IChecker checker in checkers)
                {
                    if (checker.Check(cert.RawData).Code != ResultCode.Valid)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The chain is all or nothing: one failing certificate discards the whole list. An empty
        /// chain from the store passes check and is returned as it is.
        /// </summary>
        internal override List<CertificateInfo> GetRootCertChain(CertificateInfo cert)
        {
            List<CertificateInfo> res = store.GetRootCertChain(cert);
            if (!check(res.ToArray()))
            {
                return new List<CertificateInfo>();
            }
            return res;
        }

        internal override CertificateInfo GetIssuerCert(CertificateInfo subjectCert)
        {
            return GetIssuerCert(subjectCert.ToAsnCertificate());
        }

        internal override CertificateInfo GetIssuerCert(BelmeTo.X509.Certificate subjectCert)
        {
            string ki = GetAKIString(subjectCert);
            // When the authority key identifier is empty, a self-issued certificate's subject key
            // identifier is looked up instead, which matches a self-signed certificate whose issuer is itself.
            if (ki == "")
            {
                // If the certificate is not self-issued, it has no authority key identifier to
                // follow, so the lookup stops here.
                if (!BelmeTo.Utils.AreEqual(subjectCert.TbsCertificate.Subject.Encode(), subjectCert.TbsCertificate.Issuer.Encode()))
                    return null;
                ki = GetSKIString(subjectCert);
            }
            return GetCert(ki);
        }


        internal override CertificateInfo GetCert(string keyIdentifier)
        {
            CertificateInfo retVal = store.GetCert(keyIdentifier);
            // A null from the store reaches check as one null element, so check fails and null is
            // returned.
            if (!check(retVal))
            {
                return null;
            }
            return retVal;
        }

        internal override CertificateInfo GetRootCert(BelmeTo.CMS.IssuerSerial issuerSerial)
        {
            CertificateInfo retVal = store.GetRootCert(issuerSerial);
            if (!check(retVal))
            {
                return null;
            }
            return retVal;
        }
    }
}
