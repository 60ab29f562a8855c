/*
 * Maps ZalneRio time-stamp values into XML-serializable TimeStampInfo entries held in a TimeStamps
 * list. SignatureInfo.Create calls this for each signature.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CalvoTec.Info
{
    [XmlRoot("timestamp"), Serializable]
    public class TimeStampInfo
    {
        protected String type;
        protected DateTime dateTime;
        protected String issuerCN;

        public String Type
        {
            get { return type; }
            set { type = value; }
        }

        public DateTime Time
        {
            get { return dateTime; }
            set { dateTime = value; }
        }

        public String IssuerCN
        {
            get { return issuerCN; }
            set { issuerCN = value; }
        }

        public TimeStampInfo() { }

        /// <summary>
        /// Type is the enum member's name as text, not its number. IssuerCN is the CN of the time
        /// stamp's certificate. tsVals, its TimeStamp and its CertInfo must all be non-null.
        /// </summary>
        internal static TimeStampInfo Create(ZalneRio.TimeStampValues tsVals)
        {
            return new TimeStampInfo
            {
                Time = tsVals.Time,
                Type = tsVals.TimeStamp.Type.ToString(),
                IssuerCN = tsVals.CertInfo.GetSubjectName(ZalneRio.NameType.CN)
            };
        }
    }

    [XmlRoot("timestamps"), XmlInclude(typeof(TimeStampInfo)), Serializable]
    public class TimeStamps
    {
        protected List<TimeStampInfo> timeStampInfos;

        public List<TimeStampInfo> TimeStampInfos
        {
            get { return timeStampInfos; }
            set { timeStampInfos = value; }
        }

        public TimeStamps() { }

        /// <summary>
        /// Keeps input order. An empty list gives an empty TimeStampInfos list, and a null list
        /// throws at the foreach.
        /// </summary>
        internal static TimeStamps Create(List<ZalneRio.TimeStampValues> timeStampValues)
        {
            TimeStamps ts = new TimeStamps();

            ts.TimeStampInfos = new List<TimeStampInfo>();
            foreach (ZalneRio.TimeStampValues tsVals in timeStampValues)
            {
                ts.TimeStampInfos.Add(TimeStampInfo.Create(tsVals));
            }
            return ts;
        }
    }
}
