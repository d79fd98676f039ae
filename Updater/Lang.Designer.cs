namespace TELVAREN.APP.Updater {
	using System.Reflection;

	/// <summary>
	///    A resourceString kezelésére szolgáló, erősen típusos erőforrás-osztály.
	/// </summary>
	// Ezt az osztályt az osztály ResGen- vagy Visual Studio-eszköze hozta létre a StronglyTypedResourceBuilder
	// segítségével. Ha módosítani szeretné, futtassa újból a ResGen eszközt a .resx fájl módosításával,
	// vagy alakítsa át a VS-projektet.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute ( "System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0" ),
	 global::System.Diagnostics.DebuggerNonUserCodeAttribute(),
	 global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Lang {
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute ( "Microsoft.Performance",
		                                                                    "CA1811:AvoidUncalledPrivateCode" )]
		internal Lang() {
		}

		/// <summary>
		///    Visszaadja az ebben az osztályban használt gyorsítótárazott ResourceManager-példányt.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute ( global::System.ComponentModel.EditorBrowsableState.Advanced )]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if ( object.ReferenceEquals ( resourceMan, null ) ) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager (
					 "TELVAREN.APP.Updater.Lang", typeof ( Lang ).Assembly );
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		///    Felülbírálja az aktuális szál CurrentUICulture tulajdonságát az erősen típusos erőforrás-keresés
		///    használatával végrehajtott összes erőforrás-keresés hozzárendelésével.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute ( global::System.ComponentModel.EditorBrowsableState.Advanced )]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Frissült! Kérem indítsa újra az alkalmazást.
		/// </summary>
		internal static string AltFinish {
			get {
				return ResourceManager.GetString ( "AltFinish", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Kérem zárjon be minden alkalmazást!
		/// </summary>
		internal static string AltPlsClose {
			get {
				return ResourceManager.GetString ( "AltPlsClose", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Mégse.
		/// </summary>
		internal static string Cancel {
			get {
				return ResourceManager.GetString ( "Cancel", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: A letöltendő fájl tartalma nem olvasható..
		/// </summary>
		internal static string CouldNotRead {
			get {
				return ResourceManager.GetString ( "CouldNotRead", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Folyamatban lévő letöltés...
		/// </summary>
		internal static string Downloading {
			get {
				return ResourceManager.GetString ( "Downloading", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Aktuális fájl folyamata:.
		/// </summary>
		internal static string Fileprog {
			get {
				return ResourceManager.GetString ( "Fileprog", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Frissült! Kérem zárja be a(z) .
		/// </summary>
		internal static string Finish1 {
			get {
				return ResourceManager.GetString ( "Finish1", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: ablakot, és indítsa újra az alkalmazást.
		/// </summary>
		internal static string Finish2 {
			get {
				return ResourceManager.GetString ( "Finish2", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Telepítés.
		/// </summary>
		internal static string Install {
			get {
				return ResourceManager.GetString ( "Install", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Folyamatban lévő frissítés letöltése...
		/// </summary>
		internal static string Looking {
			get {
				return ResourceManager.GetString ( "Looking", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Nincs jogosultsága a temp mappa közvetlen eléréséhez.
		/// </summary>
		internal static string NoPermissions {
			get {
				return ResourceManager.GetString ( "NoPermissions", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: OK.
		/// </summary>
		internal static string OK {
			get {
				return ResourceManager.GetString ( "OK", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Kérem zárja be az alábbi alkalmazást:.
		/// </summary>
		internal static string PlsClose1 {
			get {
				return ResourceManager.GetString ( "PlsClose1", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: , mielőtt telepíti a frissítést..
		/// </summary>
		internal static string PlsClose2 {
			get {
				return ResourceManager.GetString ( "PlsClose2", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Nem található mappa a megadott paraméterekhez.
		/// </summary>
		internal static string TempFoldernotfound {
			get {
				return ResourceManager.GetString ( "TempFoldernotfound", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Összes folyamat:.
		/// </summary>
		internal static string Totalprog {
			get {
				return ResourceManager.GetString ( "Totalprog", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Frisítési hiba.
		/// </summary>
		internal static string UpdateError {
			get {
				return ResourceManager.GetString ( "UpdateError", resourceCulture );
			}
		}

		/// <summary>
		///    Olyan lokalizált karakterláncot keres, amelynek a helyi értéke: Újabb frisítés található.
		/// </summary>
		internal static string UpdateFound {
			get {
				return ResourceManager.GetString ( "UpdateFound", resourceCulture );
			}
		}
	}
}
