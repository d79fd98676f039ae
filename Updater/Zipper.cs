namespace TELVAREN.APP.Updater {
	using System.IO;
	using ICSharpCode.SharpZipLib.Zip;

	/// <summary>
	///    ZIP fájlok kezelésére és manipulálására szolgáló static osztály
	/// </summary>
	public class Zipper {
		/// <summary>
		///    Kicsomagol egy tömörített csomagot a megadott helyre
		/// </summary>
		/// <param name = "SrcFile">A kicsomagolandó fájl</param>
		/// <param name = "DstFolder">A kicsomagolás helye</param>
		public static void UnZip (string SrcFile, string DstFolder) {
			var srcstrm = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
			var zpstrm = new ZipInputStream(srcstrm);
			ZipEntry item;

			while ((item = zpstrm.GetNextEntry()) != null) {
				// Directory entries are skipped; folders are created from each file's own path.
				if (!item.IsFile) {
					continue;
				}
				string dstfile = Path.GetFullPath(Path.Combine(DstFolder, item.Name));
				string dstroot = Path.GetFullPath(DstFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				// Full paths are compared, so entries that resolve outside DstFolder through ".."
				// or an absolute name are skipped. The trailing separator stops a sibling like
				// "app2" from matching "app".
				if (!dstfile.StartsWith(dstroot, System.StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(dstfile));
				var dststrm = new FileStream(dstfile, FileMode.Create, FileAccess.Write);
				int bufsize = 1024*20;
				var buf = new byte[bufsize];
				do {
					// The loop ends after a read of zero bytes; writing that empty chunk changes
					// nothing.
					bufsize = zpstrm.Read(buf, 0, buf.Length);
					dststrm.Write(buf, 0, bufsize);
				} while (bufsize > 0);
				dststrm.Close();
			}
			zpstrm.Close();
			srcstrm.Close();
		}

		/// <summary>
		///    Tömörít egy fájlt
		/// </summary>
		/// <param name = "SrcFile">A forrásfájl</param>
		/// <param name = "DstFile">A tömörített fájlok kimenete</param>
		public static void Zip (string SrcFile, string DstFile) {
			var srcstrm = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
			var dststrm = new FileStream(DstFile, FileMode.Create, FileAccess.Write);
			var zpstrm = new ZipOutputStream(dststrm);

			var buf = new byte[2048];

			// Only the file name is stored, so the archive has one entry at its root.
			ZipEntry item = new ZipEntry(Path.GetFileName(SrcFile));
			zpstrm.PutNextEntry(item);
			int bufsize;

			do {
				bufsize = srcstrm.Read(buf, 0, buf.Length);
				zpstrm.Write(buf, 0, bufsize);
			} while (bufsize > 0);

			zpstrm.Close();
			dststrm.Close();
			srcstrm.Close();
		}
	}
}
