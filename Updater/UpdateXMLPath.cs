using System;
using System.Text;

namespace TELVAREN.APP.Updater {
	[Serializable()]
	public class UpdateXMLPath {
		/// <summary>
		///   Az helyi Update XML base64 encodeolt elérési útja
		/// </summary>
		public string EncodedPath {
			get;
			set;
		}

		/// <summary>
		///   Az helyi Update XML base64 encodeolt verziója
		/// </summary>
		public string EncodedVersion {
			get;
			set;
		}
		/// <summary>
		///   Az helyi Update XML base64 decodeolt elérési útja
		/// </summary>
		public string DecodedPath {
			get {
				// Decoded on every read. Throws FormatException if EncodedPath holds invalid
				// Base64.
				var decode = Convert.FromBase64String(EncodedPath);

				return Encoding.ASCII.GetString(decode);
			}
		}
		/// <summary>
		///   Az helyi Update XML base64 decodeolt verziója
		/// </summary>
		public string DecodedVersion {
			get {
				var decode = Convert.FromBase64String(EncodedVersion);

				return Encoding.ASCII.GetString(decode);
			}
		}

		public UpdateXMLPath (string uri, string version) {
			// Encoded as ASCII, so non-ASCII characters turn into '?' and are lost. For example,
			// the version "1.2" is stored as "MS4y".
			byte[] toenc = Encoding.ASCII.GetBytes(uri);
			EncodedPath = Convert.ToBase64String(toenc);

			byte[] toenc2 = Encoding.ASCII.GetBytes(version);
			EncodedVersion = Convert.ToBase64String(toenc2);
		}
	}
}
