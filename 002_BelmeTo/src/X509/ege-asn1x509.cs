/*
 * Declares the X.509 certificate body and its extension structures as ASN.1 classes built on
 * AsnSequence, AsnSequenceOf and AsnChoice. Sequence classes create their fields in the
 * constructor, set context tags and optionality, and append them to members in field order. Choice
 * classes map a decoded tag number to a fresh object in CreateExpectedAsnObject and re-check the
 * value's class in SetValueAndType before tagging it. Extensions and SubjectDirectoryAttributes
 * add OID lookups by linear search over their items.
 */
using System;
using BelmeTo.Exceptions;

namespace BelmeTo.X509
{
	public class CertificatePolicies : AsnSequenceOf<PolicyInformation>{
		public CertificatePolicies():base(){
		}
	}

	public class CRLDistributionPoints : AsnSequenceOf<DistributionPoint>{
		public CRLDistributionPoints():base(){
		}
	}
	
	public class ExtKeyUsageSyntax : AsnSequenceOf<KeyPurposeId>{
		public ExtKeyUsageSyntax():base(){
		}
	}

	public class InhibitAnyPolicy : SkipCerts{
		public InhibitAnyPolicy():base(){
		}
	}

	

	/// <summary>
	/// This class is visible only inside its assembly, while SubjectAlternativeName over the same
	/// GeneralNames base is public.
	/// </summary>
	internal class IssuerAlternativeNames : GeneralNames{
		public IssuerAlternativeNames():base(){
		}
	}

	/// <summary>
	/// Key usage flags are carried as the bits of a bit string.
	/// </summary>
	public class KeyUsage : AsnBitString{
		public KeyUsage():base(){
		}
	}

	public class NameConstraints : AsnSequence{
		GeneralSubTrees permittedSubtrees;
		GeneralSubTrees excludedSubTrees;
		public GeneralSubTrees PermittedSubtrees{
			get{
				return permittedSubtrees;
			}
		}
		public GeneralSubTrees ExcludedSubTrees{
			get{
				return excludedSubTrees;
			}
		}

		public NameConstraints()
			:base(){
			permittedSubtrees=new GeneralSubTrees();
			excludedSubTrees=new GeneralSubTrees();

			permittedSubtrees.SetAsOptional();
			excludedSubTrees.SetAsOptional();
			
			// Both subtree lists are optional and implicitly tagged [0] and [1], so either one can
			// appear alone and its tag tells which one it is.
			permittedSubtrees.SetImplicitTagged(AsnClass.Context_Specific,0);
			excludedSubTrees.SetImplicitTagged(AsnClass.Context_Specific,1);

			members.Add(permittedSubtrees);
			members.Add(excludedSubTrees);
		}
	}

	/// <summary>
	/// Both counts are optional; implicit tags put [0] or [1] in place of the INTEGER tag.
	/// </summary>
	public class PolicyConstraints : AsnSequence{
		SkipCerts requireExplicitPolicy;
		SkipCerts inhibitPolicyMapping;
		
		public SkipCerts RequireExplicitPolicy{
			get{
				return requireExplicitPolicy;
			}
		}
		public SkipCerts InhibitPolicyMapping{
			get{
				return inhibitPolicyMapping;
			}
		}

		public PolicyConstraints()
			:base(){
			requireExplicitPolicy=new SkipCerts();
			inhibitPolicyMapping=new SkipCerts();

			requireExplicitPolicy.SetAsOptional();
			inhibitPolicyMapping.SetAsOptional();

			// Implicit, as in NameConstraints: the module's tags are implicit.
			requireExplicitPolicy.SetImplicitTagged(AsnClass.Context_Specific,0);
			inhibitPolicyMapping.SetImplicitTagged(AsnClass.Context_Specific,1);

			members.Add(requireExplicitPolicy);
			members.Add(inhibitPolicyMapping);
		}		
	}

	public class PolicyMappings : AsnSequenceOf<PolicyMapping>{
		public PolicyMappings():base(){
		}
	}

	public class PolicyMapping : AsnSequence{
		CertPolicyId issuerDomainPolicy;
		CertPolicyId subjectDomainPolicy;

