/*
 * Builds signature verifiers for RSA PKCS#1, RSA-PSS, ECDSA and DSA from a public key info, a
 * signature algorithm identifier and a digest identifier. Each Create method checks the key
 * algorithm OID and the signature algorithm OID first. It then checks that the digest implied by
 * the signature agrees with the declared digest. Finally it decodes the key material into
 * BigInteger or curve parameters and calls Init on a new verifier. Digests come from the caller's
 * IDigestFactory, so that factory decides which hash OIDs can be served.
 */
using System;
using ZalneRio;
using Welvirex.Math;
using Org.BouncyCastle.Math;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;
using BelmeTo.Pkcs1;
using BelmeTo.X9;
using ZalveRia.Parameters;
namespace ZalveRia
{
	internal class VerifyFactory
	{
		/// <summary>
		/// The key OID is checked before the signature OID, so a pair where both are wrong fails
		/// with the key message. The digest passed to Init is built from the whole
		/// DigestAlgorithmIdentifier, not only from its OID string as in the PSS path.
		/// </summary>
		internal static IVerifySignature CreateRsaVerifier(SubjectPublicKeyInfo spki,
		                                                   SignatureAlgorithmIdentifier signatureAlgoritm,
		                                                   DigestAlgorithmIdentifier digestAlgorithm,
														   IDigestFactory DigestFactory)
        {
			if(spki.Algorithm.Algorithm.Value!="1.2.840.113549.1.1.1")
			{
				throw new Exception("algoritma imza uyumsuzluğu");
			}
			if(!Utils.IsRsaPkcs1(signatureAlgoritm.Algorithm.Value))
			{
				throw new Exception("beklenmedik imza algoritmasi");
			}
			var keyPara=GetRsaKeyParams(spki);
			RsaVerifier verifier=new RsaVerifier();
			verifier.Init(keyPara,DigestFactory.GetInstance(new DigestParameters(digestAlgorithm)));
			return verifier;
		}
		/// <summary>
		/// Decodes the RSA public key from the raw BIT STRING bytes. The sign argument 1 makes each
		/// byte array an unsigned big-endian magnitude, so a modulus whose first byte is 0x80 reads
		/// as 128 in that position instead of making the number negative.
		/// </summary>
		static RsaKeyParameters GetRsaKeyParams(SubjectPublicKeyInfo spki)
		{
			var RsaPubkeyInfo=new RsaPublicKey();
			RsaPubkeyInfo.Decode(spki.SubjectPublicKey.OctetString);
			return new RsaKeyParameters(new BigInteger(1,RsaPubkeyInfo.Modulus.OctetString),new BigInteger(1,RsaPubkeyInfo.PublicExponent.OctetString));
		}
		/// <summary>
		/// Two key OIDs are accepted: rsaEncryption and the PSS key OID. In every accepted branch
		/// the PSS parameters are taken from the signature algorithm. The key's own parameters,
		/// when present, only have to be compatible with them.
		/// </summary>
		internal static IVerifySignature CreatePssVerifier(SubjectPublicKeyInfo spki,
		                                                   SignatureAlgorithmIdentifier signatureAlgoritm,
		                                                   DigestAlgorithmIdentifier digestAlgorithm,
														   IDigestFactory DigestFactory)
		{
			if(!Utils.IsRsaPss(signatureAlgoritm.Algorithm.Value))
			{
				throw new Exception("beklenmedik imza algoritmasi");
			}
			
			switch(spki.Algorithm.Algorithm.Value)
			{
				case "1.2.840.113549.1.1.1":
					break;
				case "1.2.840.113549.1.1.10":
					break;
				default:
					throw new Exception("algoritma imza uyumsuzluğu");
			}
			var keyPara=GetRsaKeyParams(spki);
			RsaPssParameters PssPara=null;
			
			if(spki.Algorithm.Algorithm.Value=="1.2.840.113549.1.1.1") //eğer public key oid si rsaEncryption ise algoritma parametreleri imza parametrelerinin aynisi olmalidir
            {
                PssPara=GetPssPara(keyPara,signatureAlgoritm.Parameters,DigestFactory);//de facto stabdart parametre bu yonde oldugundan boyle bir gelisme olumsuzluk arzetmez
            }
			else
			{
				
				if(spki.Algorithm.Parameters.RawData==null)//eğer pss oid sahip public key yok ise imzadaki parametrelerden anahtar yimi icin gerekli parametreler sağlanacaktır
				{
					PssPara=GetPssPara(keyPara,signatureAlgoritm.Parameters,DigestFactory);
				}
				else if(comparePssParams(signatureAlgoritm.Parameters,spki.Algorithm.Parameters))//eğer imza parametreleri ile publicKey algoritma parametreleri degerce esitse imza parametreleri kullaniacaktir
				{
					PssPara=GetPssPara(keyPara,signatureAlgoritm.Parameters,DigestFactory);
				}
				else
				{
					throw new Exception("imza algoritma parametreleri açık anahtardakiler ile uyumlu değil");
				}
			}
			
			// The hash named inside the PSS parameters must equal the separately declared digest.
			// Without this check, the verifier could hash with one algorithm while the caller
			// declared another.
			if(PssPara.HashOid!=digestAlgorithm.Algorithm.Value)
			{
				throw new Exception("parametrelerdeki ozet algoritması tanımlanan ozet algoritmasından farklı");
			}
            PssVerifier verifier=new PssVerifier();
			// The digest here is created from the OID string alone, and it matches PssPara.HashOid
			// because of the check above.
			verifier.Init(PssPara,DigestFactory.GetInstance(new DigestParameters(digestAlgorithm.Algorithm.Value)));
			return verifier;
		}
		
		
		/// <summary>
		/// Re-encodes the open type and decodes it as RSASSA-PSS parameters. The mask generation
		/// parameters are decoded as a hash algorithm identifier, and a separate digest for that
		/// hash is fetched from the factory. Because of this, the mask generation function may use
		/// a different hash than the message digest.
		/// </summary>
		static RsaPssParameters GetPssPara(RsaKeyParameters keyPara,AsnOpenType parameters,IDigestFactory digFac)
		{
			var RsaPssParams=new RsaSsaPssParams();
			RsaPssParams.Decode(parameters.Encode());
			var MgfParams=new HashAlgorithm();
			MgfParams.Decode(RsaPssParams.MaskGenAlgorithm.Parameters.Encode());
			
			var DigesParams=new MgfParams(RsaPssParams.MaskGenAlgorithm.Algorithm.Value,digFac.GetInstance(new DigestParameters(MgfParams.Algorithm.Value)));
			return new RsaPssParameters(keyPara,RsaPssParams.HashAlgorithm.Algorithm.Value,DigesParams,RsaPssParams.SaltLength.Value,RsaPssParams.TrailerField.Value);
		}
		
