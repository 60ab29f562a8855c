namespace CalvoTec.Crl.WebService
{
    /// <summary>
    /// Event data of the asynchronous FindCrls call.
    /// </summary>
    public class FindCrlsCompletedEventArgs : System.EventArgs
    {
    }
}
