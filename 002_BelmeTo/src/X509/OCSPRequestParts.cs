/*
 * Defines pieces of OCSP requests and responses: a version integer with named values, a single
 * Request around a CertID, the ResponderID choice, and the ResponseBytes wrapper. When decoding,
 * ResponderID maps a context tag number to a Name or KeyHash. When encoding, it goes through
 * SetValueAndType, which checks the value's class before tagging it.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo.X509{
	/*	 Version ::= INTEGER {        v1(0), v2(1), v3(2) } */
	public class AsnVersion:AsnInteger{
		public const int V1=0;
		public const int V2=1;
		public const int V3=2;

		public AsnVersion():base(){}
		public AsnVersion(int i):base(i){}
	}

	public class Request:AsnSequence{
		CertID reqCert;
		Extensions singleRequestExtensions;
		public CertID ReqCert{
			get{
				return reqCert;
			}
		}
		public Extensions SingleRequestExtensions{
			get{
				return singleRequestExtensions;
			}
		}

		public Request()
			:base(){
			reqCert=new CertID();
			singleRequestExtensions=new Extensions();
			// Per-request extensions are optional and carried under explicit [0].
			singleRequestExtensions.SetAsOptional();
			singleRequestExtensions.SetExplicitTagged(AsnClass.Context_Specific,0);
			members.Add(reqCert);
			members.Add(singleRequestExtensions);
		}
	}

	public class ResponderID:AsnChoice{
		public ResponderIdType Type{
			get{
				return (ResponderIdType)type;
			}
		}
		protected override void SetType(AsnTag tmp){
			type=tmp.TagNumber;
		}

		protected override AsnType CreateExpectedAsnObject(AsnTag tmp){
		
			AsnType result=null;
		
			// Tag [1] yields a Name and tag [2] a KeyHash; any other number returns null rather
			// than throwing.
			if(tmp.TagNumber == 1){
				result=new Name();
			}else if(tmp.TagNumber == 2){
				result=new KeyHash();
			}else{
				return null;
			}

			// Explicit tagging wraps the chosen object, so its own tag is kept inside the context
			// tag.
			result.SetExplicitTagged(AsnClass.Context_Specific,tmp.TagNumber);

			return result;
		}
		
		public override void SetValueAndType(AsnType asnValue,int type){
			switch((ResponderIdType)type){
				case (ResponderIdType.name):
					if(!(asnValue is Name)){
						throw new Exception("Beklenmedik Tip");
					}
				break;

				case (ResponderIdType.keyHash):
					if(!(asnValue is KeyHash)){
						throw new Exception("Beklenmedik Tip");
					}
				break;

				default:
					throw new Exception("Beklenmedik Tip");
			}

			// The value is stored and tagged only after the class check, so a rejected call leaves
			// the previous choice unchanged.
			this.value=asnValue;
			this.value.SetExplicitTagged(AsnClass.Context_Specific,type);
			this.type=type;
		}
	}

	public class ResponseBytes:AsnSequence{
		AsnOid responseType;
		AsnOctetString response;
		
		public AsnOid ResponseType{
			get{
				return responseType;
			}
		}
		public AsnOctetString Response{
			get{
				return response;
			}
		}
		public ResponseBytes()
			:base(){
			responseType=new AsnOid();
			response=new AsnOctetString();
			members.Add(responseType);
			members.Add(response);
		}
	}
}
