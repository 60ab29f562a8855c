/*
 * Pairs a field type OID with parameters of any type kept as raw bytes, in that member order.
 * Unlike AlgorithmIdentifier, the parameters here are not marked optional.
 */
namespace BelmeTo.X9
{
    /// <summary>
    /// Implementation of FieldID of X9.62-2005
    /// </summary>
    public class FieldID : AsnSequence
    {
        private AsnOid fieldType = new AsnOid();
        private AsnOpenType parameters = new AsnOpenType();

        public AsnOid FieldType
        {
            get
            {
                return fieldType;
            }
        }

        public AsnOpenType Parameters
        {
            get
            {
                return parameters;
            }
        }

        public FieldID()
        {
            members.Add(fieldType);
            members.Add(parameters);
        }
    }
}
