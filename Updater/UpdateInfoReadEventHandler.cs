namespace TELVAREN.APP.Updater {
	/// <summary>
	///   Handler of the UpdateInfoReadAsync event
	/// </summary>
	public delegate void UpdateInfoReadEventHandler (object sender, UpdateInfoReadEventArgs e);
}