		public CertPolicyId IssuerDomainPolicy{
			get{
				return issuerDomainPolicy;
			}
		}
		public CertPolicyId SubjectDomainPolicy{
			get{
				return subjectDomainPolicy;
			}
		}

		public PolicyMapping()
			:base(){
			issuerDomainPolicy=new CertPolicyId();
			subjectDomainPolicy=new CertPolicyId();

			members.Add(issuerDomainPolicy);
			members.Add(subjectDomainPolicy);
		}
	}

	public class PrivateKeyUsagePeriod : AsnSequence{
		AsnGeneralizedTime notBefore;
		AsnGeneralizedTime notAfter;

		public AsnGeneralizedTime NotBefore{
			get{
				return notBefore;
			}
		}
		public AsnGeneralizedTime NotAfter{
			get{
				return notAfter;
			}
		}

		public PrivateKeyUsagePeriod()
			:base(){
			notBefore=new AsnGeneralizedTime();
			notAfter=new AsnGeneralizedTime();

			// Each bound is optional and implicitly tagged, [0] for notBefore and [1] for
			// notAfter, so a period with only an end date still decodes that date into notAfter.
			notBefore.SetImplicitTagged(AsnClass.Context_Specific,0);
			notAfter.SetImplicitTagged(AsnClass.Context_Specific,1);
			
			notBefore.SetAsOptional();
			notAfter.SetAsOptional();

			members.Add(notBefore);
			members.Add(notAfter);
		}
	}

	public class SubjectAlternativeName : GeneralNames{
		public SubjectAlternativeName():base(){
		}
	}

	public class SubjectDirectoryAttributes : AsnSequenceOf<Attribute>{
		/// <summary>
		/// Scans members in order and returns the first attribute whose Type value equals oid under
		/// string ==, or null when none matches; when an OID appears twice, only the earliest entry
		/// is reachable here.
		/// </summary>
		public Attribute this[string oid]{
			get{ 
				foreach(Attribute attr in members){ 
					if(attr.Type.Value==oid){
						return attr;
					}
				}
				return null;
			}
		}
	}

	/// <summary>
	/// Inherits KeyIdentifier's octet string encoding and declares no constructor of its own.
	/// </summary>
	public class SubjectKeyIdentifier : KeyIdentifier{
	}

	public class UserNotice : AsnSequence{
		NoticeReference noticeRef;
		DisplayText explicitText;

		public NoticeReference NoticeRef{
			get{
				return noticeRef;
			}
		}
		public DisplayText ExplicitText{
			get{
				return explicitText;
			}
		}

		public UserNotice()
			:base(){
			noticeRef=new NoticeReference();
			explicitText=new DisplayText();

			// Both parts are optional and untagged, so an empty SEQUENCE is allowed and the parts
			// can only be told apart by their own types.
			noticeRef.SetAsOptional();
			explicitText.SetAsOptional();

			members.Add(noticeRef);
			members.Add(explicitText);
		}
	}

	public class KeyIdentifier : AsnOctetString{
	}


	public class TBSCertificate : AsnSequence{
		AsnVersion version;
		CertificateSerialNumber serialNumber;
		AlgorithmIdentifier signature;
		Name issuer;
		Validity validity;
		Name subject;
		SubjectPublicKeyInfo subjectPublicKeyInfo;
		UniqueIdentifier issuerUniqueID;
		UniqueIdentifier subjectUniqueID;
		Extensions extensions;

