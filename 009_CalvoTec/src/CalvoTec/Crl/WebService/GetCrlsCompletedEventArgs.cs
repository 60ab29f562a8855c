namespace CalvoTec.Crl.WebService
{
    /// <summary>
    /// Event data of the asynchronous GetCrls call.
    /// </summary>
    public class GetCrlsCompletedEventArgs : System.EventArgs
    {
    }
}
