/*
 * Describes a security object as a sequence of a version, a digest algorithm identifier and a
 * sequence of DataGroupHash entries. All three members are created in the constructor, none is
 * optional, and they are registered in that order.
 */
using System;
using BelmeTo;
using BelmeTo.CMS;
using BelmeTo.X509;

namespace BelmeTo.ICAO
{
    public class LDSSecurityObject : AsnSequence
    {
        private LDSSecurityObjectVersion version;

        public LDSSecurityObjectVersion Version
        {
            get { return version; }
        }
        private DigestAlgorithmIdentifier hashAlgorithm;

        public DigestAlgorithmIdentifier HashAlgorithm
        {
            get { return hashAlgorithm; }
        }
        private AsnSequenceOf<DataGroupHash> dataGroupHashValues;

        public AsnSequenceOf<DataGroupHash> DataGroupHashValues
        {
            get { return dataGroupHashValues; }
        }

        public LDSSecurityObject():base()
        {
            this.version = new LDSSecurityObjectVersion();
            this.hashAlgorithm = new DigestAlgorithmIdentifier();
            this.dataGroupHashValues = new AsnSequenceOf<DataGroupHash>();

            this.members.Add(version);
            this.members.Add(hashAlgorithm);
            this.members.Add(dataGroupHashValues);
        }
    }
}
