namespace ZalneRio.Config
{
    public enum SigningTimeLevel
    {
        /// <summary>
        /// Members run from timestamp-only to also writing the signing-time attribute, then with
        /// the current time.
        /// </summary>
        TimeStamp,

        TimeStampSigningTimeAttribute,

        TimeStampSigningTimeAttributeNow,

        // Names SignatureInfo reads for the same levels.
        SigningTime = TimeStampSigningTimeAttribute,
        SigningTime_And_GenTime = TimeStampSigningTimeAttributeNow
    }
}
