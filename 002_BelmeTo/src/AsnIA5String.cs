using System.Text;
using BelmeTo.Exceptions;
namespace BelmeTo
{
    /// <summary>
    /// <para>Represents an IA5 string, a variable with in a maximum range.Is used to encode IA5 ASCII characters.</para>
    /// </summary>
	public class AsnIA5String : AsnString
    {
        public AsnIA5String()
        {
            tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 22);
            val = null;
            hasDefault = false;
        }
        protected override string getString(byte[] data) {
            // Encoding.ASCII turns bytes above 127 into '?', and GetBytes does the same for
            // non-ASCII characters.
            return Encoding.ASCII.GetString(data);
        }
        protected override byte[] getBytes(string s) {
            return Encoding.ASCII.GetBytes(s);
        }
        public static bool IsIA5String(string str)
        {
            // A null string throws here.
            foreach (char r in str)
            {
                if (r > 127)
                    return false;
            }

            return true;
        }
    }
}
