namespace TELVAREN.APP.Updater.Properties {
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
	internal class Resources {
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute ( "Microsoft.Performance",
		                                                                    "CA1811:AvoidUncalledPrivateCode" )]
		internal Resources() {
		}

		/// <summary>
		///    Visszaadja az ebben az osztályban használt gyorsítótárazott ResourceManager-példányt.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute ( global::System.ComponentModel.EditorBrowsableState.Advanced )]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if ( object.ReferenceEquals ( resourceMan, null ) ) {
					global::System.Resources.ResourceManager temp =
					 new global::System.Resources.ResourceManager ( "TELVAREN.APP.Updater.Properties.Resources",
					                                                typeof ( Resources ).Assembly );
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
	}
}
