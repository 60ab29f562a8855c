/*
 * Defines the OzetTipi digest enum and helpers that hash bytes through ZalneRio digestors. OzetAl
 * creates a fresh digestor on each call via CreateDigestor, which throws for TANIMSIZ or any
 * unlisted value.
 */
using System;

namespace tr.com.welvirex.eimza.api.araclar
{
	/// <summary>
	/// Values skip 4 and 5.
	/// </summary>
	public enum OzetTipi
	{
		TANIMSIZ = -1,
		SHA1 = 0,
		SHA224 = 1,
		SHA256 = 2,
		RIPEMD160 = 3,
		MD5 = 6,
		SHA384 = 7,
		SHA512 = 8
	}

	static public class Ozet
	{
		public static byte[] OzetAl (byte[] data, OzetTipi tip)
		{
			return CreateDigestor (tip).Digest (data);
		}	
		
		/// <summary>
		/// Returns a name only for MD5, SHA1, SHA224, SHA256 and RIPEMD160. SHA384, SHA512 and
		/// TANIMSIZ give String.Empty, although CreateDigestor accepts the first two.
		/// </summary>
		public static string OzetTipiStringDon (OzetTipi tip)
		{
			switch (tip) {
			case OzetTipi.MD5:
				return "MD5";
			
			case OzetTipi.SHA1:
				return "SHA1";
			
			case OzetTipi.SHA224:
				return "SHA224";
			
			case OzetTipi.SHA256:
				return "SHA256";

            case OzetTipi.RIPEMD160:
                return "RIPEMD160";

			default:
				return String.Empty;
			}
					
		}

		internal static ZalneRio.IDigest CreateDigestor (OzetTipi tip)
		{
			switch (tip) {
			    case OzetTipi.MD5:
				    return new ZalneRio.DotNetMd5Digestor ();
			
			    case OzetTipi.SHA1:
				    return new ZalneRio.DotNetSha1Digestor ();
			

			    case OzetTipi.SHA224:
				    return new ZalneRio.DotNetSha224Digestor ();
			
			    case OzetTipi.SHA256:
				    return new ZalneRio.DotNetSha256Digestor ();
            
                case OzetTipi.SHA384:
				    return new ZalneRio.DotNetSha384Digestor ();

                case OzetTipi.SHA512:
				    return new ZalneRio.DotNetSha512Digestor ();

                case OzetTipi.RIPEMD160:
				    return new ZalneRio.DotNetRipemd160Digestor ();

			    default:
				   throw new Exception ("Bilinmeyen ozetleme algoritmasi tipi: " + tip);
			}
		}
		
	}
}
