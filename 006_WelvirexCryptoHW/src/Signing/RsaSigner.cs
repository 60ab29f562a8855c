/*
 * Creates PKCS#1 v1.5 RSA signatures with the device private key matching the signing
 * certificate's modulus and exponent. Sign hashes the data itself, while EncryptHash takes a hash
 * that is already computed. Both wrap the hash in a DigestInfo labelled with the digest algorithm,
 * then let the device add the padding and apply the key.
 */
using System.Security.Cryptography;

using Welvirex.CryptoHW;
using ZalneRio;
using BelmeTo;
using BelmeTo.X509;
using BelmeTo.CMS;
using BelmeTo.Pkcs1;
using SeltaTo;
using SeltaTo.Flags;
using SeltaTo.DataTypes;
using Welvirex.Math;

namespace Welvirex.CryptoHW.Signing
{
	public class RsaSigner : DeviceSigner
	{
        public override SignatureAlgorithmIdentifier Algorithm
        {
            get
            {
                SignatureAlgorithmIdentifier signatureAlgorithm = new SignatureAlgorithmIdentifier();
                signatureAlgorithm.Algorithm.Value = "1.2.840.113549.1.1.1";

                SignatureAlgorithmIdentifier combinedEncryptionAlgorithm = new SignatureAlgorithmIdentifier();
                // The rsaEncryption identifier is combined with the digest identifier to get the
                // matching hash-with-RSA signature identifier.
                combinedEncryptionAlgorithm.Algorithm.Value = SignatureAlgorithmUtil.ToSignature(signatureAlgorithm, Digest.Algorithm).Algorithm.Value;
                
                return combinedEncryptionAlgorithm;
            }
        }

		public RsaSigner(
			Device device) : base (device)
		{			
		}

		public RsaSigner(
			Device device, 
			CertificateInfo signingCertificate) : base (device, signingCertificate)
		{				
		}

        public override byte[] Sign(byte[] dataToBeSigned)
        {
            Certificate certificate = SigningCertificate.ToAsnCertificate();

            RsaPublicKey rsaValues = new RsaPublicKey();
            rsaValues.Decode(certificate.TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);

            //Kapali anahtari olusturalim
            uint privateKeyIndex;
            privateKeyIndex = CapiHelper.GetRsaPrivateKey(device.capi, device.hSession, rsaValues.Modulus.OctetString, rsaValues.PublicExponent.OctetString);

            // RSA_PKCS adds PKCS#1 v1.5 block-type-1 padding on the device, so the input must be
            // the DER DigestInfo, not the bare hash.
            Mechanism rawRsaMec = new Mechanism(CKM.RSA_PKCS);
            byte[] dataToBeEncrypted = computeHashToBeEcrypted(dataToBeSigned);
            // The DigestInfo names the algorithm by the digest identifier, so the hash must come
            // from that same digest.
            dataToBeEncrypted = Formatter.GetDigestInfo(dataToBeEncrypted, Digest.Algorithm.Algorithm.Value);

            device.capi.SignInit(device.hSession, rawRsaMec, privateKeyIndex);

            return device.capi.Sign(device.hSession, dataToBeEncrypted);
        }

        /// <summary>
        /// The caller supplies a hash made with Digest's algorithm; it is labelled with that
        /// identifier and not recomputed.
        /// </summary>
        public byte[] EncryptHash(byte[] hash)
        {
            Certificate certificate = SigningCertificate.ToAsnCertificate();

            RsaPublicKey rsaValues = new RsaPublicKey();
            rsaValues.Decode(certificate.TbsCertificate.SubjectPublicKeyInfo.SubjectPublicKey.OctetString);

            //Kapali anahtari olusturalim
            uint privateKeyIndex;
            // Uses the same key lookup as Sign, from the certificate's modulus and public
            // exponent.
            privateKeyIndex = CapiHelper.GetRsaPrivateKey(device.capi, device.hSession, rsaValues.Modulus.OctetString, rsaValues.PublicExponent.OctetString);


            Mechanism rawRsaMec = new Mechanism(CKM.RSA_PKCS);
            hash = Formatter.GetDigestInfo(hash, Digest.Algorithm.Algorithm.Value);

            device.capi.SignInit(device.hSession, rawRsaMec, privateKeyIndex);

            return device.capi.Sign(device.hSession, hash);
        }
    }
}
