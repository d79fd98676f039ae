namespace TELVAREN.APP.Updater {
	/// <summary>
	///   Update progress eseményargumentuma
	/// </summary>
	public class UpdateProgressChangedEventArgs {
		/// <summary>
		///   Aktuális fájl letöltési százalék
		/// </summary>
		public int CurrentFilePercentage {
			get;
			set;
		}

		/// <summary>
		///   Teljes százalékos érték
		/// </summary>
		public int TotalPercentage {
			get;
			set;
		}

		/// <summary>
		///   Jelenlegi feldolgozatlan fájl neve
		/// </summary>
		public string CurrentFilename {
			get;
			set;
		}

		/// <summary>
		///   A letöltendő fájlok száma
		/// </summary>
		public int TotalFiles {
			get;
			set;
		}

		/// <summary>
		///   Letöltött fájlok száma
		/// </summary>
		public int DownloadedFiles {
			// Counts finished files only. UpdateView shows DownloadedFiles + 1 as the file in
			// progress, so 2 of 5 displays "(3/5)".
			get;
			set;
		}

		/// <summary>
		///   Konstruktor
		/// </summary>
		/// <param name = "fileper">Jelenlegi feldolgozatlan fájlok letöltési folyamata százalékban</param>
		/// <param name = "totalper">Összes folyamat százalékban</param>
		/// <param name = "currentfile">Jelenlegi fájl neve</param>
		/// <param name = "totalfiles">Letöltendő fájlok száma</param>
		/// <param name = "downloadedfiles">Letöltött fájlok száma</param>
		public UpdateProgressChangedEventArgs (int fileper, int totalper, string currentfile, int totalfiles, int downloadedfiles) {
			// Values are stored unchecked. Nothing here keeps the percentages within 0–100 or
			// DownloadedFiles at or below TotalFiles.
			CurrentFilePercentage = fileper;
			TotalPercentage = totalper;
			CurrentFilename = currentfile;
			TotalFiles = totalfiles;
			DownloadedFiles = downloadedfiles;
		}
	}
}
