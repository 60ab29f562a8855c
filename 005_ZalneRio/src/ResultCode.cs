namespace ZalneRio
{
    /// <summary>
    /// Unknown is pinned to 999 so that new codes can be added before it without shifting its
    /// value.
    /// </summary>
    public enum ResultCode
    {
        Successful,
        Error,
        InComplete,
        Unknown = 999,

        // Spellings other parts use for the same codes.
        Success = Successful,
        SUCCESS = Successful,
        SUCCESSFUL = Successful,
        Successfull = Successful,
        OK = Successful,
        Ok = Successful,
        Okay = Successful,
        NoError = Successful,
        Valid = Successful,
        VALID = Successful,
        ERROR = Error,
        Failed = Error,
        FAILED = Error,
        Failure = Error,
        UnSuccessfull = Error,
        VERIFICATION_ERROR = Error,
        SignatureFailure = Error,
        Abort = Error,
        Incomplete = InComplete,
        // A check that could not be completed (e.g. no revocation data found): the validators
        // retry the next revocation checker on it. An invalid or revoked result is Error.
        INTERNAL_ERROR = InComplete,
        Warning = InComplete,
        // A missing issuer in one root store: another store may still be tried.
        SECOND_TRY = 3,
        NonCriticalError = 4,
        NONE = Unknown
    }
}
