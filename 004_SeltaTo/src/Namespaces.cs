// Başka dosyaların using satırlarında adı geçen, içinde kullanılan bir tip olmayan ad alanları.
namespace SeltaTo.CardusNative { }
namespace Welvirex.CardUs { }
namespace Welvirex.CryptoHW.SlibWrapper { }
