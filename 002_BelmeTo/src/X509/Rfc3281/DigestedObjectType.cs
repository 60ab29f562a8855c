namespace BelmeTo.X509.Rfc3281 {
    using System;
    using BelmeTo;
    using BelmeTo.Exceptions;
    
    
    /// <remarks/>
    public class DigestedObjectType : AsnEnumaration {
        
        private DigestedObjectTypeFlags type;
        
        /// <summary>
        /// The setter keeps the enum field and the stored integer in step.
        /// </summary>
        public DigestedObjectTypeFlags Type {
            get {
                return type;
            }
            set {
                type = value;
                this.Value = ((int)(value));
            }
        }
        
        /// <summary>
        /// AsnEnumaration sınıfı içinde tam sayı olarak (integer değişkeninde) tutulan
        /// tip tanımlamasını, type değişkenine aktarmaktadır. Tipi okuyan ya
        /// da tanımlayan standart fonksiyonlar tipi yansıtmak için type değişkenini kullanmaktadır.
        /// </summary>
        protected override void doEnumaration() {
            // Casting an int to an enum does not check its range, so the catch below only covers a
            // missing Value.
            try {
                type = ((DigestedObjectTypeFlags)(this.Value));
            }
            catch (Exception) {
                throw new Exception("Out of range: DigestedObjectType code enumeration.");
            }
        }
        
        protected override int getEnumaration() {
            // Throws when no integer has been decoded or set yet.
            if (integer.HasValue) {
                return ((int)(type));
            }
            else {
                throw new AsnUninitializedException();
            }
        }
        
        public DigestedObjectType() {
        }
    }
}
