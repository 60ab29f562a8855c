/*
 * Wraps a decoded time-stamp token as a Document, so its embedded signature can be handled like
 * any other signed document, and records which kind of time stamp it is. Instances are made only
 * through the FromToken and FromAttribute factories. FromAttribute maps the attribute's OID to a
 * TimeStampType and decodes the attribute's first value as the token. The Token getter rebuilds
 * the document and decodes SignedData back into the token, so edits made through SetTime appear in
 * the token it returns.
 */
using System;
using BelmeTo.X509;
using BelmeTo.CMS;
using BelmeTo;
using ZalneRio;
using Utils = ZalneRio.Utils;

namespace CalvoTec.TimeStamp
{
    public class TimeStamp : Document
    {
        TimeStampToken token;
        TimeStampType type;

        public string Oid {
            get { return getOid(type); }
        }

        public TimeStampType Type {
            get { return type; }
        }

        /// <summary>
        /// The base Document is built from the encoded token, and its first signature info is then
        /// flagged as a time-stamp signature.
        /// </summary>
        private TimeStamp(TimeStampToken token) : base(token.Encode())
        {
            this.token = token;
            signatureInfos[0].IsTimeStampSignatureInfo = true;
        }

        public TimeStampToken Token
        {
            get {

                // rebuild runs before decoding so that SignedData reflects changes such as
                // SetTime. The same token object is refilled and returned.
                this.rebuild();

                this.token.Decode(this.SignedData);
                
                return token; 

            }
        }

        internal void SetTime(DateTime tsTime)
        {
            signatureInfos[0].SetSigningTime(tsTime);
        }

        internal DateTime Time
        {
            get { return signatureInfos[0].GetSigningTime(); }
        }

        internal static TimeStamp FromToken(TimeStampToken token)
        {
            return FromToken(token, TimeStampType.Signature);
        }

        internal static TimeStamp FromToken(TimeStampToken token,TimeStampType type)
        {
            // The object initializer sets type after the constructor has run. The one-argument
            // overload defaults the type to Signature.
            return new TimeStamp(token) { type = type };
        }

        internal static TimeStamp FromAttribute(BelmeTo.X509.Attribute unsignedTimeStampAttribute)
        {
            TimeStampType type = getType(unsignedTimeStampAttribute.Type.Value);

            // An attribute whose OID maps to None throws instead of being wrapped.
            if (type == TimeStampType.None)
                throw new Exception("Given attribute is not an expected time stamp attribute. oid: " + unsignedTimeStampAttribute.Type.Value);

            TimeStampToken tsToken = new TimeStampToken();
            // Only the first attribute value is decoded; any further values are ignored.
            tsToken.Decode(unsignedTimeStampAttribute.Values[0].Encode());

            return FromToken(tsToken, type);
        }

        private static TimeStampType getType(string oid)
        {
            return Utils.GetTimeStampType(oid);
        }

        private static string getOid(TimeStampType type)
        {
            return Utils.GetTimeStampOid(type);
        }
    }
}
