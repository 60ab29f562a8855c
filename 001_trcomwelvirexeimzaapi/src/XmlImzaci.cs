/*
 * Signs XML documents with an enveloped XML-DSig signature through an XmlSigner, adds a XAdES
 * SignatureTimeStamp to an existing signature, and verifies such documents. Timestamping and
 * verification share getDataToBeTimeStamped, so the bytes stamped when the token is added are
 * recomputed from the same canonicalized SignatureValue when it is checked. Dogrula runs its
 * checks in a fixed order: locate the Signature, read the signer certificate, verify any embedded
 * timestamp, validate the signature cryptographically, then check the timestamp and signer
 * certificates at the stamp time or, without a stamp, at the current time. The constructor and
 * each public method run a license check, directly or through the overload they call.
 */
using System;
using System.Xml;
using ZalneRio;
using CalvoTec.XmlSigning;
using SeltaTo.Exceptions;
using tr.com.welvirex.eimza.api.araclar;
using System.Security.Cryptography.Xml;
using System.IO;

namespace tr.com.welvirex.eimza.api
{
	/// <summary>
	/// Xml imzalamak ve  doğrulamak için kullanılan sınıftır.
	/// Xml imzalama işlemi <see cref="XmlSigner"/> tarafından sağlanmaktadır.
	/// </summary>
	/// <remarks>maxOccurs="unbounded" destekli UBL ve XML imzalarında <see cref="XmlImzaci"/> sınıfı kullanılmalı</remarks>
	[Obsolete("Bu sınıf yerine tr.com.welvirex.eimza.api.xmlimza.XmlImzaci sınıfı kullanılmalı")]
	public sealed class XmlImzaci
	{
		/// <summary>
		/// Created once by the constructor from the caller's parameters; instance signing and the
		/// ReferansIdAlanAdi property both go through it, while the static timestamp and
		/// verification methods never use it.
		/// </summary>
		private XmlSigner xmlSigner;

		/// <summary>
		/// Gömülü XML formatındaki imzalı veri içersinde kullanılan Id tanımlayıcı özellik ismi
		/// </summary>
		public string ReferansIdAlanAdi
		{
			// Reads and writes the signer's IdElementNamespace directly, so a value set here
			// applies to every later SariliImzala call on this instance.
			get { return xmlSigner.IdElementNamespace;	}
			set { xmlSigner.IdElementNamespace = value; }
		}

		/// <summary>
		/// Yapılandırıcı
		/// </summary>
		/// <param name="parametreler"><see cref="XmlImzalamaParametreleri"/> imzalama parametreleri</param>
		public XmlImzaci(XmlImzalamaParametreleri parametreler)
		{
			Lisans.LisansKontroluYap(LisansTipi.XmlImza);
			xmlSigner = XmlSignerFactory.CreateSigner(parametreler.Parameters);
		}
		
		/// <summary>
		/// Belirtilen Xml nesnesini karttaki anahtarla imzalar.
		/// </summary>
		/// <param name="imzalanacakXml">İmzalanacak Xml nesnesi</param>
		/// <returns></returns>
		public XmlElement SariliImzala(XmlDocument imzalanacakXml)
		{
			// An empty reference is handed to the two-argument overload unchanged; how it is
			// interpreted is decided by XmlSigner.
			return SariliImzala(imzalanacakXml, String.Empty);
		}

