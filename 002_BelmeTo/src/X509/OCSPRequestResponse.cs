/*
 * Builds the OCSP request and outer response envelopes and the per-certificate status choice. For
 * decoding, CertStatus maps context tags [0], [1] and [2] to an implicitly tagged null,
 * RevokedInfo or UnknownInfo object, and it checks the class again when a caller sets a value.
 * OCSPResponseStatus keeps an enum flag and the base integer Value aligned in both directions.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo.X509{
	public class CertStatus:AsnChoice{
		public CertStatusType Type{
			get{
				return (CertStatusType)type;
			}
		}
		protected override void SetType(AsnTag tmp){
			type=tmp.TagNumber;
		}
		protected override AsnType CreateExpectedAsnObject(AsnTag tmp){
			
			AsnType result=null;
		
			if(tmp.TagNumber == 0){
				result=new AsnNull();
			}else if(tmp.TagNumber == 1){
				result=new RevokedInfo();
			}else if(tmp.TagNumber == 2){
				result=new UnknownInfo();
			}else{
				// Unlike ResponderID, an unknown tag here throws instead of returning null.
				throw new Exception("bilinmeyen tip");
			}

			// Implicit tagging replaces the inner object's own tag with the context tag number;
			// for example, a revoked status arrives as [1] in place of RevokedInfo's own tag.
			result.SetImplicitTagged(AsnClass.Context_Specific,tmp.TagNumber);

			return result;
		}
		
		/// <summary>
		/// A type outside the three cases passes unchecked and is still tagged; this.type is
		/// set here.
		/// </summary>
		public override void SetValueAndType(AsnType asnValue,int type){
			switch((CertStatusType)type){
				case CertStatusType.Good: 
					if(!(asnValue is AsnNull))throw new Exception("beklenmedik tip"); 
					break;
				
				case CertStatusType.Revoked: 
					if(!(asnValue is RevokedInfo))throw new Exception("beklenmedik tip"); 
					break;

				case CertStatusType.Unknown: 
					if(!(asnValue is UnknownInfo))throw new Exception("beklenmedik tip"); 
					break;
			}
			
			this.value=asnValue;
			this.type=type;
			this.value.SetImplicitTagged(AsnClass.Context_Specific,type);
		}

	}

	public class OCSPRequest:AsnSequence{
		TBSRequest tbsRequest;
		Signature optionalSignature;
		public TBSRequest TbsRequest{
			get{
				return tbsRequest;
			}
		}
		public Signature OptionalSignature{
			get{
				return optionalSignature;
			}
		}

		public OCSPRequest()
			:base(){
			tbsRequest=new TBSRequest();
			optionalSignature=new Signature();
			optionalSignature.SetAsOptional();
			// The request signature may be missing, and when present it sits under explicit [0].
			optionalSignature.SetExplicitTagged(AsnClass.Context_Specific,0);
			
			members.Add(tbsRequest);
			members.Add(optionalSignature);
		}
	}

	public class OCSPResponse:AsnSequence{
		OCSPResponseStatus responseStatus;
		ResponseBytes responseBytes;
		
		public OCSPResponseStatus ResponseStatus{
			get{
				return responseStatus;
			}
		}
		public ResponseBytes ResponseBytes{
			get{
				return responseBytes;
			}
		}
		public OCSPResponse()
			:base(){
			responseStatus=new OCSPResponseStatus();
			responseBytes=new ResponseBytes();
			
			// Set as optional before tagging.
			responseBytes.SetAsOptional();
			responseBytes.SetExplicitTagged(AsnClass.Context_Specific,0);
			
			members.Add(responseStatus);
			members.Add(responseBytes);
		}
	}

	public class OCSPResponseStatus:AsnEnumaration{
		OCSPResponseStatusFlags status;
		public OCSPResponseStatusFlags Status{
			get{
				return status;
			}
			set{
				status=value;
				Value=(int)value;
			}
		}

		protected override void doEnumaration(){
			try{
				// Goes through the Status setter, so Value is rewritten with the same integer it
				// was read from.
				Status=(OCSPResponseStatusFlags)Value;
			}catch(Exception){
				throw new Exception("Out of range: reason code enumeration.");
			}
		}

		protected override int getEnumaration(){
			// Returns the cached status while the base integer is set, and throws
			// AsnUninitializedException otherwise.
			if(integer != null)
				return (int)status;

			throw new AsnUninitializedException();
		}
	}
}
