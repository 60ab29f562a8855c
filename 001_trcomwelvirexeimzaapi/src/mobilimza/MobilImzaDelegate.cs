/*
 * Event-style delegate that takes a sender and MobilImzaParametreleri and returns nothing.
 */
namespace tr.com.welvirex.eimza.api.mobilimza
{
	public delegate void MobilImza (object sender, MobilImzaParametreleri e);
}
