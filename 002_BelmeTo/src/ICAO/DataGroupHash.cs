/*
 * Pairs a DataGroupNumber with the hash of that data group as an octet string; both are created in
 * the constructor, neither is optional, and the number is registered first.
 */
using BelmeTo.CMS;

namespace BelmeTo.ICAO
{
    public class DataGroupHash : AsnSequence
    {
        private DataGroupNumber dataGroupNumber;

        public DataGroupNumber DataGroupNumber
        {
            get { return dataGroupNumber; }
        }
        private AsnOctetString dataGroupHashValue;

        public AsnOctetString DataGroupHashValue
        {
            get { return dataGroupHashValue; }
        }

        public DataGroupHash():base()
        {
            this.dataGroupNumber = new DataGroupNumber();
            this.dataGroupHashValue = new AsnOctetString();

            this.members.Add(dataGroupNumber);
            this.members.Add(dataGroupHashValue);
        }
    }
}
