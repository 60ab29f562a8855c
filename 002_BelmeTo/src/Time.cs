/*
 * Models a time CHOICE between UTCTime and GeneralizedTime, keyed by the universal tag number of
 * the chosen alternative. When decoding, SetType stores the tag number and CreateExpectedAsnObject
 * builds the matching time object. When writing, SetTime or SetValueAndType set the value object
 * and the type code together. Value then reads the DateTime back from whichever object is held.
 */
using System;
using System.Collections.Generic;
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// The values are the universal tag numbers of UTCTime (23) and GeneralizedTime (24); UTCTime
    /// is an alias of UTC.
    /// </summary>
    public enum TimeType { UTC = 23, General = 24, UTCTime = UTC }


    /// <summary>
    /// Time CHOICE of UTCTime or GeneralizedTime, as defined in
    /// <i>Internet X.509 Public Key Infrastructure Certificate and Certificate Revocation List (CRL) Profile
    /// RFC3280</i>
    /// </summary>
    /// 
    public class Time : AsnChoice
    {
        public TimeType Type
        {
            get
            {
                return (TimeType)type;
            }
        }


        protected override void SetType(AsnTag tmp)
        {
            type = tmp.TagNumber;
        }

        public DateTime Value
        {
            get
            {
                // A type code other than 23 or 24, such as one never set, throws a general
                // Exception.
                switch (Type)
                {
                    case TimeType.UTC:
                        return ((AsnUtcTime)value).Value;
                    case TimeType.General:
                        return ((AsnGeneralizedTime)value).Value;
                    default:
                        throw new Exception("bilinmeyen tip");
                }
            }
        }


        public void SetTime(TimeType type, DateTime dt)
        {
            switch (type)
            {
                case TimeType.UTC:
                    {
                        value = new AsnUtcTime();
                        ((AsnUtcTime)value).Value = dt;
                        break;
                    }
                case TimeType.General:
                    {
                        value = new AsnGeneralizedTime();
                        ((AsnGeneralizedTime)value).Value = dt;
                        break;
                    }
            }
            // The type code is stored after the value so that Type and Value agree; e.g.
            // SetTime(General, dt) leaves type 24 holding an AsnGeneralizedTime.
            this.type = (int)type;
        }

        protected override AsnType CreateExpectedAsnObject(AsnTag tmp)
        {
            TimeType tp = (TimeType)tmp.TagNumber;
            switch (tp)
            {
                case TimeType.UTC:
                    {
                        return new AsnUtcTime();
                    }
                case TimeType.General:
                    {
                        return new AsnGeneralizedTime();
                    }
                default:
                    // Any tag other than 23 or 24 stops decoding with a general Exception.
                    throw new Exception("beklenmedik tip");
            }
        }

        public override void SetValueAndType(AsnType asnValue, int type)
        {
            switch ((TimeType)type)
            {
                case TimeType.UTC:
                    if (!(asnValue is AsnUtcTime))
                        throw new Exception("beklenmedik tip");
                    break;
                case TimeType.General:
                    if (!(asnValue is AsnGeneralizedTime))
                        throw new Exception("beklenmedik tip");
                    break;
            }
            value = asnValue;
            this.type = type;
        }
    }

}
