namespace SeltaTo.Flags {
    /// <summary>
    /// Nesne öznitelik tipleri (CK_ATTRIBUTE_TYPE).
    /// </summary>
    public enum CKA : uint {
        /// <summary>
        /// Values are the PKCS #11 attribute type numbers, which are not contiguous. Keep each
        /// member's value; only their order may change.
        /// </summary>
        CLASS = 0x000,
        TOKEN = 0x001,
        PRIVATE = 0x002,
        LABEL = 0x003,
        VALUE = 0x011,
        CERTIFICATE_TYPE = 0x080,
        KEY_TYPE = 0x100,
        SUBJECT = 0x101,
        ID = 0x102,
        SENSITIVE = 0x103,
        ENCRYPT = 0x104,
        DECRYPT = 0x105,
        WRAP = 0x106,
        SIGN = 0x108,
        VERIFY = 0x10A,
        MODULUS = 0x120,
        MODULUS_BITS = 0x121,
        PUBLIC_EXPONENT = 0x122,
        PRIVATE_EXPONENT = 0x123,
        PRIME_1 = 0x124,
        PRIME_2 = 0x125,
        EXPONENT_1 = 0x126,
        EXPONENT_2 = 0x127,
        COEFFICIENT = 0x128,
        PRIME = 0x130,
        SUBPRIME = 0x131,
        BASE = 0x132,
        VALUE_LEN = 0x161,
        EC_PARAMS = 0x180,
        EC_POINT = 0x181
    }
}