		/// <summary>
		/// Exposes the AsnVersion field through its AsnInteger base type, so callers of this
		/// property do not see the V1, V2 and V3 constants.
		/// </summary>
		public AsnInteger Version{
			get{
				return version;
			}
		}
		public CertificateSerialNumber SerialNumber{
			get{
				return serialNumber;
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
		public Validity Validity{
			get{
				return validity;
			}
		}
		public Name Subject{
			get{
				return subject;
			}
		}
		public SubjectPublicKeyInfo SubjectPublicKeyInfo{
			get{
				return subjectPublicKeyInfo;
			}
		}
		public UniqueIdentifier IssuerUniqueID{
			get{
				return issuerUniqueID;
			}
		}
		public UniqueIdentifier SubjectUniqueID{
			get{
				return subjectUniqueID;
			}
		}
		public Extensions Extensions{
			get{
				return extensions;
			}
		}
		
		//constructor
		public TBSCertificate()
			:base(){
			// Version starts at 0, the AsnVersion.V1 value, and is wrapped in explicit [0]; unlike
			// the unique ids and the extensions, it is not marked optional here.
			version = new AsnVersion(0);
			serialNumber = new CertificateSerialNumber();
			signature = new AlgorithmIdentifier();
			issuer = new Name();
			validity = new Validity();
			subject = new Name();
			subjectPublicKeyInfo = new SubjectPublicKeyInfo();
			issuerUniqueID = new UniqueIdentifier();
			subjectUniqueID = new UniqueIdentifier();
			extensions = new Extensions();

			version.SetExplicitTagged(AsnClass.Context_Specific, 0);
			// The unique ids take implicit [1] and [2] because both are bit strings of the same
			// type and need distinct tags; the extensions use explicit [3].
			issuerUniqueID.SetImplicitTagged(AsnClass.Context_Specific, 1);
			subjectUniqueID.SetImplicitTagged(AsnClass.Context_Specific, 2);
			extensions.SetExplicitTagged(AsnClass.Context_Specific, 3);

			issuerUniqueID.SetAsOptional();
			subjectUniqueID.SetAsOptional();
			extensions.SetAsOptional();
			members.Add(version);
			members.Add(serialNumber);
			members.Add(signature);
			members.Add(issuer);
			members.Add(validity);
			members.Add(subject);
			members.Add(subjectPublicKeyInfo);
			members.Add(issuerUniqueID);
			members.Add(subjectUniqueID);
			members.Add(extensions);
		}
	}

	
	/// <summary>
	/// The int constructor sets a starting value, which GeneralSubTree uses for its minimum
	/// default.
	/// </summary>
	public class BaseDistance : AsnInteger{
		public BaseDistance(int i):base(i){
		}
		public BaseDistance():base(){
		}
	}

	public class DirectoryString : AsnChoice{
		public DirectoryStringType Type{
			get{
				return (DirectoryStringType)type;
			}
		}
		/// <summary>
		/// The choice is keyed on the alternative's universal tag number, not on a context tag.
		/// </summary>
		protected override void SetType(AsnTag tmp){
			this.type=tmp.TagNumber;
		}
		protected override AsnType CreateExpectedAsnObject(AsnTag tmp){
			// Maps the tag number onto DirectoryStringType. TeletexString is kept as an
			// AsnOpenType, and any unlisted number yields null. No context tag is applied, because
			// the alternatives differ by their own tags.
			switch((DirectoryStringType)tmp.TagNumber){
				case DirectoryStringType.TeletexString: return new AsnOpenType();
				
				case DirectoryStringType.PrintableString: return new AsnPrintableString();

				case DirectoryStringType.UniversalString: return new AsnUniversalString();

				case DirectoryStringType.UTF8String: return new AsnUtf8String();

				case DirectoryStringType.BMPString: return new AsnBmpString();

				default: return null;
			}
		}

		public override void SetValueAndType(AsnType asnValue,int type){
			// Rejects a value whose own tag number differs from type, such as a printable string
			// object passed with the UTF8String type; an accepted value is stored without
			// retagging.
			if(asnValue.Tag.TagNumber!=type){
				throw new Exception("tip deger uyumsuzlugu");
			}

			this.type=type;

			this.value=asnValue;
		}
	}

	public class EDIPartyName : AsnSequence{
		DirectoryString nameAssigner;
		DirectoryString partyName;

		public DirectoryString NameAssigner{
			get{
				return nameAssigner;
			}
		}
		public DirectoryString PartyName{
			get{
				return partyName;
			}
		}

		public EDIPartyName()
			:base(){
			nameAssigner = new DirectoryString();
			partyName = new DirectoryString();

			// Both names are implicitly tagged [0] and [1], but only nameAssigner is optional, so
			// partyName must be present.
			nameAssigner.SetImplicitTagged(AsnClass.Context_Specific,0);
			partyName.SetImplicitTagged(AsnClass.Context_Specific,1);
			
			nameAssigner.SetAsOptional();

			members.Add(nameAssigner);
			members.Add(partyName);
		}
	}

	public class Extension : AsnSequence{
		AsnOid extId;
		AsnBool critical;
		AsnOctetString extnValue;
		
		public AsnOid ExtId{
			get{
				return extId;
			}
		}
		public AsnBool Critical{
			get{
				return critical;
			}
		}
		public AsnOctetString ExtnValue{
			get{
				return extnValue;
			}
		}

		public Extension()
			:base(){
			extId=new AsnOid();
			// critical starts as false, so a new extension is non-critical unless it is set
			// otherwise.
			critical=new AsnBool(false);
			extnValue=new AsnOctetString();

			members.Add(extId);
			members.Add(critical);
			members.Add(extnValue);
		}
	}

	public class Extensions : AsnSequenceOf<Extension>{
		public Extensions():base(){
		}
		
		public Extension this[string oid]{
			get{
				// Walks the items by position and returns the first Extension whose ExtId value
				// compares equal to oid. If the OID is not in the list, every item is checked and
				// null is returned.
				for(int i=0;i<this.Count;i++){
					if(this[i].ExtId.Value.CompareTo(oid)==0){
						return this[i];
					}
				}
				return null;
			}
		}
	}

	public class GeneralName : AsnChoice{
		public GeneralName():base(){
		}

		#region accessors
		public GeneralNameType Type{
			get{
				return (GeneralNameType)type;
			}
		}
		#endregion

		#region virtual methods
		/// <summary>
		/// The context tag number of the incoming element picks the alternative. rfc822Name,
		/// dNSName and uniformResourceIdentifier all decode to AsnIA5String, so only Type tells
		/// them apart.
		/// </summary>
		protected override AsnType CreateExpectedAsnObject(AsnTag tmp){
			GeneralNameType nameType = (GeneralNameType)tmp.TagNumber;
			AsnType result=null;
			switch(nameType){
				case GeneralNameType.otherName: result=new OtherName(); break;
					
				case GeneralNameType.rfc822Name:
				case GeneralNameType.dNSName:
				case GeneralNameType.uniformResourceIdentifier: result=new AsnIA5String(); break;

				case GeneralNameType.x400Address: result=new AsnOpenType(); break;

				case GeneralNameType.directoryName: 			
					// directoryName is explicitly tagged and returns before the implicit tagging
					// below, because Name is a CHOICE in X.509 and has no single tag that an
					// implicit tag could replace.
					result=new Name();
					result.SetExplicitTagged(AsnClass.Context_Specific,tmp.TagNumber);
					return result;

				case GeneralNameType.ediPartyName: result=new EDIPartyName(); break;

				case GeneralNameType.iPAddress: result=new AsnOctetString(); break;

				case GeneralNameType.registeredID: result=new AsnOid(); break;

				// Unknown tag numbers throw AsnUnmatchException rather than returning null.
				default: throw new AsnUnmatchException("generalname: beklenmedik etiket");
			}
			
			result.SetImplicitTagged(AsnClass.Context_Specific,tmp.TagNumber);

			return result;
		}

		public override void SetValueAndType(AsnType asnValue,int type){
			// Each case checks the value's class against the requested alternative before anything
			// is stored, so a mismatch throws and leaves the current choice intact.
			switch((GeneralNameType)type){
				case GeneralNameType.otherName: if(!(asnValue is OtherName))throw new Exception("tip deger uyumsuzlugu"); break;
				case GeneralNameType.rfc822Name:
				case GeneralNameType.dNSName:
				case GeneralNameType.uniformResourceIdentifier: if(!(asnValue is AsnIA5String))throw new Exception("tip deger uyumsuzlugu"); break;
				case GeneralNameType.x400Address: if(!(asnValue is AsnOpenType))throw new Exception("tip deger uyumsuzlugu"); break;
				case GeneralNameType.directoryName: 
					
					if(!(asnValue is Name))throw new Exception("tip deger uyumsuzlugu");
	
					// This branch returns early, so it sets this.type itself.
					value=asnValue;
					value.SetExplicitTagged(AsnClass.Context_Specific,type);
					this.type=type;

					return;

				case GeneralNameType.ediPartyName: if(!(asnValue is EDIPartyName))throw new Exception("tip deger uyumsuzlugu"); break;
				case GeneralNameType.iPAddress: if(!(asnValue is AsnOctetString))throw new Exception("tip deger uyumsuzlugu"); break;
				case GeneralNameType.registeredID: if(!(asnValue is AsnOid))throw new Exception("tip deger uyumsuzlugu"); break;
				default: throw new AsnUnmatchException("generalname: beklenmedik etiket");
			}

			this.value=asnValue;
			// Every other alternative is implicitly tagged with the type number, matching what
			// CreateExpectedAsnObject builds for decoding.
			this.value.SetImplicitTagged(AsnClass.Context_Specific,type);
			this.type=type;
		}

		/// <summary>
		/// Records the decoded context tag number, which the Type property then casts to
		/// GeneralNameType.
		/// </summary>
		protected override void SetType(AsnTag tmp){
			this.type=tmp.TagNumber;
		}
		#endregion
	}

	public class GeneralNames : AsnSequenceOf<GeneralName>{
		public GeneralNames():base(){
		}
	}

	public class GeneralSubTree : AsnSequence{
		GeneralName baseName;
		BaseDistance minimum;
		BaseDistance maximum;

		public GeneralName BaseName{
			get{
				return baseName;
			}
		}
		public BaseDistance Minimum{
			get{
				return minimum;
			}
		}
		public BaseDistance Maximum{
			get{
				return maximum;
			}
		}

		public GeneralSubTree():base(){
			baseName=new GeneralName();
			// minimum starts at 0 and is not optional, while maximum starts with no value and is
			// optional; they use implicit context tags [0] and [1].
			minimum=new BaseDistance(0);
			maximum=new BaseDistance();

			minimum.SetImplicitTagged(AsnClass.Context_Specific,0);
			maximum.SetImplicitTagged(AsnClass.Context_Specific,1);

			maximum.SetAsOptional();

			members.Add(baseName);
			members.Add(minimum);
			members.Add(maximum);
		}
	}

	public class GeneralSubTrees : AsnSequenceOf<GeneralSubTree>{
		public GeneralSubTrees():base(){
		}
	}

	public class KeyPurposeId : AsnOid{
		public KeyPurposeId():base(){
		}
	}

	public class OtherName : AsnSequence{
		AsnOid typeId;
		/// <summary>
		/// value is an open type under explicit [0], so the content that follows typeId is held as
		/// an open type.
		/// </summary>
		AsnOpenType value;

		public AsnOid TypeId{
			get{
				return typeId;
			}
		}
		public AsnOpenType Value{
			get{
				return value;
			}
		}
		public OtherName():base(){
			typeId=new AsnOid();
			value=new AsnOpenType();

			value.SetExplicitTagged(AsnClass.Context_Specific,0);

			members.Add(typeId);
			members.Add(value);
		}
	}

	public class SubjectPublicKeyInfo : AsnSequence{
		AlgorithmIdentifier algorithm;
		AsnBitString subjectPublicKey;

		public AlgorithmIdentifier Algorithm{
			get{
				return algorithm;
			}
		}
		public AsnBitString SubjectPublicKey{
			get{
				return subjectPublicKey;
			}
		}

		public SubjectPublicKeyInfo():base(){
			algorithm=new AlgorithmIdentifier();
			subjectPublicKey=new AsnBitString();

			members.Add(algorithm);
			members.Add(subjectPublicKey);
		}
	}

	/// <summary>
	/// Unique ids are plain bit strings; TBSCertificate adds their [1] and [2] tags.
	/// </summary>
	public class UniqueIdentifier : AsnBitString{
		public UniqueIdentifier():base(){
		}
	}

	public class Validity : AsnSequence{
		Time notBefore;
		Time notAfter;

		public Time NotBefore{
			get{
				return notBefore;
			}
		}
		public Time NotAfter{
			get{
				return notAfter;
			}
		}

		public Validity():base(){
			// Creation order does not matter here; notBefore is added to members first, so it
			// precedes notAfter in the SEQUENCE.
			notAfter=new Time();
			notBefore=new Time();
			members.Add(notBefore);
			members.Add(notAfter);
		}
	}
}
