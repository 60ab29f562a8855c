/*
 * A [Flags] enum of seven single-bit values, so they combine with bitwise OR, e.g. Imzalama |
 * XmlImza = 0x21.
 */
using System;

namespace tr.com.welvirex.eimza.api
{
	[Flags] internal enum LisansTipi
	{
		Imzalama = 0x01,
		Dogrulama = 0x02,
		ZamanDamgasi = 0x04,
		Arsivleme = 0x08,
		ZamanDamgasi2 = 0x10,
        XmlImza = 0x20,
        Sifreleme = 0x40
	}
}
