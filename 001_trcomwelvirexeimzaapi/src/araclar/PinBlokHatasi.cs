/*
 * Card error raised with the fixed message "Pin Kodu Bloke!" that wraps the given CardusException.
 */
using SeltaTo.Exceptions;

namespace tr.com.welvirex.eimza.api.araclar
{
	public class PinBlokHatasi : KartHatasi
	{
		internal PinBlokHatasi (CardusException exp) : base ("Pin Kodu Bloke!", exp) { }
	}
}
