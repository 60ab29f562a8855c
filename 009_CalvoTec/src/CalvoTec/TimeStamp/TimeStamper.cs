/*
 * Requests and checks time stamps over raw data. GetTimeStampValue gives the data and digest
 * provider to the injected handler and runs Process; only when that succeeds does it ask the
 * handler for the attribute value. VerifyTimeStamp is static: it decodes a DER token, verifies it
 * against the original data with the given provider, and reports the token's time. Neither method
 * lets an exception escape its try block; each turns it into a failed result.
 */
using System;
using BelmeTo.X509;
using BelmeTo;
using ZalneRio;

namespace CalvoTec.TimeStamp
{
    public class TimeStamper
    {
        ITsHandler tsHandler;
        IDigest digestor;

        public TimeStamper(ITsHandler tsHandler, IDigest digestor)
        {
            this.tsHandler = tsHandler;
            this.digestor = digestor;
        }

        public TimeStampResult GetTimeStampValue(byte[] data)
        {
            TimeStampResult result = new TimeStampResult();

            // The handler is kept across calls, so these assignments replace whatever the previous
            // call set before Process runs.
            tsHandler.Data = data;
            tsHandler.Digestor = digestor;

            result.Result = tsHandler.Process();
            // A non-success result from Process is returned as is, and Data stays null.
            if (result.Result.Code != ResultCode.Success)
                return result;

            try
            {
                result.Data = tsHandler.GetAttributeValue();
                return result;
            }
            catch(Exception ex)
            {
                // Any exception while reading the attribute value becomes a Failed result that
                // carries the exception message.
                result.Result = ResultReturner.ReturnFailed(new Result(this, ResultCode.Failed), 
                    "Zaman damgası eklenirken hata oluştu: " + ex.Message, 
                    ResultCode.Failed);
                return result;
            }
        }

        public static TimeStampResult VerifyTimeStamp(byte[] dataToBeTimeStamped, byte[] timeStampValues, IVerificationProvider verifier)
        {
            TimeStampResult result = new TimeStampResult();

            try
            {
                var tsValue = new TimeStampToken();
                tsValue.Decode(timeStampValues);

                var tsResult = new TimeStampValues(tsValue, dataToBeTimeStamped);
                result.Result = tsResult.Verify(verifier);

                result.TimeStampDate = tsResult.Time;

            }
            catch (Exception ex)
            {
                // The base result starts as Success, and ReturnFailed turns it into Failed with
                // the exception text. On this path TimeStampDate keeps its default value.
                result.Result = ResultReturner.ReturnFailed(new Result("TimeStamper", "Zaman Damgası Doğrulama", ResultCode.Success),
                    "Zaman damgası doğrulanamadı. Hata : " + ex.Message, ResultCode.Failed);
            }

            return result;
        }
    }

    /// <summary>
    /// Holds the outcome, the attribute value from a stamping request, and the time read from a
    /// verified token. Fields a path does not set keep their defaults.
    /// </summary>
    public class TimeStampResult
    {
        public Result Result { get; internal set; }
        public byte[] Data { get; internal set; }
        public DateTime TimeStampDate { get; internal set; }
    }
}
