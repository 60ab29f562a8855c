/*
 * TextReader over bytes that normalises line ends in the single-character Read: a lone '\r',
 * "\r\n", or '\r' followed by 0x85 each become one '\n'. A '\r' at the end of input also yields
 * '\n'. Only this Read overload is overridden.
 */
using System.IO;

namespace tr.com.welvirex.eimza.api.araclar
{
	public class XmlOkuyucu : TextReader
	{
		private readonly StreamReader sr;
		
		public XmlOkuyucu (byte[] buffer) : this (new MemoryStream(buffer))
		{
		}
		
		public XmlOkuyucu (MemoryStream ms)
		{
			sr = new StreamReader(ms);
		}
		
		public override int Read()
		{
			int c = sr.Read();
			if (c == '\r')
			{
				int e = sr.Peek();
				if (e == '\n' || e == 0x85) {
					sr.Read();
				}
				return '\n';
			}
			return c;
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
				sr.Dispose();
		}
	}
}
