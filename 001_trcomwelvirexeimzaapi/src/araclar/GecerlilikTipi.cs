/*
 * Maps validation outcomes to three int codes and their Turkish display strings. ZalneRio.Result
 * codes Success, Failure and Warning map to 1, 2 and 3, and the string overload for a Result goes
 * through the int overload, so both produce the same text.
 */
using System;

namespace tr.com.welvirex.eimza.api.araclar
{
	static public class GecerlilikTipi
	{
		public const int GECERLI = 1;
		public const int GECERSIZ = 2;
		public const int TAMAMLANAMADI = 3;

		public static string GecerlilikTipiAl (int tip)
		{
			switch (tip) {
			case GECERLI:
				return "Geçerli";

			case GECERSIZ:
				return "Geçersiz";

			case TAMAMLANAMADI:
				return "Tamamlanamadı";

			default:
				return String.Empty;
			}
		}

		/// <summary>
		/// A result code outside the three handled ones yields String.Empty here but -1 from
		/// GecerlilikTipiAlInt.
		/// </summary>
		internal static string GecerlilikTipiAl (ZalneRio.Result result)
		{
			switch (result.Code) {
			case ZalneRio.ResultCode.Success:
				return GecerlilikTipiAl (GECERLI);

			case ZalneRio.ResultCode.Failure:
				return GecerlilikTipiAl (GECERSIZ);

			case ZalneRio.ResultCode.Warning:
				return GecerlilikTipiAl (TAMAMLANAMADI);

			default:
				return String.Empty;
			}
		}

		/// <summary>
		/// Feeds KontrolBilgisi.GecerlilikTipi; any other code returns -1, outside the 1..3 range.
		/// </summary>
		internal static int GecerlilikTipiAlInt (ZalneRio.Result result)
		{
			switch (result.Code) {
			case ZalneRio.ResultCode.Success:
				return GECERLI;

            case ZalneRio.ResultCode.Failure:
				return GECERSIZ;

			case ZalneRio.ResultCode.Warning:
				return TAMAMLANAMADI;

			default:
				return -1;
			}
		}

	}
}
