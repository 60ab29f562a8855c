/*
 * Wraps a ZalneRio.Result and exposes its log, its validity code and a flattened error list. Each
 * has a fallback when the result is null: empty text or -1.
 */
using System;
using System.Text;

namespace tr.com.welvirex.eimza.api.araclar
{
	public class KontrolBilgisi
	{
		private ZalneRio.Result result;

		internal ZalneRio.Result Result {
			get {
				return result;
			}
		}

		internal KontrolBilgisi (ZalneRio.Result result)
		{
			this.result = result;
		}

		public string Aciklama {
			get {
				if (result != null) {
					return result.GetLog ();
				}
				return String.Empty;
			}
		}

		public int GecerlilikTipi {
			get {
				if (result != null) {
					return tr.com.welvirex.eimza.api.araclar.GecerlilikTipi.GecerlilikTipiAlInt (result);
				}
				return -1;
			}
		}

		public string HataDetaylari {
			get {
				StringBuilder error = new StringBuilder ();

				if (result != null) {
					fillErrors (result, error);
				}

				return error.ToString ();
			}
		}

		/// <summary>
		/// Walks the result tree depth first and appends each non-success message on its own line.
		/// Children of a Success result are never visited, so failures nested under a Success are
		/// left out.
		/// </summary>
		private void fillErrors (ZalneRio.Result result, StringBuilder error)
		{
			if (result.Code != ZalneRio.ResultCode.Success) {
                error.AppendLine (result.Message);

				foreach (ZalneRio.Result subResult in result.InnerResults) {
					this.fillErrors (subResult, error);
				}
			}
		}
	}
}
