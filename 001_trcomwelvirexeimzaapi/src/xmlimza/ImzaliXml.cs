/*
 * Wraps an XmlDocument and, after a license check, collects its top-level XML-DSig Signature
 * elements into XmlImza objects once, in the constructor. Imzalar stays null when there is nothing
 * to collect, and ImzaliMi reads that null. GecerliliginiKontrolEt checks the collected signatures
 * in document order and folds each result into one aggregate Result, stopping early on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZalneRio;

namespace tr.com.welvirex.eimza.api.xmlimza
{
    public sealed class ImzaliXml
    {
        private XmlDocument xmlDocument;

        public ImzaliXml(XmlDocument xmlDosyasi)
        {
            Lisans.LisansKontroluYap(LisansTipi.XmlImza);
            this.xmlDocument = xmlDosyasi;
            this.initSignatures();
        }

        public XmlImza[] Imzalar
        {
            get;
            private set;
        }

        public Boolean ImzaliMi
        {
            // This depends on Imzalar being null, not empty: initSignatures assigns it only when
            // at least one non-counter signature was found.
            get { return Imzalar != null; }
        }

        public araclar.KontrolBilgisi GecerliliginiKontrolEt(params string[] idAlanAdlari)
        {
            // Delegates with imzaliOzellikleriDogrula set to false.
            return GecerliliginiKontrolEt(false, idAlanAdlari);
        }

        public araclar.KontrolBilgisi GecerliliginiKontrolEt(Boolean imzaliOzellikleriDogrula, params String[] idAlanAdlari)
        {
            Result kontrolSonucu = new Result(this);
            // For an unsigned document, SignatureFailure is returned without validating anything.
            if (!ImzaliMi)
            {
                kontrolSonucu.Code = ResultCode.SignatureFailure;
                kontrolSonucu.Message = "Xml Dokümanı imzalı değil!";
            }
            else
            {
                foreach (XmlImza imza in Imzalar)
                {
                    kontrolSonucu.AddInnerResult(imza.GecerliliginiKontrolEt(true, imzaliOzellikleriDogrula, idAlanAdlari).Result);
                    // The aggregate Code is checked after each inner result is added. With three
                    // signatures where the second fails, the third is never checked.
                    if (kontrolSonucu.Code != ResultCode.OK)
                        break;
                }
            }
            return new araclar.KontrolBilgisi(kontrolSonucu);
        }

        private void initSignatures()
        {
            var nm = new XmlNamespaceManager(this.xmlDocument.NameTable);

            nm.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nm.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

            // The search "//ds:Signature" matches at any depth, so nested counter-signatures are
            // found too and must be filtered below.
            XmlNodeList signatures = xmlDocument.SelectNodes("//ds:Signature", nm);
            if (signatures.Count == 0)
                return;

            List<XmlImza> imzalar = new List<XmlImza>();

            foreach (XmlNode sig in signatures)
            {
                // Counter-signatures are skipped here because they belong to their parent
                // signature. If every match is a counter-signature, Imzalar stays null, so
                // ImzaliMi returns false.
                if (sig.ParentNode != null && sig.ParentNode.LocalName != "CounterSignature")
                    imzalar.Add(XmlImza.FromSignatureNode(sig as XmlElement));
            }
            if (imzalar.Count > 0)
                this.Imzalar = imzalar.ToArray();
        }
    }
}