		/// <summary>
		/// Belirtilen Xml nesnesinin Id özellik değeri ile uyuşan düğümünü kartta yer alan anahtarla imzalar
		/// </summary>
		/// <param name="imzalanacakXml">İmzalanacak Xml nesnesi</param>
		/// <param name="imzalanacakDugumReferansi">Id özelliğinde yazılı referans adı</param>
		/// <returns></returns>
		public XmlElement SariliImzala(XmlDocument imzalanacakXml, string imzalanacakDugumReferansi)
		{
			Lisans.LisansKontroluYap(LisansTipi.XmlImza); // lisans doğrulaması
			try
			{
				// Requests an enveloped signature with the XML-DSig SHA-1 digest URI and returns
				// the element the signer produced.
				return xmlSigner.SignEnveloped(imzalanacakXml, SignedXml.XmlDsigSHA1Url, imzalanacakDugumReferansi);
			}
			catch (CardusException ex)
			{
				// Card failures are wrapped in the API's KartHatasi so callers catch one card
				// error type; other exceptions pass through unchanged.
				throw new KartHatasi(ex);
			}
		}

		/// <summary>
		/// Imzalı XML dokumanında imzaya bir zaman damgası ekler
		/// </summary>
		/// <param name="imzaliXml">İçersinde imza bulunan XML dokumanı</param>
		/// <returns></returns>
		/// <remarks>Bu metot <see cref="SariliImzala(XmlDocument)"/> metodu ile imzalanmış bir dokumana zaman damgası ekler. Bunun dışında bir dokuman kullanılamaz</remarks>
		public static ZamanDamgasiSonucu ZamanDamgasiEkle(XmlDocument imzaliXml, ZamanDamgasiParametreleri zdp)
		{
			Lisans.LisansKontroluYap(LisansTipi.XmlImza); // lisans doğrulaması
			// The xmldsig and xades prefixes registered here are what every XPath below relies on,
			// and the XAdES 1.3.2 URI is the same one used when creating missing elements.
			XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(imzaliXml.NameTable);
			xmlnsManager.AddNamespace("xmldsig", SignedXml.XmlDsigNamespaceUrl);
			xmlnsManager.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

			// Only the first Signature in document order is stamped.
			XmlNode signatureNode = imzaliXml.DocumentElement.SelectSingleNode("//xmldsig:Signature", xmlnsManager);

			// Xml imzasını zaman damgasıyla damgalar.
			ZamanDamgasiSonucu zdSonucu = ZamanDamgaci.ZamanDamgasiEkle(getDataToBeTimeStamped(signatureNode, xmlnsManager), zdp);

			// A failed timestamp request returns before the document is touched, so the XML is
			// modified only when a valid token exists.
			if (zdSonucu.Sonuc.GecerlilikTipi != GecerlilikTipi.GECERLI)
				return zdSonucu;

			// Each container is looked up anywhere in the document and created only when absent;
			// newly created elements are not attached yet, and the append chain below links them.
			XmlNode objectNode = imzaliXml.SelectSingleNode("//xmldsig:Object", xmlnsManager);
			if (objectNode == null)
				objectNode = imzaliXml.CreateElement("Object", SignedXml.XmlDsigNamespaceUrl);

			XmlNode qualifyingPropertiesNode = imzaliXml.SelectSingleNode("//xades:QualifyingProperties", xmlnsManager);
			if (qualifyingPropertiesNode == null)
				qualifyingPropertiesNode = imzaliXml.CreateElement("QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");

			XmlNode unsignedPropertiesNode = imzaliXml.SelectSingleNode("//xades:UnsignedProperties", xmlnsManager);
			if (unsignedPropertiesNode == null)
				unsignedPropertiesNode = imzaliXml.CreateElement("UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#");

			XmlNode unsignedSignaturePropertiesNode = imzaliXml.SelectSingleNode("//xades:UnsignedSignatureProperties", xmlnsManager);
			if (unsignedSignaturePropertiesNode == null)
				unsignedSignaturePropertiesNode = imzaliXml.CreateElement("UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");

			XmlNode signatureTimeStampNode = imzaliXml.SelectSingleNode("//xades:SignatureTimeStamp", xmlnsManager);
			if (signatureTimeStampNode == null)
				signatureTimeStampNode = imzaliXml.CreateElement("SignatureTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");

			XmlNode encapsulatedTimeStampNode = imzaliXml.SelectSingleNode("//xades:EncapsulatedTimeStamp", xmlnsManager);
			if (encapsulatedTimeStampNode == null)
				encapsulatedTimeStampNode = imzaliXml.CreateElement("EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");

			// The element text is the Base64 of the raw token bytes, which zamanDamgasiDogrula
			// decodes again during verification.
			encapsulatedTimeStampNode.InnerText = System.Convert.ToBase64String(zdSonucu.ZamanDamgasi.Veri);

			// Appending runs from the innermost node outward, so the token ends up under
			// Signature/Object/QualifyingProperties/UnsignedProperties/UnsignedSignatureProperties/SignatureTimeStamp;
			// an element that already had a parent is moved to the last position under its new
			// one.
			signatureTimeStampNode.AppendChild(encapsulatedTimeStampNode);
			unsignedSignaturePropertiesNode.AppendChild(signatureTimeStampNode);
			unsignedPropertiesNode.AppendChild(unsignedSignaturePropertiesNode);
			qualifyingPropertiesNode.AppendChild(unsignedPropertiesNode);
			objectNode.AppendChild(qualifyingPropertiesNode);
			signatureNode.AppendChild(objectNode);

			return zdSonucu;
		}

