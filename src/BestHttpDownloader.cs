using System;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using Nova;
using Nova.Resource;

/// <summary>
/// Downloads OTA files with BestHTTP into PckChecker.CacheResFolder. A .pck is unpacked there
/// before the callback, which then gets the SharpZipResult; another file's callback gets its path.
/// While a file downloads, DownloadChecker holds its name. A failed download is logged, keeps its
/// DownloadChecker mark and gets no callback; OnApplicationResume sends again those whose
/// connection broke.
/// </summary>
public class BestHttpDownloader
{
    private Dictionary<string, DownloadingFileInfo> _downloading = new Dictionary<string, DownloadingFileInfo>();

    public void Request(string fileName, string url, int version, Action<object> callback, OTADownloaderType type)
    {
        string savePath = Path.Combine(Singleton<PckChecker>.Get().CacheResFolder, fileName);
        DownloadingFileInfo info = new DownloadingFileInfo(fileName, savePath, type, url, version);
        info.request = new HTTPRequest(new Uri(url), (req, resp) =>
        {
            if (req.State != HTTPRequestStates.Finished || !resp.IsSuccess)
            {
                HDebug.LogError("download failed: " + url + ", " + (resp != null ? resp.StatusCode.ToString() : req.State.ToString()));
                return;
            }

            _downloading.Remove(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(savePath));
            File.WriteAllBytes(savePath, resp.Data);
            Singleton<DownloadChecker>.Get().Remove(fileName);
            if (savePath.EndsWith(".pck"))
            {
                Singleton<PckChecker>.Get().ziper.ExecuteUnZip(savePath, delegate(object arg) { callback(arg); }, null, ZipThreadType.ONE);
            }
            else
            {
                callback(savePath);
            }
        });
        _downloading[fileName] = info;
        Singleton<DownloadChecker>.Get().Add(fileName);
        info.request.Send();
    }

    public void OnApplicationResume(bool isPause)
    {
        if (isPause)
        {
            return;
        }

        foreach (DownloadingFileInfo info in _downloading.Values)
        {
            if (info.request.State > HTTPRequestStates.Finished)
            {
                info.request.Send();
            }
        }
    }
}
