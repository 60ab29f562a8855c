/*
 * Holds an attribute OID in members[0] and its value in members[1], starting with an empty open
 * type as the value.
 */
using BelmeTo.Exceptions;

namespace BelmeTo
{
    /// <summary>
    /// Defines an attribute type and value pair
    /// which forms a relative distinguished name
    /// in X.500 directory systems.
    /// </summary>
    public class AttributeTypeAndValue : AsnSequence
    {
        private AttributeType attributeType;

        public AttributeType AttributeType
        {
            get { return attributeType; }
        }

        public AsnType AttributeValue
        {
            get
            {
                // A single member means the value was cleared: setting null removes slot 1, so the
                // getter then returns null.
                if (members.Count == 1)
                    return null;

                return members[1];
            }
            set
            {
                if (members.Count == 1)
                {
                    if (value != null)
                        members.Add(value);
                }
                else
                {
                    // Slot 1 is removed before appending, so the new value always sits second,
                    // right after the type.
                    members.RemoveAt(1);
                    if (value != null)
                        members.Add(value);
                }

            }
        }

        public AttributeTypeAndValue()
        {
            attributeType = new AttributeType();
            members.Add(attributeType);
            members.Add(new AsnOpenType());

        }
    }
}
