/*
 * Describes a certificate revocation list as nested ASN.1 objects. CertificateList wraps the
 * to-be-signed TbsCertList with a signature algorithm and signature bits, and TbsCertList holds a
 * sequence of RevokedCertificate entries. CRLReason maps the decoded enumeration integer onto
 * CRLReasonFlags through its doEnumaration and getEnumaration overrides. Every constructor builds
 * its fields, sets tags and optionality, and appends them to members in SEQUENCE order.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo.X509{
	public class CertificateList:AsnSequence{
		TbsCertList tbsCertList;
		AlgorithmIdentifier signatureAlgorithm;
		AsnBitString signature;

		public TbsCertList TbsCertList{
			get{
				return tbsCertList;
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
		public CertificateList()
			:base(){
			tbsCertList=new TbsCertList();
			signatureAlgorithm=new AlgorithmIdentifier();
			signature=new AsnBitString();

			members.Add(tbsCertList);
			members.Add(signatureAlgorithm);
			members.Add(signature);
		}
	}

	public class CRLReason:AsnEnumaration{
		CRLReasonFlags	reason;
		public CRLReasonFlags Reason{
			get{
				return reason;
			}
			// The setter writes both the flag and the base Value, so the encoded integer and the
			// flag always match.
			set{
				reason=value;
				Value=(int)value;
			}
		}

		protected override void doEnumaration(){
			try{
				// Copies the integer already held in Value into reason, so Reason reflects the
				// decoded input.
				reason=(CRLReasonFlags)Value;
			}catch(Exception){
				throw new Exception("Out of range: reason code enumeration.");
			}
		}

		protected override int getEnumaration(){
			// Returns the cached flag once the base integer exists, and throws
			// AsnUninitializedException while it is still null.
			if(integer != null)
				return (int)reason;

			throw new AsnUninitializedException();
		}
	}

	public class RevokedCertificate:AsnSequence{
		CertificateSerialNumber userCertificate;
		Time revocationDate;
		Extensions crlEntryExtensions;

		public CertificateSerialNumber UserCertificate{
			get{
				return userCertificate;
			}
		}
		public Time RevocationDate{
			get{
				return revocationDate;
			}
		}
		public Extensions CrlEntryExtensions{
			get{
				return crlEntryExtensions;
			}
		}

		public RevokedCertificate():base(){
			userCertificate=new CertificateSerialNumber();
			revocationDate=new Time();
			crlEntryExtensions=new Extensions();
			
			// Entry extensions are optional and untagged, so an entry may end right after its
			// revocation date.
			crlEntryExtensions.SetAsOptional();			
			members.Add(userCertificate);
			members.Add(revocationDate);
			members.Add(crlEntryExtensions);
		}
	}

	public class RevokedCertificates:AsnSequenceOf<RevokedCertificate>{
		public RevokedCertificates():base(){
		}
	}

	public class TbsCertList:AsnSequence{
		AsnInteger version;
		AlgorithmIdentifier signature;
		Name issuer;
		Time thisUpdate;
		Time nextUpdate;
		RevokedCertificates revokedCertificates;
		Extensions crlExtensions;

		public AsnInteger Version{
			get{
				return version;
			}
		}
		public AlgorithmIdentifier Signature{
			get{
				return signature;
			}
		}
		public Name Issuer{
			get{
				return issuer;
			}
		}
		public Time ThisUpdate{
			get{
				return thisUpdate;
			}
		}
		public Time NextUpdate{
			get{
				return nextUpdate;
			}
		}
		public RevokedCertificates RevokedCertificates{
			get{
				return revokedCertificates;
			}
		}
		public Extensions CrlExtensions{
			get{
				return crlExtensions;
			}
		}

		public TbsCertList()
			:base(){
			// Version starts at 0 and is optional without a tag. nextUpdate is also optional and
			// carries the same Time tags as thisUpdate, so the two are told apart only by
			// position.
			version=new AsnInteger(0);
			signature=new AlgorithmIdentifier();
			issuer=new Name();
			thisUpdate=new Time();
			nextUpdate=new Time();
			revokedCertificates=new RevokedCertificates();
			crlExtensions=new Extensions();

			// CRL extensions sit under explicit [0], which keeps them distinct from the optional
			// revoked list before them.
			crlExtensions.SetExplicitTagged(AsnClass.Context_Specific,0);

			version.SetAsOptional();
			nextUpdate.SetAsOptional();
			revokedCertificates.SetAsOptional();
			crlExtensions.SetAsOptional();
			
			members.Add(version);
			members.Add(signature);
			members.Add(issuer);
			members.Add(thisUpdate);
			members.Add(nextUpdate);
			members.Add(revokedCertificates);
			members.Add(crlExtensions);
		}
	}
}
