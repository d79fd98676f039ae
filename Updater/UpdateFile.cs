namespace TELVAREN.APP.Updater {
	/// <summary>
	///    Fájl letöltésére használt objektum
	/// </summary>
	public class UpdateFile {
		/// <summary>
		///    Letöltési címet (URL)
		/// </summary>
		public string DownloadPath {
			get;
			set;
		}

		/// <summary>
		///    A helyi fájl neve
		/// </summary>
		public string LocalFilename {
			get;
			set;
		}

		/// <summary>
		///    A helyi elérési útvonal (A helyi fileneveből)
		/// </summary>
		public string LocalFolder {
			get;
			set;
		}

		/// <summary>
		///    A célverzió
		/// </summary>
		public string TargetVersion {
			get;
			set;
		}

		/// <summary>
		///    A letöltött fájl ellenőrző kulcsa (MD5)
		/// </summary>
		public string Checksum {
			get;
			set;
		}

		/// <summary>
		///    Igaz, ha a beolvasott fájl tömörített formában érkezik
		/// </summary>
		public bool IsZipped {
			// Defaults to false unless it is set.
			get;
			set;
		}

		/// <summary>
		///    Standard konstruktor
		/// </summary>
		public UpdateFile() {
		}

		/// <summary>
		///    Konstruktor
		/// </summary>
		/// <param name = "dlpath">A letöltési hely (Path)</param>
		/// <param name = "localfile">A helyi fájl neve</param>
		public UpdateFile (string dlpath, string localfile) {
			// Only these two are set. LocalFolder, TargetVersion and Checksum stay null, and
			// IsZipped stays false.
			DownloadPath = dlpath;
			LocalFilename = localfile;
		}
	}
}
