using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Nova.Zip;
using UnityEngine;

namespace Nova.Resource
{
	/// <summary>
	/// Knows the folder OTA packs (.pck, zip files) are saved and unpacked in, and whether a pack
	/// still has to be fetched or unpacked.
	/// </summary>
	public class PckChecker : Singleton<PckChecker>
	{
		public Ziper ziper = new Ziper();

		/// <summary>
		/// persistentDataPath/Res.
		/// </summary>
		public string CacheResFolder
		{
			get { return Path.Combine(Application.persistentDataPath, "Res"); }
		}

		/// <summary>
		/// True unless the whole pack is saved and every bundle (*.ab) in it lies unpacked in the cache
		/// folder with the same size. Its index files are not compared: a later pack's replace them.
		/// </summary>
		public bool IsLocalPckNeedUpdate(string pckName)
		{
			string pckPath = Path.Combine(CacheResFolder, pckName);
			if (!File.Exists(pckPath) || Singleton<DownloadChecker>.Get().Contains(pckName))
			{
				return true;
			}

			using (ZipFile zip = new ZipFile(pckPath))
			{
				foreach (ZipEntry entry in zip)
				{
					FileInfo file = new FileInfo(Path.Combine(CacheResFolder, entry.Name));
					if (entry.IsFile && entry.Name.EndsWith(".ab") && (!file.Exists || file.Length != entry.Size))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
