/*
 * Reports a login outcome: a null or empty Message means success, and the parameterless
 * constructor gives exactly that.
 */
using System;

namespace Welvirex.CryptoHW
{
    public class LoginResult
    {
        internal LoginResult()
        {
        }

        internal LoginResult(string message)
        {
            Message = message;
        }


        public string Message { get; private set; }

        public bool IsSuccesful
        {
            get { return String.IsNullOrEmpty(Message); }
        }
    }
}
