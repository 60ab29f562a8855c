// TokenObjectManager'ın using satırındaki ad alanı; içinden kullanılan bir tip yok.
namespace Welvirex.Math.Encoders
{
}
