/*
 * Startup runs one of three modes picked by the command line, and each mode ends in
 * Environment.Exit(0). "-convert" stores an update URI and version as a hidden binary "uxml" file.
 * "-install" reads that file back, points UpdateLoader.RootTemp at a temp directory and installs a
 * manifest that was already downloaded there. With no arguments, it downloads the manifest named
 * in uxml and, if the version is newer, shows UpdateView. Unhandled dispatcher exceptions are
 * logged together with their inner exceptions, and then the process exits.
 */
namespace TELVAREN.APP.Updater {
	using System;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Windows;
	using System.Windows.Threading;
	using log4net;
	using log4net.Config;

	/// <summary>
	///    Interaction logic for App.xaml
	/// </summary>
	public partial class App {
		protected static readonly ILog log = LogManager.GetLogger(typeof (App));

		public App() {
			// log4net is configured from the application config before any logger writes.
			XmlConfigurator.Configure();
			DispatcherUnhandledException += App_DispatcherUnhandledException;
		}

		private void Application_Startup (object sender, StartupEventArgs e) {
			if (e.Args.Length > 0) {
				// Needs the flag, a source file and a version. Shorter argument lists fall through
				// and simply exit.
				if (e.Args.Length > 2 && e.Args[0] == "-convert") {
					#region Uxml

					try {
						string updateSource = e.Args[1];
						string newversion = e.Args[2];

						if (File.Exists(updateSource)) {
							var sr = new StreamReader(updateSource);
							string decodeduri = sr.ReadToEnd();

							sr.Close();

							var uxml = new UpdateXMLPath(decodeduri, newversion);

							// OpenOrCreate followed by SetLength(0) rewrites the file in place, so
							// no longer old content is left behind.
							Stream file = File.Open("uxml", FileMode.OpenOrCreate);
							file.SetLength(0);
							var bf = new BinaryFormatter();
							bf.Serialize(file, uxml);
							file.Close();
							File.SetAttributes("uxml", FileAttributes.Hidden);
						}
					}
					catch (Exception) {
					}

					#endregion
				}
				else if (e.Args.Length > 1 && e.Args[0] == "-install") {
					UpdateXMLPath uxml = ReadUXML("uxml");

					if (uxml != null) {
						// The path may contain spaces, so the arguments are joined again. For
						// example, ["-install","C:\My","Temp"] becomes "C:\My Temp".
						string str = String.Join(" ", e.Args);
						string path = str.Replace("-install ", "");
						if (Directory.Exists(path)) {
							// RootTemp is static and is read by InfoReader, so it must be set
							// before IsLocalUpdate runs.
							UpdateLoader.RootTemp = path;
							var info = new InfoReader();
							var uinfo = new UpdateInfo();
							try {
								if (info.IsLocalUpdate(uxml, out uinfo)) {
									var loader = new UpdateLoader(uinfo, uxml);
									loader.UpdateApplication();
								}
							}
							catch (Exception) {}
						}
					}
				}
				Environment.Exit(0);
			}
			else {
				try {
					UpdateXMLPath uxml = ReadUXML("uxml");

					if (uxml != null && uxml != null && !string.IsNullOrEmpty(uxml.DecodedPath)) {
						var uri = new Uri(uxml.DecodedPath);
						var info = new InfoReader();

						UpdateInfo output;
						if (info.IsOnlineUpdate(uxml, uri, out output)) {
							var v = new UpdateView(uxml);
							v.Start(output);
							v.Topmost = true;
							v.ShowDialog();
						}
					}
				}
				catch (Exception) {
				}

				Environment.Exit(0);
			}
		}

		private UpdateXMLPath ReadUXML (string path) {
			try {
				Stream file = File.Open("uxml", FileMode.Open, FileAccess.Read);
				var bf = new BinaryFormatter();
				// Only UpdateXMLPath is bound. Any other type name throws, Deserialize fails and
				// null is returned.
				bf.Binder = new UxmlBinder();
				var uxml = (UpdateXMLPath)bf.Deserialize(file);
				file.Flush();
				file.Close();
				file.Dispose();
				return uxml;
			}
			catch (Exception) {
			}
			return null;
		}

		private void App_DispatcherUnhandledException (object sender, DispatcherUnhandledExceptionEventArgs e) {
			log.Debug(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
			LogExceptionTree(e.Exception);
			Environment.Exit(0);
		}

		/// <summary>
		/// Logs the message and stack trace, outermost exception first, then recurses into each
		/// inner exception.
		/// </summary>
		private void LogExceptionTree (Exception e) {
			log.Debug(e.Message);
			log.Debug(e.StackTrace);
			if (e.InnerException != null) {
				if (e.InnerException != null) {
					LogExceptionTree(e.InnerException);
				}
			}
		}

		/// <summary>
		///    Csak az UpdateXMLPath típus visszaállítását engedi meg
		/// </summary>
		private sealed class UxmlBinder : SerializationBinder {
			public override Type BindToType (string assemblyName, string typeName) {
				if (typeName == typeof (UpdateXMLPath).FullName) {
					return typeof (UpdateXMLPath);
				}
				throw new SerializationException(typeName);
			}
		}
	}
}
