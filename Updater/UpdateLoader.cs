/*
 * Downloads the files listed in an UpdateInfo into a temp folder on a BackgroundWorker, then
 * installs them into the current directory. The started, progress, completed and failed events
 * report each stage. UpdateApplication reads the files at the same temp paths that the download
 * wrote, so the download must have finished without error first. After installing, it deletes the
 * listed paths and writes the target version to a hidden "uxml" file. CleanUp empties the temp
 * area; it runs on a failed download and at the end of UpdateApplication.
 */
namespace TELVAREN.APP.Updater {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Net;
	using System.Runtime.Serialization.Formatters.Binary;

	/// <summary>
	/// Handler type for the started, progress and completed events; each raiser passes file
	/// percent, overall percent, file name, file count and files done, in that order.
	/// </summary>
	public delegate void UpdateProgressChangedEventHandler (object source, UpdateProgressChangedEventArgs args);

	/// <summary>
	///    Downloads the update files into the temp folder and installs them into the application folder
	/// </summary>
	public class UpdateLoader {
		/// <summary>
		///    Folder of the downloaded update XML (xtemp) and of the temp folder
		/// </summary>
		public static string RootTemp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TELVAREN.Updater")).FullName;

		/// <summary>
		///    Name of the folder the files are downloaded to, under RootTemp
		/// </summary>
		public static string TempFolder = "utemp";

		/// <summary>
		/// Info supplies the files, the remove paths and the target version; Uxml supplies the
		/// decoded path that is written back with the new version.
		/// </summary>
		private readonly UpdateInfo Info;
		private readonly UpdateXMLPath Uxml;

		public event UpdateProgressChangedEventHandler UpdateStarted;
		public event UpdateProgressChangedEventHandler UpdateProgressChanged;
		public event UpdateProgressChangedEventHandler UpdateCompleted;
		public event ErrorEventHandler UpdateFailed;

		public UpdateLoader (UpdateInfo info, UpdateXMLPath uxml) {
			Info = info;
			Uxml = uxml;
		}

		private static string TempPath {
			get { return Path.Combine(RootTemp, TempFolder); }
		}

		/// <summary>
		/// Null becomes empty, and leading slashes are trimmed because Path.Combine drops its first
		/// argument when the second is rooted; "\plugins" becomes "plugins", so the result stays
		/// under TempPath.
		/// </summary>
		private static string LocalFolder (UpdateFile file) {
			return (file.LocalFolder ?? "").TrimStart('\\', '/');
		}

		/// <summary>
		/// Without an explicit name, the last segment of the download URL's path is used; a path
		/// ending in /files/app.zip gives app.zip.
		/// </summary>
		private static string LocalFilename (UpdateFile file) {
			return file.LocalFilename ?? Path.GetFileName(new Uri(file.DownloadPath).LocalPath);
		}

		private static string TempFile (UpdateFile file) {
			return Path.Combine(Path.Combine(TempPath, LocalFolder(file)), LocalFilename(file));
		}

		/// <summary>
		///    Downloads every file of the update into the temp folder and checks their checksums
		/// </summary>
		public void LoadFiles() {
			Directory.CreateDirectory(TempPath);

			var worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			worker.DoWork += worker_DoWork;
			worker.ProgressChanged += worker_ProgressChanged;
			worker.RunWorkerCompleted += worker_RunWorkerCompleted;

			if (UpdateStarted != null) {
				UpdateStarted(this, new UpdateProgressChangedEventArgs(0, 0, "", Info.DownloadPaths.Count, 0));
			}
			worker.RunWorkerAsync();
		}

