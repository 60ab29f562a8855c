/*
 * Holds RSASSA-PSS parameters: hash algorithm, mask generation algorithm, salt length and trailer
 * field, explicitly tagged [0] to [3], each with a default. The constructor builds the defaults
 * from template objects first and then creates the members from those templates.
 */
namespace BelmeTo.Pkcs1
{
    public class RsaSsaPssParams : AsnSequence
    {
        private HashAlgorithm hashAlgorithm;

        public HashAlgorithm HashAlgorithm
        {
            get { return hashAlgorithm; }
        }
        private MaskGenAlgorithm maskGenAlgorithm;

        public MaskGenAlgorithm MaskGenAlgorithm
        {
            get { return maskGenAlgorithm; }
        }
        private AsnInteger saltLength;

        public AsnInteger SaltLength
        {
            get { return saltLength; }
        }
        private TrailerField trailerField;

        public TrailerField TrailerField
        {
            get { return trailerField; }
        }

        public RsaSsaPssParams()
            : base()
        {
            // These locals shadow the fields of the same name and serve only as templates for the
            // defaults below.
            var maskGenAlgorithm = new MaskGenAlgorithm();
            maskGenAlgorithm.Algorithm.Value = "1.2.840.113549.1.1.8";

            var hashAlgorithm = new HashAlgorithm();
            hashAlgorithm.Algorithm.Value = "1.3.14.3.2.26";

            // The mask generation parameters are filled by decoding the hash identifier's
            // encoding, so the hash OID has to be set before this call.
            maskGenAlgorithm.Parameters.Decode(hashAlgorithm.Encode());

            this.hashAlgorithm = new HashAlgorithm(hashAlgorithm);
            this.maskGenAlgorithm = new MaskGenAlgorithm(maskGenAlgorithm);
            // Defaults: a salt length of 20 and a trailer field of TrailerFieldBC, which is 1.
            this.saltLength = new AsnInteger(20);
            this.trailerField = new TrailerField(TrailerField.TrailerFieldBC);
            this.hashAlgorithm.SetExplicitTagged(BelmeTo.AsnClass.Context_Specific, 0);
            this.maskGenAlgorithm.SetExplicitTagged(BelmeTo.AsnClass.Context_Specific, 1);
            this.saltLength.SetExplicitTagged(BelmeTo.AsnClass.Context_Specific, 2);
            this.trailerField.SetExplicitTagged(BelmeTo.AsnClass.Context_Specific, 3);

            this.members.Add(this.hashAlgorithm);
            this.members.Add(this.maskGenAlgorithm);
            this.members.Add(saltLength);
            this.members.Add(trailerField);
        }


    }
}
