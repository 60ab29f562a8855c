using System;
using SeltaTo.Flags;

namespace SeltaTo.Exceptions {
    /// <summary>
    /// Kapı işlevlerinden dönen hata kodlarını taşıyan temel hata sınıfı.
    /// </summary>
    public class CardusException : Exception {
        private CKR returnCode;

        /// <summary>
        /// Kapı işlevinden dönen değer; mesajla oluşturulan hatalarda FUNCTION_FAILED.
        /// </summary>
        public CKR ReturnCode {
            get { return returnCode; }
        }

        public CardusException(CKR returnCode)
            : base("Kapi islevi hatasi: CKR_" + returnCode + " (0x" + ((uint)returnCode).ToString("X8") + ")") {
            this.returnCode = returnCode;
        }

        public CardusException(string message) : base(message) {
            this.returnCode = CKR.FUNCTION_FAILED;
        }
    }
}
