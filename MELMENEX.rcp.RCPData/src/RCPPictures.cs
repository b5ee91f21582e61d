using System.IO;
using System.Windows.Forms ;
using MELMENEX.pp.Utilities;

namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Zugriff auf Bilder-Dialog.
	/// </summary> 
	public sealed class RCPPictures
	{
		#region Construction

		/// <summary>
		/// Only static members; no instance is ever created.
		/// </summary>
		private RCPPictures()
		{
		}

		#endregion

		#region Static interface

		public static void PictureManagement()
		{
			APICalls.PictureManagement(DestinationPath);
		}

		/// <summary>
		/// Copie aller Dateien des User-Picture Dateien in ein Ziel-Verzeichnis.
		/// 
		/// Die Bilder werden in das Unterverzeichnis für die SD-Karte
		/// unterhalb von destDir kopiert.
		/// </summary>
		/// <param name="destDir">Ziel-Verzeichnis oder Datei (an der Datei handelt es sich dann um 
		///                       eine Datei im Zielverzeichnis !</param>
		public static void CopyPicture(string destDir)
		{
			// Does nothing unless the device supports user bitmaps and both picture paths are
			// configured.
			if (!InnerProject.RCPSupports.SupportsUserBitmap || !IsImportDefined())
			{
				return;
			}

			/// Was ist destDir ? ein Verzeichnis ? oder eine beliebige Datei ?
			DirectoryInfo dir = new DirectoryInfo(destDir);
			// Only the drive root is checked; missing folders below it are created further down.
			if (! dir.Root.Exists)
			{
				Utilities.WriteLine(string.Format("RCPPictures.CopyPictures: Das Ziel-Verzeichnis {0} ist ungültig.", destDir));
				throw new DirectoryNotFoundException(string.Format("RCPPictures.CopyPictures: Das Ziel-Verzeichnis {0} ist ungültig.", destDir));
			}
			// Anything that is not an existing folder is taken as a file inside the target folder,
			// so its parent folder becomes the target.
			if (! dir.Exists)
			{
				destDir = dir.Parent.FullName;			/// Datei -> Verzeichnis konvertieren
			}

			string srcDir = string.Format("{0}/{1}",Utilities.CurrentDir, RCPInit.PathOfPictureFiles);
			string destDirPic = string.Format("{0}\\{1}", destDir, RCPInit.PathOfPictureFilesOnSDCard);

			/// Quellverzeichnis muss existieren
			if (! Directory.Exists(srcDir))
			{
				Utilities.WriteLine(string.Format("RCPPictures.CopyPictures: Das Quell-Verzeichnis {0} für die Bilder existiert nicht.", srcDir));
				// A missing source folder is only logged: no exception, nothing copied.
				return;
			}

			/// Dateien holen
			string[] files = Directory.GetFiles(srcDir, "*.*");

			/// Zielverzeichnis anlegen
			if (! Directory.Exists(destDirPic))
			{
				Directory.CreateDirectory(destDirPic);
			}

			/// Dateien kopieren
			foreach (string sRCPPath in files)
			{
				string sTargetPath = string.Format("{0}/{1}", destDirPic, Path.GetFileName(sRCPPath));
				// Files of the same name already in the card folder are overwritten.
				File.Copy(sRCPPath, sTargetPath, true);
			}
		}

		public static bool IsImportDefined()
		{
			if (RCPInit.PathOfPictureFiles == null || RCPInit.PathOfPictureFiles.Length == 0)
				return false;
			if (RCPInit.PathOfPictureFilesOnSDCard == null || RCPInit.PathOfPictureFilesOnSDCard.Length == 0)
				return false;

			return true;
		}

		#endregion

		#region Public properties

		private static string DestinationPath
		{
			get
			{
				return string.Format("{0}/{1}/", Utilities.CurrentDir, RCPInit.PathOfPictureFiles);
			}
		}
		
		#endregion
	}
}
