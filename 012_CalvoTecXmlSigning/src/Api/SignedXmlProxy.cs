/*
 * Extends SignedXml so that URI references are resolved through a list of XmlNodeInfo selectors
 * registered with the AddTbsNode overloads. GetIdElement behaves differently in each mode: when
 * signing, it tries only the selectors whose IdValue equals the requested id, and when verifying,
 * it tries every selector with its id replaced by the requested one. The first selector that finds
 * any element decides the result, and the base lookup is the fallback. GetHashToBeSigned hands
 * this instance to SignedInfoProxy to obtain the digest that a signer needs.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace CalvoTec.XmlSigning.Api
{
    public class SignedXmlProxy: SignedXml
    {
        public XmlDocument Document { get; private set; }
        List<XmlNodeInfo> xNodeInfos;
        bool signing;

        public SignedXmlProxy(XmlDocument xDoc, bool signing)
            : base(xDoc)
        {
            xNodeInfos = new List<XmlNodeInfo>();
            this.signing = signing;
            this.Document = xDoc;
        }
        public SignedXmlProxy(XmlElement signatureElement, bool signing)
            : base(signatureElement)
        {
            xNodeInfos = new List<XmlNodeInfo>();
            this.signing = signing;
            this.Document = signatureElement.OwnerDocument;
        }

        /// <summary>
        /// Registers a selector that has only an id namespace; while verifying, GetIdElement copies
        /// the requested id into it, so it matches elements whose id, Id or ID attribute in that
        /// namespace equals that id.
        /// </summary>
        public void AddIdAttributeNamespace(string idNamespace)
        {
            AddTbsNode(string.Empty, string.Empty, string.Empty, idNamespace);
        }

        public void AddTbsNode(string nodeName)
        {
            AddTbsNode(nodeName, string.Empty);
        }

        public void AddTbsNode(string nodeName, string nodeNamespace)
        {
            AddTbsNode(nodeName, nodeNamespace, String.Empty);
        }

        public void AddTbsNode(string nodeName, string nodeNamespace, string idValue)
        {
            AddTbsNode(nodeName, nodeNamespace, idValue, string.Empty);
        }

        public void AddTbsNode(string nodeName, string nodeNamespace, string idValue, string idNamespace)
        {
            XmlNodeInfo xNodeInf = new XmlNodeInfo()
            {
                Name = nodeName,
                Namespace = nodeNamespace,
                IdValue = idValue,
                IdNamespace = idNamespace
            };
            AddNodeInfo(xNodeInf);
        }

        internal void AddNodeInfo(XmlNodeInfo nodeInf)
        {
            xNodeInfos.Add(nodeInf);
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            List<XmlNodeInfo> elementsNodeInfo = null;
            if (signing)
            {
                // Selectors added without an id value carry an empty IdValue, so here they match
                // only a requested empty id; for example, a selector added as ("Body", ns, "b1")
                // is tried only when the requested id is b1.
                elementsNodeInfo = xNodeInfos.FindAll(t => t.IdValue == idValue);
            }
            else
            {
                elementsNodeInfo = xNodeInfos;
            }

            if (elementsNodeInfo != null && elementsNodeInfo.Count > 0)
            {
                XmlElement[] elements = null;
                foreach (XmlNodeInfo nodeInf in elementsNodeInfo)
                {
                    if (!signing)
                    {
                        // The clone leaves the stored selector unchanged, so one registered
                        // selector serves every requested id across calls.
                        XmlNodeInfo nodeInfClone = nodeInf.Clone();
                        nodeInfClone.IdValue = idValue;
                        elements = nodeInfClone.SelectFrom(document);
                    }
                    else
                    {
                        elements = nodeInf.SelectFrom(document);
                    }

                    if (elements != null && elements.Length > 0)
                    {
                        return elements[0];
                    }
                }
            }

            return base.GetIdElement(document, idValue);
        }


        public byte[] GetHashToBeSigned()
        {
            // Defaults to SHA-1 when no algorithm is given.
            HashAlgorithm digestor = SHA1.Create();
            return SignedInfoProxy.GetDigestedOutput(this, digestor);
        }

        public byte[] GetHashToBeSigned(HashAlgorithm digestMethod)
        {
            return SignedInfoProxy.GetDigestedOutput(this, digestMethod);
        }
    }

    public class TbsNodeInfo : XmlNodeInfo
    {
        public List<Transform> Transforms { get; set;  }

        /// <summary>
        /// Starts with an empty Transforms list so callers can add to it without a null check.
        /// </summary>
        public TbsNodeInfo()
        {
            Transforms = new List<Transform>();
        }
    }
}