		/// <summary>
		/// Verilen Xml imzalı dokumanı doğrular
		/// </summary>
		/// <param name="imzaliXml">Imzali Xml dosyasinin verisi</param>
		public static XmlImzaKontrolBilgisi Dogrula(XmlDocument imzaliXml)
		{
			// Passes the XML-DSig namespace URI as the Id namespace given to XmlSigner.Validate.
			return Dogrula(imzaliXml, SignedXml.XmlDsigNamespaceUrl);
		}

		/// <summary>
		/// Verilen Xml imzalı dokumanı parametre olarak belirtilen alan adı içinde tarayarak doğrular
		/// </summary>
		/// <param name="imzaliXml">Imzali Xml dosyasinin verisi</param>
		/// <param name="idAlanAdi">Xml imzalı dokuman içersindeki idenfikasyonu saklayan alan adı</param>
		public static XmlImzaKontrolBilgisi Dogrula(XmlDocument imzaliXml, string idAlanAdi)
		{
			Lisans.LisansKontroluYap(LisansTipi.XmlImza); // lisans doğrulaması
			Result result = new Result("XmlImzaci.Dogrula");
			// The first inner result marks the start; later checks append their own results in the
			// order they run.
			result.AddInnerResult(new Result("XmlImzaci.Dogrula", "Xml imzalı veri doğrulamaları başlıyor...", ResultCode.NoError));

			XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(imzaliXml.NameTable);
			xmlnsManager.AddNamespace("xmldsig", SignedXml.XmlDsigNamespaceUrl);
			xmlnsManager.AddNamespace("xades", "http://uri.etsi.org/01903/v1.3.2#");

			// A missing Signature ends verification with an error result before any certificate or
			// timestamp work.
			XmlNode signatureNode = imzaliXml.SelectSingleNode("//xmldsig:Signature", xmlnsManager);
			if (signatureNode == null)
			{
				result.Message = "Xml Dokümanında İmza Bilgisi Bulunamadı!";
				result.Code = ResultCode.Error;
				return new XmlImzaKontrolBilgisi(result);
			}

			// Without an X509 certificate in KeyInfo there is nothing to check the signer against,
			// so this also ends with an error.
			Sertifika sertifika = seritifikaAl(imzaliXml, signatureNode, xmlnsManager);
			if (sertifika == null)
			{
				result.Message = "Xml İmza İçersinde İmzacı Sertifika Bilgisi Bulunamadı!";
				result.Code = ResultCode.Error;
				return new XmlImzaKontrolBilgisi(result);
			}

			// imzada zaman damgasının olup olmadığını kontrol et
			ZamanDamgasiSonucu zdSonucu = zamanDamgasiDogrula(imzaliXml, signatureNode, xmlnsManager);
			// A null result means no timestamp was found; otherwise its result is recorded even if
			// the signature later fails, so callers see both outcomes.
			if (zdSonucu != null)
			{
				result.AddInnerResult(zdSonucu.Sonuc.Result);
			}

			// A cryptographic failure returns the certificate and any timestamp information
			// alongside the error, but skips all certificate validity checks.
			if (!XmlSigner.Validate(imzaliXml, idAlanAdi))
			{
				result.Message = "Xml İmzası Kriptografik Olarak Geçersiz!";
				result.Code = ResultCode.Error;
				return new XmlImzaKontrolBilgisi(result){ImzaciSertifika = sertifika, ZamandamgasiBilgisi = zdSonucu };
			}

			result.AddInnerResult(new Result("XmlImzaci.Dogrula", "Xml İmzası Kriptografik Olarak Geçerli.", ResultCode.NoError));

			// The check time defaults to now and is replaced by the stamp time only when a valid
			// timestamp exists, so the signer certificate is judged at the stamped moment rather
			// than at verification time.
			DateTime sonucTarihi = DateTime.Now;

			if (zdSonucu != null)
			{
				if (zdSonucu.Sonuc.GecerlilikTipi != GecerlilikTipi.GECERLI)
				{
					result.Message = "Xml İmza Zamandamgası Kriptografik Olarak Geçersiz!";
					result.Code = ResultCode.Error;
					return new XmlImzaKontrolBilgisi(result) { ImzaciSertifika = sertifika, ZamandamgasiBilgisi = zdSonucu };
				}
				else
				{
					sonucTarihi = zdSonucu.ZamanDamgasi.Tarih;

					// The timestamp authority certificate is checked at the stamp's own time as a
					// timestamp certificate; a failure stops before the signer certificate is
					// checked.
					KontrolBilgisi zdkBilgisi = Dogrulayici.SertifikaGecerliliginiKontrolEt(zdSonucu.ZamanDamgasi.Sertifika, sonucTarihi, SertifikaTipi.ZamandamgasiSertifikasi);
					result.AddInnerResult(zdkBilgisi.Result);
					if (zdkBilgisi.GecerlilikTipi != GecerlilikTipi.GECERLI)
					{
						result.Message = "Xml İmza Zamandamgası Sertifikası Doğrulanamadı!";
						result.Code = ResultCode.Error;
						return new XmlImzaKontrolBilgisi(result) { ImzaciSertifika = sertifika, ZamandamgasiBilgisi = zdSonucu };
					}
				}
			}
				
			// Both outcomes return the same kind of object; the signer certificate result decides
			// only the message and is appended as the last inner result.
			KontrolBilgisi kBilgisi = Dogrulayici.SertifikaGecerliliginiKontrolEt(sertifika, sonucTarihi, SertifikaTipi.ImzaciSertifika);

			if (kBilgisi.GecerlilikTipi == GecerlilikTipi.GECERLI)
			{
				result.Message = "Xml İmza Başarıyla Doğrulandı!";
			}
			else
			{
				result.Message = "Xml İmza Atan Sertifika Doğrulanamadı!";
			}

			result.AddInnerResult(kBilgisi.Result);

			return new XmlImzaKontrolBilgisi(result) { ZamandamgasiBilgisi = zdSonucu, ImzaciSertifika = sertifika };
		}