		/// <summary>
		/// The hash and mask generation algorithms are compared by their encoded bytes, and the
		/// trailer field is compared by value. The salt length may grow but not shrink: with a key
		/// salt length of 20, a signature value of 32 returns true and 16 returns false.
		/// </summary>
		static bool comparePssParams(AsnOpenType signatureParams,AsnOpenType pkParams)
		{
			var signatureRsaSsaPssParams=new RsaSsaPssParams();
			var pkRsaSsaPssParams=new RsaSsaPssParams();
			signatureRsaSsaPssParams.Decode(signatureParams.Encode());
			pkRsaSsaPssParams.Decode(pkParams.Encode());
			if(!Utils.isEqual(signatureRsaSsaPssParams.HashAlgorithm.Encode(),pkRsaSsaPssParams.HashAlgorithm.Encode()))
			{
				return false;
			}
			if(!Utils.isEqual(signatureRsaSsaPssParams.MaskGenAlgorithm.Encode(),pkRsaSsaPssParams.MaskGenAlgorithm.Encode()))
			{
				return false;
			}
			if(signatureRsaSsaPssParams.TrailerField.Value!=pkRsaSsaPssParams.TrailerField.Value)
			{
				return false;
			}
			if(signatureRsaSsaPssParams.SaltLength.Value<pkRsaSsaPssParams.SaltLength.Value)
			{
				return false;
			}
			return true;
		}

		
		
		
		internal static IVerifySignature CreateEcDsaVerifier(SubjectPublicKeyInfo spki,
		                                                     SignatureAlgorithmIdentifier signatureAlgoritm,
		                                                     DigestAlgorithmIdentifier digestAlgorithm,
															IDigestFactory DigestFactory)
		{
			// Only the EC public key OID is accepted here.
			if(spki.Algorithm.Algorithm.Value!="1.2.840.10045.2.1")
			{
				throw new Exception("beklenmedik anahtar algoritmasi");
			}
			IDigest signDigest=null;
			// Each supported signature OID maps to one fixed digest OID. An unlisted OID throws,
			// and the OID is included in the message.
			switch(signatureAlgoritm.Algorithm.Value)
			{
				case "1.2.840.10045.4.1":
					signDigest=DigestFactory.GetInstance(new DigestParameters("1.3.14.3.2.26"));
					break;
				case "1.2.840.10045.4.3.1":
					signDigest=DigestFactory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.4"));
					break;
					
				case "1.2.840.10045.4.3.2":
					signDigest=DigestFactory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.1"));
					break;
				case "1.2.840.10045.4.3.3":
					signDigest=DigestFactory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.2"));
					break;
				case "1.2.840.10045.4.3.4":
					signDigest=DigestFactory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.3"));
					break;
				default:
					throw new Exception("desteklenmeyen imza oid degeri :"+signatureAlgoritm.Algorithm.Value);
			}
			// Compares the OID of the digest the factory returned with the declared one. A
			// signature OID that implies one hash therefore cannot be paired with a different
			// declared hash.
			if(signDigest.Algorithm.Algorithm.Value!=digestAlgorithm.Algorithm.Value)
			{
				throw new Exception("Ozet algoritması imza algoritmasinda yer alan ozet algoritması ile uyumsuz");
			}
			var param=new ECParameters();
			param.Decode(spki.Algorithm.Parameters.Encode());
			// Explicit or implicit curve parameters are rejected; only a curve OID is usable.
			if(param.Type!=ECParametersType.NamedCurve)
			{
				throw new Exception("Sadece Named Curve destekleniyor");
			}
			var curveoid=(AsnOid)param.Value;
			// The X9.62 table is searched first, and the SEC table only when that lookup returns
			// null.
			var curvepara=X962NamedCurves.GetByOid(curveoid.Value);
			if(curvepara==null)
			{
				curvepara=SecNamedCurves.GetByOid(curveoid.Value);
			}
			if(curvepara==null)
			{
				throw new Exception("desteklenmeyen NamedCurve");
			}
			var asnpub=new ECPoint();
			asnpub.Octet=spki.SubjectPublicKey.OctetString;
			var ecDomain=new ECDomainParameters(curvepara.Curve,curvepara.G,curvepara.N,curvepara.H,curvepara.GetSeed());
			
			// DecodePoint parses the BIT STRING bytes as an encoded point on the curve that was
			// looked up.
			ECPublicKeyParameters  pk=new ECPublicKeyParameters(curvepara.Curve.DecodePoint(asnpub.Octet),ecDomain);
			var verifier=new ZalveRia.EcDsaVerifier();
			verifier.Init(pk,signDigest);
			return verifier;

		}
		
