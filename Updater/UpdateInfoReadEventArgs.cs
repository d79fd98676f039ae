namespace TELVAREN.APP.Updater {
	/// <summary>
	///   Eseményargumentum az UpdateInfoRead eseményhez
	/// </summary>
	public class UpdateInfoReadEventArgs {
		/// <summary>
		///   Az Update információk objektuma (UpdateInfo)
		/// </summary>
		public UpdateInfo Info {
			get;
			set;
		}

		/// <summary>
		///   Konstruktor
		/// </summary>
		/// <param name = "info">Az UpdateInfo objektum</param>
		public UpdateInfoReadEventArgs (UpdateInfo info) {
			// Stored as given. A null info is not rejected here.
			Info = info;
		}
	}
}
