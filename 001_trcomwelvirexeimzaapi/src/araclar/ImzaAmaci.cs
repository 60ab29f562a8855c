/*
 * Converts between ImzaAmaciTipi and six OID strings under 1.2.840.113549.1.9.16.6, where the last
 * arc equals the enum value: KAYNAK = 1 pairs with ...6.1 and OLUSTURULDU = 6 pairs with ...6.6.
 * The string constructor parses an OID and amacKoduIdAl turns Amac back into one. Both throw
 * ArgumentException for anything outside those six.
 */
using System;

namespace tr.com.welvirex.eimza.api.araclar
{
	public class ImzaAmaci
	{
		/// <summary>
		/// Public mutable field; a value outside 1..6 makes amacKoduIdAl throw.
		/// </summary>
		public ImzaAmaciTipi Amac;

		public ImzaAmaci (ImzaAmaciTipi amac)
		{
			this.Amac = amac;
		}
	
		public ImzaAmaci (string amacId)
		{
			this.Amac = amacKoduAl(amacId);
		}
	
		/// <summary>
		/// Matching is exact and case-sensitive; a null kod falls to default and throws with the
		/// message "Bilinmeyen Kod: ".
		/// </summary>
		private ImzaAmaciTipi amacKoduAl (string kod)
		{
            switch (kod)
            {
                case "1.2.840.113549.1.9.16.6.1":
			        return ImzaAmaciTipi.KAYNAK;
            
                case "1.2.840.113549.1.9.16.6.2":
			        return ImzaAmaciTipi.ALINDI;
                
                case "1.2.840.113549.1.9.16.6.3":
			        return ImzaAmaciTipi.GONDERILDI;
                
                case "1.2.840.113549.1.9.16.6.4":
			        return ImzaAmaciTipi.GONDEREN;
                
                case "1.2.840.113549.1.9.16.6.5":
			        return ImzaAmaciTipi.ONAYLANDI;
                
                case "1.2.840.113549.1.9.16.6.6":
			        return ImzaAmaciTipi.OLUSTURULDU;

                default:
			        throw new ArgumentException("Bilinmeyen Kod: " + kod);
            }
		}
	
		public string amacKoduIdAl ()
		{
			switch (Amac) {
					
			case ImzaAmaciTipi.KAYNAK:
				return "1.2.840.113549.1.9.16.6.1";
					
			case ImzaAmaciTipi.ALINDI:
				return "1.2.840.113549.1.9.16.6.2";
					
			case ImzaAmaciTipi.GONDERILDI:
				return "1.2.840.113549.1.9.16.6.3";
					
			case ImzaAmaciTipi.GONDEREN:
				return "1.2.840.113549.1.9.16.6.4";
					
			case ImzaAmaciTipi.ONAYLANDI:
				return "1.2.840.113549.1.9.16.6.5";
					
			case ImzaAmaciTipi.OLUSTURULDU:
				return "1.2.840.113549.1.9.16.6.6";
					
			default:
				throw new ArgumentException("Bilinmeyen Amac: " + Amac);
			}
		}
	}
}
