/*
 * Describes an explicitly given elliptic curve domain: a version, the field, the curve
 * coefficients, the base point, the order and an optional cofactor, added to members in that
 * order. Each getter returns the live member object, so a caller fills the domain by setting
 * values on those objects.
 */
using System;
using BelmeTo.X9;
using BelmeTo.Pkcs1;
using BelmeTo.X509;

namespace BelmeTo.X9
{
    /// <summary>
    /// Specified EC Domains shall be represented by Parameters conforming to Ecdomain-Parameters.
    /// Explicitly excluded in ANSX9.62.
    /// </summary>
    public class SpecifiedCurve : AsnSequence
    {
        private AsnVersion version = new AsnVersion();
        private FieldID fieldId = new FieldID();
        private Curve curve = new Curve();
        private ECPoint base_ = new ECPoint();
        private AsnInteger order = new AsnInteger();
        private AsnInteger cofactor = new AsnInteger();
        private HashAlgorithm hash = new HashAlgorithm();


        public AsnVersion Version
        {
            get
            {
                return version;
            }
        }

        public FieldID FieldId
        {
            get
            {
                return fieldId;
            }
        }

        public Curve Curve
        {
            get
            {
                return curve;
            }
        }

        public ECPoint Base
        {
            get
            {
                return base_;
            }
        }

        public AsnInteger Order
        {
            get
            {
                return order;
            }
        }

        public AsnInteger Cofactor
        {
            get
            {
                return cofactor;
            }
        }

        public HashAlgorithm Hash
        {
            get
            {
                return hash;
            }
        }

        public SpecifiedCurve()
        {
            hash.SetAsOptional();
            cofactor.SetAsOptional();

            // The members are added in the order the domain lists them; changing this order
            // changes how an encoding lines up with the fields.
            members.Add(version);
            members.Add(fieldId);
            members.Add(curve);
            members.Add(base_);
            members.Add(order);
            members.Add(cofactor);
        }
    }
}
