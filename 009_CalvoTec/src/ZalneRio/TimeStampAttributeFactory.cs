/*
 * Maps a TimeStampType to the attribute class that wraps an encoded time-stamp token under the
 * matching OID. The bytes are decoded inside the chosen constructor, so malformed tokens throw
 * from there. The Archive type yields ArchiveTimeStampAttrV2.
 */
using BelmeTo.X509;
using CalvoTec.TimeStamp;
using System;

namespace ZalneRio
{
    internal class TimeStampAttributeFactory
    {
        public static TimeStampAttr CreateInstance(byte[] attributeValue, TimeStampType type)
        {
            switch (type)
            {
                case TimeStampType.Signature:
                    return new TimeStampAttr(attributeValue);
                case TimeStampType.CAdES_X_T1:
                    return new CAdES_X_T1_TimeStampAttr(attributeValue);
                case TimeStampType.CAdES_X_T2:
                    return new CAdES_X_T2_TimeStampAttr(attributeValue);
                case TimeStampType.Archive:
                    return new ArchiveTimeStampAttrV2(attributeValue);
                default:
                    // Any type without a case here, including values added to the enum later, ends
                    // up in this exception.
                    throw new Exception("Unknown timestamp attribute type: " + type.ToString());
            }
        }
    }
}