		private static byte[] getDataToBeTimeStamped(XmlNode signatureNode, XmlNamespaceManager xmlnsManager)
		{
			// The union selects the SignatureValue element, its descendant nodes and their
			// attributes, giving an explicit node-set of that subtree to canonicalize.
			XmlNodeList nodeList = signatureNode.SelectNodes("./xmldsig:SignatureValue/descendant-or-self::node()|./xmldsig:SignatureValue//@*", xmlnsManager);

			// An empty selection means the signature has no SignatureValue child, so there is
			// nothing to stamp or verify.
			if (nodeList.Count == 0)
				throw new Exception("xmldsig:SignatureValue elemanı bulunamadı.");

			// Inclusive C14N without comments; adding and verifying both use this transform, which
			// keeps the stamped bytes identical in both paths.
			XmlDsigC14NTransform translated = new XmlDsigC14NTransform();

			translated.LoadInput(nodeList);

			// The output is requested as a stream and cast to MemoryStream so its full contents
			// can be copied out with ToArray.
			MemoryStream dataStream = (MemoryStream)translated.GetOutput(typeof(System.IO.Stream));

			return dataStream.ToArray();
		}

		private static ZamanDamgasiSonucu zamanDamgasiDogrula(XmlDocument imzaliXml, XmlNode signatureNode, XmlNamespaceManager xmlnsManager)
		{
			XmlNode objectNode = imzaliXml.SelectSingleNode("//xmldsig:Object", xmlnsManager);
			XmlNode qualifyingPropertiesNode = imzaliXml.SelectSingleNode("//xades:QualifyingProperties", xmlnsManager);
			XmlNode unsignedPropertiesNode = imzaliXml.SelectSingleNode("//xades:UnsignedProperties", xmlnsManager);
			XmlNode unsignedSignaturePropertiesNode = imzaliXml.SelectSingleNode("//xades:UnsignedSignatureProperties", xmlnsManager);
			XmlNode signatureTimeStampNode = imzaliXml.SelectSingleNode("//xades:SignatureTimeStamp", xmlnsManager);

			// Any missing container is read as no timestamp present; the null tells Dogrula to
			// skip timestamp checks.
			if (objectNode == null ||
				qualifyingPropertiesNode == null ||
				unsignedPropertiesNode == null ||
				unsignedSignaturePropertiesNode == null ||
				signatureTimeStampNode == null)
			{
				return null;
			}

			// A SignatureTimeStamp without its token is treated as malformed input and throws
			// instead of returning null.
			XmlNode encapsulatedTimeStampNode = signatureTimeStampNode.SelectSingleNode("//xades:EncapsulatedTimeStamp", xmlnsManager);

			if (encapsulatedTimeStampNode == null)
				throw new Exception("SignatureTimeStamp düğümü içersinde EncapsulatedTimeStamp düğümü bulunamadı!");

			// zaman damgasiyla damgalanacak orjinal verinin hesaplanmasi....
			byte[] dataToBeTimeStamped = getDataToBeTimeStamped(signatureNode, xmlnsManager);

			// zaman damgasi imzasini cikart
			byte[] tsSignature = System.Convert.FromBase64String(encapsulatedTimeStampNode.InnerText);

			// The token is checked against freshly canonicalized SignatureValue bytes, so the
			// stamp must cover the signature value as it stands now.
			return ZamanDamgaci.ZamanDamgasiImzasiniDogrula(dataToBeTimeStamped, tsSignature);
		}

		private static Sertifika seritifikaAl(XmlDocument imzaliXml, XmlNode signatureNode, XmlNamespaceManager xmlnsManager)
		{
			// SignedXml is used here only to parse the Signature element and reach its KeyInfo; no
			// validation happens in this method.
			SignedXml xmlDoc = new SignedXml(imzaliXml);
			xmlDoc.LoadXml((XmlElement)signatureNode);
			// imzayi atanin sertifikasini oku
			foreach (KeyInfoClause kic in xmlDoc.Signature.KeyInfo)
			{
				if (kic is KeyInfoX509Data)
				{
					// The first X509Data clause wins and only its first certificate is taken,
					// returned as its raw DER bytes.
					return new Sertifika(((kic as KeyInfoX509Data).Certificates[ 0 ] as System.Security.Cryptography.X509Certificates.X509Certificate2).RawData);
				}
			}
			return null;
		}
	}
}
