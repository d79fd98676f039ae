/*
 * Turns an update manifest XML into UpdateInfo and decides whether an update applies. ReadInfo
 * walks the nodes and remembers the last element name. Text under dlpath, rmpath, processname and
 * windowname fills lists, and dlpath attributes build an UpdateFile. IsOnlineUpdate downloads the
 * manifest to RootTemp/xtemp and keeps it only if it is newer. IsLocalUpdate later rereads that
 * copy. ReadInfoAsync runs ReadInfo on a BackgroundWorker and raises UpdateInfoReadAsync.
 */
namespace TELVAREN.APP.Updater {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Net;
	using System.Xml;

	public class InfoReader {
		/// <summary>
		/// Holds the DoWork result until RunWorkerCompleted passes it to subscribers.
		/// </summary>
		private UpdateInfo AsyncInfoBuffer;

		public event UpdateInfoReadEventHandler UpdateInfoReadAsync;

		public void ReadInfoAsync (string file) {
			var worker = new BackgroundWorker();
			worker.DoWork += backgroundWorker_DoWork;
			worker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
			worker.RunWorkerAsync(file);
		}

		private void backgroundWorker_DoWork (object sender, DoWorkEventArgs e) {
			// The argument is the string given to RunWorkerAsync and must parse as an absolute
			// URI.
			AsyncInfoBuffer = ReadInfo(new Uri(e.Argument as string));
		}

		private void backgroundWorker_RunWorkerCompleted (object sender, RunWorkerCompletedEventArgs e) {
			if (UpdateInfoReadAsync != null) {
				UpdateInfoReadAsync(this, new UpdateInfoReadEventArgs(AsyncInfoBuffer));
			}
		}

		/// <summary>
		///    Reads Update info from the passed file
		/// </summary>
		/// <param name = "file">The file path</param>
		/// <returns>Returns the read info</returns>
		public UpdateInfo ReadInfo (Uri file) {
			var toret = new UpdateInfo();
			if (file != null) {
				var reader = new XmlTextReader(file.AbsoluteUri);
				reader.DtdProcessing = DtdProcessing.Ignore;
				string currenttag = "";
				UpdateFile tofill = null;
				// currenttag keeps the last start-element name across later text and end nodes.
				while (reader.Read()) {
					switch (reader.NodeType) {
						case XmlNodeType.Element:
							currenttag = reader.Name;
							break;
						case XmlNodeType.Text:
							if (currenttag == "dlpath") {
								if (tofill == null) {
									tofill = new UpdateFile();
								}
								tofill.DownloadPath = reader.Value;
								toret.DownloadPaths.Add(tofill);
								tofill = null;
							}
							else if (currenttag == "rmpath") {
								toret.RelRemovePaths.Add(reader.Value);
							}
							else if (currenttag == "processname") {
								toret.NotAllowedProcessName.Add(reader.Value);
							}
							else if (currenttag == "windowname") {
								toret.NotAllowedWindowName.Add(reader.Value);
							}
							break;
					}

					if (currenttag == "dlpath") {
						tofill = new UpdateFile();
						tofill.LocalFilename = reader.GetAttribute("localfilename");
						tofill.LocalFolder = reader.GetAttribute("localfolder");
						tofill.TargetVersion = reader.GetAttribute("targetversion");
						tofill.Checksum = reader.GetAttribute("checksum");
						string val = reader.GetAttribute("iszipped");
						// Accepts "true" or "false" in any case. "TRUE" gives true, while "yes"
						// leaves the default false.
						if (!String.IsNullOrEmpty(val) && (val.ToLower() == "true" || val.ToLower() == "false")) {
							tofill.IsZipped = Convert.ToBoolean(val.ToLower());
						}
					}
					else if (currenttag == "updater") {
						string val = reader.GetAttribute("targetversion");
						if (!String.IsNullOrEmpty(val)) {
							toret.TargetVersion = val;
						}
					}
				}
				if (reader != null) {
					reader.Close();
				}
			}
			// A null file returns empty lists and a null TargetVersion.
			return toret;
		}

		public bool IsLocalUpdate(UpdateXMLPath localuxml, out UpdateInfo info) {
			info = null;
			string localversion = localuxml.DecodedVersion;

			// Both the downloaded xtemp manifest and the TempFolder directory under RootTemp must
			// exist.
			if (File.Exists(UpdateLoader.RootTemp + @"/xtemp") &&
				Directory.Exists(UpdateLoader.RootTemp + "\\" + UpdateLoader.TempFolder)) {
				info = ReadInfo(new Uri(UpdateLoader.RootTemp + @"/xtemp"));

				// Compares plain strings, so "1.2" and "1.2.0" count as different.
				if (localversion != info.TargetVersion) {
					return true;
				}
				else {
					return false;
				}

			}
			else {
				return false;
			}
		}


		public bool IsOnlineUpdate (UpdateXMLPath localuxml, Uri xmluri, out UpdateInfo info) {
			info = null;
			try {
				string localversion = localuxml.DecodedVersion;

				// Removing an older copy first means a failed download leaves no xtemp for a later
				// IsLocalUpdate to read.
				string path = UpdateLoader.RootTemp + @"/xtemp";
				if (File.Exists(path)) {
					File.Delete(path);
				}


				var wc = new WebClient();
				wc.DownloadFile(xmluri, path);
				info = ReadInfo(new Uri(path));

				// Compares numerically, so "1.10" is newer than "1.9". A null or malformed version
				// throws and ends up as false.
				if (new Version(info.TargetVersion) > new Version(localversion)) {
					return true;
				}
				else {
					File.Delete(path);
					return false;
				}
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
