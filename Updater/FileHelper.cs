namespace TELVAREN.APP.Updater {
	using System.Diagnostics;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	///    A fájlkezelést segítő osztály
	/// </summary>
	public class FileHelper {
		/// <summary>
		///    Kiszámítja az ellenőző kulcsot
		/// </summary>
		/// <param name = "filepath">Az elérési út</param>
		/// <returns>A visszaadott kulcs</returns>
		public static string CalculateChecksum (string filepath) {
			// A missing file yields an empty string, which never equals a non-empty checksum.
			if (File.Exists(filepath)) {
				// FileShare.ReadWrite lets the hash be taken while another process still has the
				// file open.
				var fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

				var md5 = new MD5CryptoServiceProvider();
				byte[] retVal = md5.ComputeHash(fileStream);

				fileStream.Close();

				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < retVal.Length; i++) {
					// "x2" gives two lower-case hex digits per byte, so an MD5 is always 32
					// characters.
					sb.Append(retVal[i].ToString("x2"));
				}

				return sb.ToString();
			}

			return "";
		}

		/// <summary>
		///    Visszaadja a fájl termékverziószámát
		/// </summary>
		/// <param name = "filepath">A fájl elérési útja</param>
		/// <returns>Verziószám</returns>
		public static string GetVersion (string filepath) {
			if (File.Exists(filepath)) {
				FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(filepath);

				return myFileVersionInfo.ProductVersion;
			}

			return null;
		}
	}
}