		internal static IVerifySignature CreateDsaVerifier(SubjectPublicKeyInfo spki,
		                                                   SignatureAlgorithmIdentifier signatureAlgoritm,
		                                                   DigestAlgorithmIdentifier digestAlgorithm,
														   IDigestFactory DigestFactory)
		{
			// Only the DSA key OID is accepted; the signature OID is mapped to a digest the same
			// way as for ECDSA.
			if(spki.Algorithm.Algorithm.Value!="1.2.840.10040.4.1")
			{
				throw new Exception("beklenmedik anahtar algoritmasi");
			}
			var sig=signatureAlgoritm.Algorithm.Value;
			IDigest signDigest=null;
			switch(sig)
			{
				case "1.2.840.10040.4.3":
					signDigest=DigestFactory.GetInstance(new DigestParameters("1.3.14.3.2.26"));
					break;
				case "2.16.840.1.101.3.4.3.1":
					signDigest=DigestFactory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.4"));
					break;
				case "2.16.840.1.101.3.4.3.2":
					signDigest=DigestFactory.GetInstance(new DigestParameters("2.16.840.1.101.3.4.2.1"));
					break;
				default:
					throw new Exception("desteklenmeyen imza oid degeri :"+sig);
			}
			if(signDigest.Algorithm.Algorithm.Value!=digestAlgorithm.Algorithm.Value)
			{
				throw new Exception("Ozet algoritması imza algoritmasinda yer alan ozet algoritması ile uyumsuz");
			}
			// Domain parameters are always read from the key. If the signature algorithm also
			// carries parameters, their encoding must match byte for byte. When its RawData is
			// null, the check is skipped.
			var pkdomains=spki.Algorithm.Parameters.Encode();
			if(signatureAlgoritm.Parameters.RawData!=null)
			{
				if(!Utils.isEqual(pkdomains,signatureAlgoritm.Parameters.Encode()))
				{
					throw new Exception("anahtarda yer alan parametreler ile imza algoritmasinda yer alan parametreler farkli");
				}
			}
			var dss=new DssParms();
			dss.Decode(pkdomains);
			
			var public_key=new DsaPublicKey();
			public_key.Decode(spki.SubjectPublicKey.OctetString);
			
			// P, Q and G, and the public value below, are read as unsigned big-endian integers, so
			// high leading bits do not produce negative values.
			var domParam=new DssParameters(new BigInteger(1,dss.P.OctetString),
			                               new BigInteger(1,dss.Q.OctetString),
			                               new BigInteger(1,dss.G.OctetString));
			var pk=new DsaPublicKeyParameters(new BigInteger(1,public_key.OctetString),domParam);
			var verifier=new ZalveRia.DsaVerifier();
			verifier.Init(pk,signDigest);
			
			return verifier;
		}
	}
}
