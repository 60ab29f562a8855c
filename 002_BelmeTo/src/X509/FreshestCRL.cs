/*
 * Gives the CRL distribution point list a separate type for the freshest-CRL extension.
 */
namespace BelmeTo.X509{
	public class FreshestCRL:CRLDistributionPoints{
		public FreshestCRL():base(){
		}
	}
}
