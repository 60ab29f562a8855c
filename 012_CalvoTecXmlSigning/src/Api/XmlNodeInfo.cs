/*
 * Describes an element to find in a document by its name, its id attribute, or both, each
 * optionally namespaced, and SelectFrom returns the matching elements. A name alone or an id alone
 * gives one XPath query. With both, only elements found by both queries are returned, in the order
 * of the name query. A selector with all four parts empty stands for the document element itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace CalvoTec.XmlSigning.Api
{
    public class XmlNodeInfo
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string IdValue { get; set; }
        public string IdNamespace { get; set; }

        public XmlNodeInfo()
        {
        }

        public XmlElement[] SelectFrom(XmlDocument document)
        {
            if (string.IsNullOrEmpty(this.Name)
                && string.IsNullOrEmpty(this.Namespace)
                && string.IsNullOrEmpty(this.IdValue)
                && string.IsNullOrEmpty(this.IdNamespace))
            {
                return new XmlElement[] { document.DocumentElement };
            }

            XmlNodeList nodeList = null;
            XmlNodeList idNodeList = null;
            string xpathExpr = string.Empty;

            // The prefixes nodeprefix and idprefix exist only in this manager, so the document's
            // own prefixes for the same namespaces do not need to match them.
            var nameSpacesMgr = new XmlNamespaceManager(document.NameTable);
            if (!string.IsNullOrEmpty(this.Name))
            {
                if (string.IsNullOrEmpty(this.Namespace))
                {
                    // Without a namespace, the XPath name test matches only elements in no
                    // namespace; for example, Name "Body" finds only Body elements in no
                    // namespace.
                    xpathExpr = "//" + this.Name;
                }
                else
                {
                    nameSpacesMgr.AddNamespace("nodeprefix", this.Namespace);
                    xpathExpr = "//nodeprefix:" + this.Name;
                }
                nodeList = document.SelectNodes(xpathExpr, nameSpacesMgr);
            }

            if (!string.IsNullOrEmpty(this.IdValue))
            {
                string idLiteral = toXPathLiteral(this.IdValue);
                if (string.IsNullOrEmpty(this.IdNamespace))
                {
                    xpathExpr = string.Format("//*[@id={0}]|//*[@Id={0}]|//*[@ID={0}]", idLiteral);
                }
                else
                {
                    nameSpacesMgr.AddNamespace("idprefix", this.IdNamespace);
                    xpathExpr = string.Format("//*[@idprefix:id={0}]|//*[@idprefix:Id={0}]|//*[@idprefix:ID={0}]", idLiteral);
                }

                idNodeList = document.SelectNodes(xpathExpr, nameSpacesMgr);
            }

            // When both queries are set, the result is their intersection, so an empty result
            // from either query gives an empty result.
            if ((nodeList == null || nodeList.Count == 0) && (idNodeList == null || idNodeList.Count == 0))
            {
                // This also covers a selector with only Namespace or only IdNamespace set: no
                // query runs, both lists stay null, and the result is empty.
                return new XmlElement[] { };
            }

            if (idNodeList == null)
            {
                return toElementArray(nodeList);
            }

            if (nodeList == null)
            {
                return toElementArray(idNodeList);
            }

            XmlElement[] elementsQryByName = toElementArray(nodeList);
            XmlElement[] elementsQryById = toElementArray(idNodeList);

            List<XmlElement> resList = new List<XmlElement>();
            foreach (XmlElement elementByName in elementsQryByName)
            {
                foreach (XmlElement elementById in elementsQryById)
                {
                    // Elements are compared by reference, so only the same node found by both
                    // queries counts.
                    if (((Object)elementById) == ((Object)elementByName))
                    {
                        resList.Add(elementById);
                        break;
                    }
                }
            }

            return resList.ToArray();
        }

        /// <summary>
        /// Picks a quoting that XPath 1.0 accepts: double quotes when the value has none, otherwise
        /// single quotes when it has none, otherwise a concat of parts; for a"b'c the result is
        /// concat("a",'"',"b'c").
        /// </summary>
        private static string toXPathLiteral(string value)
        {
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            if (value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            return "concat(\"" + value.Replace("\"", "\",'\"',\"") + "\")";
        }

        private XmlElement[] toElementArray(XmlNodeList nodeList)
        {
            List<XmlElement> resList = new List<XmlElement>();
            foreach (XmlNode xNode in nodeList)
            {
                if (xNode is XmlElement)
                {
                    resList.Add(xNode as XmlElement);
                }
            }

            return resList.ToArray();
        }


        /// <summary>
        /// Copies the four strings into a new instance, which lets a caller change IdValue without
        /// touching the original.
        /// </summary>
        public XmlNodeInfo Clone()
        {
            return new XmlNodeInfo
            {
                Name = this.Name,
                Namespace = this.Namespace,
                IdValue = this.IdValue,
                IdNamespace = this.IdNamespace
            };
        }
    }
}
