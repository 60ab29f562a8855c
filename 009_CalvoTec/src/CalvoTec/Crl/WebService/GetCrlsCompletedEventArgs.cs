namespace CalvoTec.Crl.WebService
{
    /// <summary>
    /// Event data of the asynchronous GetCrls call; Result throws the call's error, if any.
    /// </summary>
    public class GetCrlsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetCrlsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public byte[][] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((byte[][])(this.results[0]));
            }
        }
    }
}
