using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nova.Resource;

/// <summary>
/// The names of the OTA files whose download has started and not finished, so a file of that name
/// in the cache folder is partial. Kept in downloading.txt in the cache folder, one name a line,
/// so it outlives a restart.
/// </summary>
public class DownloadChecker : Singleton<DownloadChecker>
{
    private string ListPath
    {
        get { return Path.Combine(Singleton<PckChecker>.Get().CacheResFolder, "downloading.txt"); }
    }

    public bool Contains(string fileName)
    {
        return Names().Contains(fileName);
    }

    public void Add(string fileName)
    {
        if (!Contains(fileName))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ListPath));
            File.AppendAllLines(ListPath, new[] { fileName });
        }
    }

    public void Remove(string fileName)
    {
        if (Contains(fileName))
        {
            File.WriteAllLines(ListPath, Names().Where(n => n != fileName));
        }
    }

    private List<string> Names()
    {
        return File.Exists(ListPath) ? File.ReadAllLines(ListPath).ToList() : new List<string>();
    }
}
