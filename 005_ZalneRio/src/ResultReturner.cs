/*
 * Extension methods that mark a Result as failed in place by setting its code and message, then
 * return the same instance; the two-argument form uses ResultCode.Error.
 */
namespace ZalneRio
{
    public static class ResultReturner
    {
        public static Result ReturnFailed(this Result result, string Error, ResultCode code)
        {
            result.Code = code;
            result.Message = Error;
            return result;
        }

        public static Result ReturnFailed(this Result result, string Error)
        {
            return ReturnFailed(result, Error, ResultCode.Error);
        }
    }
}
