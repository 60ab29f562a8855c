/*
 * Holds a validation log and a success flag, both set by DocumentInfo.Create from a
 * ZalneRio.Result and serialized under a "validationInfo" root.
 */
using System;
using System.Xml.Serialization;

namespace CalvoTec.Info
{
    [XmlRoot("validationInfo"), Serializable]
    public class ValidationInfo
    {
        protected String log;
        protected bool isSuccessful;

        public String Log
        {
            get { return log; }
            set { log = value; }
        }

        public bool IsSuccessful
        {
            get { return isSuccessful; }
            set { isSuccessful = value; }
        }

        public ValidationInfo() { }
    }
}
