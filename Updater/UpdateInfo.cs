using System.Collections.Generic;

namespace TELVAREN.APP.Updater {
	/// <summary>
	///   Az Update 'input' objektuma
	/// </summary>
	public class UpdateInfo {
		/// <summary>
		///   Az összes letöltendő fájl
		/// </summary>
		public IList <UpdateFile> DownloadPaths {
			get;
			set;
		}

		/// <summary>
		///   Az összes törlendő fájl (helyi elérési út)
		/// </summary>
		public IList <string> RelRemovePaths {
			get;
			set;
		}

		/// <summary>
		///   A célverzió
		/// </summary>
		public string TargetVersion {
			get;
			set;
		}

		/// <summary>
		///   Nem megengedett processzek neve
		/// </summary>
		public IList <string> NotAllowedProcessName {
			get;
			set;
		}

		/// <summary>
		///   Nem megengedett ablakok neve
		/// </summary>
		public IList <string> NotAllowedWindowName {
			get;
			set;
		}

		/// <summary>
		/// All lists start empty rather than null, so callers can use Count or Contains directly.
		/// UpdateView reads NotAllowedWindowName[0] only after checking Count.
		/// </summary>
		public UpdateInfo() {
			DownloadPaths = new List <UpdateFile>();
			RelRemovePaths = new List <string>();
			NotAllowedProcessName = new List <string>();
			NotAllowedWindowName = new List <string>();
		}
	}
}
