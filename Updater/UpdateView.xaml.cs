/*
 * A WPF window that offers the user an update, downloads it through UpdateLoader and then
 * relaunches the running executable with "-install" and the temp folder so the downloaded files
 * can be installed. The caller constructs the view, then calls Start, which either shows the
 * yes/no question or ends the process when no update info is given. Yes calls Load, which wires
 * the loader events and starts the download; completion reveals the Install button, which refuses
 * to launch while a blocking process or window is open. No, Cancel and download failure all end
 * the whole process.
 */
namespace TELVAREN.APP.Updater {
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Net;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;

	#region

	#endregion

	/// <summary>
	///    Interaction logic for UpdateView.xaml
	/// </summary>
	public partial class UpdateView : Window {
		private readonly UpdateXMLPath Uxml;
		private UpdateInfo Info;
		private UpdateLoader Loader;

		public UpdateView (UpdateXMLPath uxml) {
			InitializeComponent();
			Uxml = uxml;
			LoadLang();
		}

		/// <summary>
		/// Does nothing unless Start has stored Info. The handlers are attached before LoadFiles so
		/// that no start or progress event is missed. Only a WebException caused by
		/// DirectoryNotFoundException gets a message; any other WebException or general exception
		/// is swallowed with no feedback.
		/// </summary>
		private void Load() {
			try {
				if (Info != null) {
					Loader = new UpdateLoader(Info, Uxml);
					Loader.UpdateStarted += loader_UpdateStarted;
					Loader.UpdateProgressChanged += loader_UpdateProgressChanged;
					Loader.UpdateCompleted += loader_UpdateCompleted;
					Loader.UpdateFailed += loader_UpdateFailed;
					Loader.LoadFiles();
				}
			}
			catch (WebException e) {
				if (e.InnerException != null && e.InnerException is System.IO.DirectoryNotFoundException) {
					MessageBox.Show(LangSource.Get("TempFoldernotfound"), LangSource.Get("UpdateError"), MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
			catch (UnauthorizedAccessException) {
				MessageBox.Show(LangSource.Get("NoPermissions"), LangSource.Get("UpdateError"), MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception) {
			}
		}

		public void Start (UpdateInfo info) {
			if (info != null) {
				Info = info;
				InfoText.Text = LangSource.Get("UpdateFound") + " \n" + "version " + info.TargetVersion + "?";

				UpdateQuestionPanel.Visibility = Visibility.Visible;
				CancelBtn.Visibility = Visibility.Collapsed;

				Visibility = Visibility.Visible;

				// Only the first blocking window name appears in the message, even if the list
				// holds several.
				if (Info.NotAllowedWindowName.Count > 0) {
					PlsClose.Text = LangSource.Get("PlsClose1") + " " + Info.NotAllowedWindowName[0] + " " +LangSource.Get("PlsClose2");
				}
				else {
					PlsClose.Text = LangSource.Get("AltPlsClose");
				}
			}
			else {
				// A null update info ends the application at once with exit code 0.
				Environment.Exit(0);
			}
		}

		#region Events

		private void loader_UpdateCompleted (object source, UpdateProgressChangedEventArgs args) {
			CurrentFileProgressBar.IsEnabled = false;
			TotalFileProgressBar.IsEnabled = false;
			CurrentFileProgressText.IsEnabled = false;
			TotalProgressText.IsEnabled = false;
			InstallBtn.Visibility = Visibility.Visible;
			CancelBtn.IsEnabled = false;

			// Tells the user what to close before installing, using the same first-window-name
			// rule as Start.
			if (Info.NotAllowedWindowName.Count>0) {
				InfoText.Text = LangSource.Get("Finish1") + " " + Info.NotAllowedWindowName[0] + " " + LangSource.Get("Finish2");
			}
			else {
				InfoText.Text = LangSource.Get("AltFinish");
			}
			
		}

		private void loader_UpdateFailed (object source, System.IO.ErrorEventArgs args) {
			MessageBox.Show(args.GetException().InnerException.Message, LangSource.Get("UpdateError"), MessageBoxButton.OK, MessageBoxImage.Hand);
			Dispose();
		}

		private void loader_UpdateProgressChanged (object source, UpdateProgressChangedEventArgs args) {
			// DownloadedFiles counts finished files, so adding 1 shows the file now in progress;
			// with 0 of 3 done the text reads "(1/3)".
			InfoText.Text = LangSource.Get("Downloading") + " (" + (args.DownloadedFiles + 1) + "/" + args.TotalFiles + ")";
			CurrentFileProgressBar.Value = args.CurrentFilePercentage;
			TotalFileProgressBar.Value = args.TotalPercentage;

		}

		private void loader_UpdateStarted (object source, UpdateProgressChangedEventArgs args) {
			InfoText.Text = LangSource.Get("Downloading");
		}

		private void CancelBtn_Click (object sender, RoutedEventArgs e) {
			if (Loader != null) {
				// Loader exists only after Yes was clicked with non-null Info, so cancelling at
				// the question stage has nothing to clean up.
				Loader.CleanUp();
			}
			Dispose();
		}

		private void LoadLang() {
			CurrentFileProgressText.Text = LangSource.Get("Fileprog");
			TotalProgressText.Text = LangSource.Get("Totalprog");
			InstallBtn.Content = LangSource.Get("Install");
			CancelBtn.Content = LangSource.Get("Cancel");
			InfoText.Text = "";
		}

		private void YesBtn_Click (object sender, RoutedEventArgs e) {
			UpdateQuestionPanel.Visibility = Visibility.Collapsed;
			UpdatePanel.Visibility = Visibility.Visible;
			CancelBtn.Visibility = Visibility.Visible;
			Load();
		}

		private void NoBtn_Click (object sender, RoutedEventArgs e) {
			Dispose();
		}

		/// <summary>
		/// Despite its name, this exits the whole process with code 0 rather than just closing the
		/// window.
		/// </summary>
		private void Dispose() {
			Environment.Exit(0);
		}

		#endregion

		private void InstallBtn_Click (object sender, RoutedEventArgs e) {
			// A process counts as blocking if its process name or its main window title matches
			// either list. In that case the install panel is shown and the method returns without
			// closing, so the user can close the program and click again.
			if (Process.GetProcesses().Any(p => Info.NotAllowedProcessName.Contains(p.ProcessName) || Info.NotAllowedWindowName.Contains(p.MainWindowTitle))) {
				BarGrid.Visibility = Visibility.Collapsed;
				InstallGrid.Visibility = Visibility.Visible;

				return;
			}
			var procinf = new ProcessStartInfo();
			// The "runas" verb asks Windows to start the process elevated. If the launch fails
			// with a Win32Exception, such as when the elevation prompt is declined, it is ignored,
			// and the window closes either way.
			procinf.Verb = "runas";
			procinf.Arguments = " -install " + UpdateLoader.RootTemp;
			procinf.FileName = Assembly.GetExecutingAssembly().Location;

			try {
				Process.Start(procinf);
			}
			catch (System.ComponentModel.Win32Exception) {
			}
			Close();
		}
	}
}
