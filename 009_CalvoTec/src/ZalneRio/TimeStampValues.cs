/*
 * Represents a decoded time-stamp token together with the data it should cover, and verifies both.
 * The constructor decodes the token into a TimeStamp and reads the policy, serial number,
 * generation time and TSA names from its TSTInfo. It also writes the generation time back into the
 * TimeStamp. Verify checks the token signature through the provider, then hashes the stored data
 * with the algorithm named in the message imprint and compares the result with the imprinted hash.
 */
using BelmeTo.X509;
using ZalneRio.BasicInterfaces;
using ZalneRio.Parsing;
using CalvoTec.TimeStamp;
using System;

namespace ZalneRio
{
    /// <summary>
    /// Zaman Damgası Değerleri Modelidir
    /// </summary>
    public class TimeStampValues : IVerifier
    {
        /// <summary>
        /// Zaman Damgası Nesnesi 
        /// </summary>
        private TimeStamp timeStamp;
        public TimeStamp TimeStamp
        {
            get { return timeStamp; }
        }

        private TSTInfo tst;
        public TSTInfo TSTInfo
        {
            get 
            {
                // TSTInfo is decoded from the token's plain data on first access and then cached.
                // The constructor decodes its own copy and does not fill this cache.
                if (tst == null)
                {
                    tst = new TSTInfo();
                    tst.Decode(timeStamp.PlainData);
                }
                return tst;
            }
        }

        /// <summary>
        /// Holds the bytes whose hash the token is expected to contain. They must be set, through a
        /// constructor or SetDataToBeTimeStamped, before Verify is called.
        /// </summary>
        private byte[] dtbTimeStamped;

        private string policy;
        public string Policy
        {
            get { return policy; }
            internal set { policy = value; }
        }

        private CertificateInfo certInfo;

        public CertificateInfo CertInfo
        {
            get { return certInfo; }
            internal set { certInfo = value; }
        }


        private string serialNumber;
        /// <summary>
        /// Seri Numarası
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            internal set { serialNumber = value; }
        }



        private DateTime time;
        /// <summary>
        /// Zaman Damgasının Ürettiği Zaman verisi
        /// </summary>
        public DateTime Time
        {
            get { return time; }
            internal set { time = value; }
        }


        private string[] tsa;
        /// <summary>
        /// Zaman Damgalama Sunucusunun Adı
        /// </summary>
        public string[] Tsa
        {
            get { return tsa; }
            internal set { tsa = value; }
        }



        internal TimeStampValues(TimeStampToken token, byte[] dtbTimeStamped)
            : this(token, dtbTimeStamped, TimeStampType.Signature)
        {
        }

        internal TimeStampValues(TimeStampToken token, byte[] dtbTimeStamped, TimeStampType type)
        {
            this.dtbTimeStamped = dtbTimeStamped;
            timeStamp = TimeStamp.FromToken(token, type);
            // Only the certificate of the first signature info is kept.
            certInfo = timeStamp.SignatureInfos[0].Certificate;

            TSTInfo tstInfo = new TSTInfo();
            tstInfo.Decode(timeStamp.PlainData);

            policy = tstInfo.Policy.Value;
            // The serial number is stored as its string form rather than as a number.
            serialNumber = tstInfo.SerialNumber.Value.ToString();

            time = tstInfo.GenTime.Value;
            // The generation time is pushed back into the TimeStamp so it reports the same instant
            // as this object.
            timeStamp.SetTime(time);

            // TSA names are read from the TSTInfo's TSA GeneralName through GeneralNameParser as
            // an array of strings.
            GeneralNameParser Parser = new GeneralNameParser(tstInfo.Tsa);
            tsa = Parser.GetValues();
        }

        /// <summary>
        /// Lets the covered data be replaced after construction. Verify always uses the value set
        /// last.
        /// </summary>
        internal void SetDataToBeTimeStamped(byte[] dtbTimeStamped)
        {
            this.dtbTimeStamped = dtbTimeStamped;
        }

        /// <summary>
        /// Metoda geçirilen tokenlar ile TimeStampValues nesnesi oluşturur.
        /// </summary>
        /// <param name="timestampTokenBytes"></param>
        /// <param name="dtbTimeStamped"></param>
        /// <returns></returns>
        public static TimeStampValues Create(byte[] timestampTokenBytes, byte[] dtbTimeStamped)
        {
            TimeStampToken token = new TimeStampToken();
            token.Decode(timestampTokenBytes);
            return new TimeStampValues(token, dtbTimeStamped);
        }

        /// <summary>
        /// Zaman Damgası Nesnesi Token Byte ını getirir.
        /// </summary>
        /// <returns></returns>
        public byte[] GetTokenBytes()
        {
            return timeStamp.Token.Encode();
        }

        /// <summary>
        /// TimeStampValues sınıfının Text değeri
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, this gives the type name, then " @", then Time converted to local time
            // for display.
            return TimeStamp.Type.ToString() + " @" + Time.ToLocalTime().ToString();
        }

        public Result Verify(IVerificationProvider provider)
        {
            Result result = new Result(this);

            // If the token signature check fails, the data hash is never compared.
            if (timeStamp.Verify(provider).Code == ResultCode.Success)
            {
                TSTInfo tstInfo = new TSTInfo();
                tstInfo.Decode(timeStamp.PlainData);

                // The digest algorithm comes from the token's own message imprint. For example, an
                // imprint made with a given hash OID makes the stored data get hashed with that
                // same algorithm.
                byte[] hashedDtbTimeStamped = provider.DigestFactory.GetInstance(new DigestParameters(tstInfo.MessageImprint.HashAlgorithm.Algorithm.Value)).Digest(dtbTimeStamped);

                // On a match, the Result created above is returned with only its message set. A
                // mismatch means the token covers different bytes.
                if (Utils.AreEqual(hashedDtbTimeStamped, tstInfo.MessageImprint.HashedMessage.Octet))
                    result.Message = string.Format("[{0}] Zamandamgası imzasi geçerli.", TimeStamp.Type.ToString());
                else
                    return ResultReturner.ReturnFailed(result, string.Format("[{0}] Zamandamgası alınan veri farklı!", TimeStamp.Type.ToString()));
            }
            else
                return ResultReturner.ReturnFailed(result, string.Format("[{0}] Zamandamgası imzasi geçersiz!", TimeStamp.Type.ToString()));

            return result;
        }
    }
}
