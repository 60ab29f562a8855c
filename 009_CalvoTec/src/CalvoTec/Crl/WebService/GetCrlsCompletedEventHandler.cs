using System.Diagnostics.CodeAnalysis;

namespace CalvoTec.Crl.WebService
{
    /// <summary>
    /// Represents the method that handles the crl get event.
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e"><see cref="GetCrlsCompletedEventArgs"/>GetCrlsCompletedEventArgs instance containing the event data.</param>
    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Design by web service. Can't change it.")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void GetCrlsCompletedEventHandler(object sender, GetCrlsCompletedEventArgs e);
}