		private void worker_DoWork (object sender, DoWorkEventArgs e) {
			var worker = (BackgroundWorker)sender;
			int total = Info.DownloadPaths.Count;

			for (int done = 0; done < total; done++) {
				UpdateFile file = Info.DownloadPaths[done];
				string target = TempFile(file);
				Directory.CreateDirectory(Path.GetDirectoryName(target));

				WebRequest request = WebRequest.Create(file.DownloadPath);
				using (WebResponse response = request.GetResponse())
				using (Stream input = response.GetResponseStream())
				using (var output = new FileStream(target, FileMode.Create, FileAccess.Write)) {
					long length = response.ContentLength;
					long read = 0;
					var buf = new byte[1024*20];
					int count;
					while ((count = input.Read(buf, 0, buf.Length)) > 0) {
						output.Write(buf, 0, count);
						read += count;
						// Integer percentages: with 4 files, done = 1 and fileper = 50, the
						// overall value is (100 + 50) / 4 = 37. An unknown ContentLength (-1)
						// keeps fileper at 0.
						int fileper = length > 0 ? (int)(read*100/length) : 0;
						worker.ReportProgress((done*100 + fileper)/total,
						                      new UpdateProgressChangedEventArgs(fileper, (done*100 + fileper)/total, LocalFilename(file), total, done));
					}
				}

				// Only checked when a checksum is given, ignoring case. The exception ends DoWork,
				// so later files are not fetched, and it reaches RunWorkerCompleted as e.Error.
				if (!String.IsNullOrEmpty(file.Checksum) &&
				    !String.Equals(FileHelper.CalculateChecksum(target), file.Checksum, StringComparison.OrdinalIgnoreCase)) {
					throw new InvalidDataException(LangSource.Get("CouldNotRead") + " " + file.DownloadPath);
				}
			}
		}

		private void worker_ProgressChanged (object sender, ProgressChangedEventArgs e) {
			if (UpdateProgressChanged != null) {
				UpdateProgressChanged(this, (UpdateProgressChangedEventArgs)e.UserState);
			}
		}

		private void worker_RunWorkerCompleted (object sender, RunWorkerCompletedEventArgs e) {
			// On failure, partial downloads and xtemp are removed before the error is wrapped;
			// UpdateCompleted is raised only on success.
			if (e.Error != null) {
				CleanUp();
				if (UpdateFailed != null) {
					UpdateFailed(this, new ErrorEventArgs(new WebException(LangSource.Get("UpdateError"), e.Error)));
				}
				return;
			}
			if (UpdateCompleted != null) {
				int total = Info.DownloadPaths.Count;
				UpdateCompleted(this, new UpdateProgressChangedEventArgs(100, 100, "", total, total));
			}
		}

		/// <summary>
		///    Copies (or unzips) the downloaded files into the application folder, removes the rmpath entries
		///    and stores the new version
		/// </summary>
		public void UpdateApplication() {
			// The working directory is taken as the application folder, so the result depends on
			// where the process was started.
			string appFolder = Directory.GetCurrentDirectory();

			foreach (UpdateFile file in Info.DownloadPaths) {
				string folder = Path.Combine(appFolder, LocalFolder(file));
				Directory.CreateDirectory(folder);
				if (file.IsZipped) {
					Zipper.UnZip(TempFile(file), folder);
				}
				else {
					File.Copy(TempFile(file), Path.Combine(folder, LocalFilename(file)), true);
				}
			}

			// Removals run after copying, so a listed path is deleted even if a file was just
			// installed there; paths that do not exist are skipped.
			foreach (string relpath in Info.RelRemovePaths) {
				string path = Path.Combine(appFolder, relpath.TrimStart('\\', '/'));
				if (File.Exists(path)) {
					File.Delete(path);
				}
				else if (Directory.Exists(path)) {
					Directory.Delete(path, true);
				}
			}

			// OpenOrCreate followed by SetLength(0) discards any earlier content before the new
			// record is serialized.
			Stream uxmlfile = File.Open("uxml", FileMode.OpenOrCreate);
			uxmlfile.SetLength(0);
			new BinaryFormatter().Serialize(uxmlfile, new UpdateXMLPath(Uxml.DecodedPath, Info.TargetVersion));
			uxmlfile.Close();
			File.SetAttributes("uxml", FileAttributes.Hidden);

			CleanUp();
		}

		/// <summary>
		///    Deletes the temp folder and the downloaded update XML
		/// </summary>
		public void CleanUp() {
			if (Directory.Exists(TempPath)) {
				Directory.Delete(TempPath, true);
			}
			string xtemp = Path.Combine(RootTemp, "xtemp");
			if (File.Exists(xtemp)) {
				File.Delete(xtemp);
			}
		}
	}
}
