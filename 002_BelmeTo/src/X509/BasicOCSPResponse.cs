/*
 * Models the signed body of a basic OCSP response, and the CertID that names one certificate, as
 * ASN.1 SEQUENCE objects. Each constructor creates its fields, sets their tagging and optionality,
 * and appends them to the inherited members list in SEQUENCE order. The read-only properties
 * return those same instances, so decoding into the object fills the properties.
 */
namespace BelmeTo.X509{
	public class BasicOCSPResponse:AsnSequence{
		ResponseData tbsResponseData;
		AlgorithmIdentifier signatureAlgorithm;
		AsnBitString signature;
		AsnSequenceOf<Certificate> certs;
		
		public ResponseData TbsResponseData{
			get{
				return tbsResponseData;
			}
		}
		public AlgorithmIdentifier SignatureAlgorithm{
			get{
				return signatureAlgorithm;
			}
		}
		public AsnBitString Signature{
			get{
				return signature;
			}
		}
		public AsnSequenceOf<Certificate> Certs{
			get{
				return certs;
			}
		}

		public BasicOCSPResponse():base(){
			tbsResponseData=new ResponseData();
			signatureAlgorithm=new AlgorithmIdentifier();
			signature=new AsnBitString();
			certs=new AsnSequenceOf<Certificate>();

			// The certificate list is carried under an explicit [0] tag and may be absent.
			certs.SetExplicitTagged(AsnClass.Context_Specific,0);
			certs.SetAsOptional();
			
			members.Add(tbsResponseData);
			members.Add(signatureAlgorithm);
			members.Add(signature);
			members.Add(certs);
		}
	}

	public class CertID:AsnSequence{
		AlgorithmIdentifier hashAlgorithm;
		AsnOctetString issuerNameHash;
		AsnOctetString issuerKeyHash;
		CertificateSerialNumber serialNumber;
		
		public AlgorithmIdentifier HashAlgorithm{
			get{
				return hashAlgorithm;
			}
		}
		public AsnOctetString IssuerNameHash{
			get{
				return issuerNameHash;
			}
		}
		public AsnOctetString IssuerKeyHash{
			get{
				return issuerKeyHash;
			}
		}
		public CertificateSerialNumber SerialNumber{
			get{
				return serialNumber;
			}
		}

		/// <summary>
		/// All four fields are required, and none of them is tagged or optional.
		/// </summary>
		public CertID():base(){
			hashAlgorithm=new AlgorithmIdentifier();
			issuerNameHash=new AsnOctetString();
			issuerKeyHash=new AsnOctetString();
			serialNumber=new CertificateSerialNumber();
			
			members.Add(hashAlgorithm);
			members.Add(issuerNameHash);
			members.Add(issuerKeyHash);
			members.Add(serialNumber);
		}
	}
}
