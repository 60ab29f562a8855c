using BelmeTo.Exceptions;
namespace BelmeTo
{
    /// <summary>
    /// <para>This class represents the boolean type of ASN.1,and provides basic operations such as encode and decode a value as a series of blocks.</para>
    /// </summary>
	public class AsnBool : AsnType{
		private bool? val;	// '?' used to indicate whether an AsnBool is constructed by instance constructor. After that ,it has value ,either true or false.
		private bool? def;
        /// <summary>
		/// <para>An boolean value ,either <c>True </c> or <c>False </c>.</para>
		/// </summary>
		public AsnBool(bool? b){
			this.tag = new AsnTag(AsnClass.Universal, AsnStructure.Primitive, 1);
			val = b;
			def = b;
			this.hasDefault = true;
		}
		/// <summary>
		/// <para>Construct an instance of <c>AsnBool</c>.No value can be set to the object for it will ask for.</para>
		/// </summary>
		/// <returns>
		/// None
		/// </returns>
        public AsnBool() : this(null)
		{
			this.hasDefault = false;
		}
		internal override bool AtDefault (){
            // Without a default nothing is at default; otherwise the nullable values are compared.
            if (!def.HasValue)
                return false;
            if(val==def && val.HasValue==def.HasValue){
                return true;
            }
            else{
                return false;
            }
        }
        /// <summary>
        /// <para>Set or get a boolean to the instance of AsnBool.</para>
        /// </summary>
        /// <value>
        /// An input boolean value,which is either <c>True </c> or <c>False </c>.
        /// </value>
        public bool Value {
			get{
				if (!val.HasValue && this.AtDefault())
					return def.Value;
				// Reading an unset value throws InvalidOperationException from the nullable.
				return val.Value;
			}
			set{
				val = value;
			}
		}
        /// <summary>
        /// <para>Encode the AsnBool value according to the encoding rule of ASN.1.</para>
        /// </summary>
        /// <returns>
        /// the encoded data.It's either <c>{ 01 01 00 } </c> or <c>{ 01 01 ff }</c>.
        /// </returns>
        public override byte[] Encode () {
						if (!val.HasValue)
								throw new AsnUninitializedException ();
						// A value equal to its default throws AsnDefaultValueException; BerEncode
						// has no such check.
						if (this.AtDefault ())
								throw new AsnDefaultValueException ();
						byte[] ret = new byte[1];
						if (val.Value)
								ret [0] = (byte)0xff;
						else
								ret [0] = (byte)0x00;
						return combineEncodings (ret);
				}
        internal override void Decode (Asn1Stream str)
        {
            this.prepareToDecode(str);
            // Any nonzero content byte decodes as true, not only FF.
            if (str.ReadByte() == 0) {
                val = false;
                return;
            }
            val = true;
        }
		public override byte[] BerEncode(){
			byte[] ret = new byte[1];
			if (Value)
				ret [0] = (byte)0xff;
			else
				ret [0] = (byte)0x00;
			return combineEncodings (ret);
		}
    }
}
