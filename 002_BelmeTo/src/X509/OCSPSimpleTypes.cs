/*
 * Named subclasses give OCSP fields their own types while reusing OID list, octet string, time and
 * null behaviour.
 */
namespace BelmeTo.X509{
	public class AcceptableResponses:AsnSequenceOf<AsnOid>{
		public AcceptableResponses():base(){
		}
	}

	public class KeyHash:AsnOctetString{
		public KeyHash():base(){}
	}

	public class ArchiveCutoff:AsnGeneralizedTime{
		public ArchiveCutoff():base(){
		}
	}

	public class UnknownInfo:AsnNull{
		public UnknownInfo():base(){
		}
	}
}
