namespace CalvoTec.Crl.WebService
{
    /// <summary>
    /// Event data of the asynchronous FindReferencedCrl call.
    /// </summary>
    public class FindReferencedCrlCompletedEventArgs : System.EventArgs
    {
    }
}
