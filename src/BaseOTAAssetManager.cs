/*
 * Makes named assets available at runtime, either straight from the resource index or after
 * fetching their package file into a cache folder. The last path segment of a URL is the local
 * file name. A cached .pck that PckChecker reports as needing an update is unzipped; otherwise the
 * file is downloaded through one shared BestHTTP-based downloader. Both completion paths reload
 * the resource index before handing control on, so the asset lookup or batch callback runs after
 * the rebuild. Showloading-type requests raise a shared counter when they start and lower it when
 * they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Nova;
using Nova.Resource;
using UnityEngine;
public class BaseOTAAssetManager : Singleton<BaseOTAAssetManager>
{
    /// <summary>
    /// Rebuilt from the CleaningManager server URL and request path on every read, so later changes
    /// to either are picked up.
    /// </summary>
    public static string OTA_AssetBundle_Url { get { return CleaningManager.syncServerURL + CleaningManager.reqAssetBundle; } }

    /// <summary>
    /// Number of showloading-type fetches started minus those finished; only the three _Showloading
    /// types move it, so each CheckShowLoading must be matched by a CheckHideLoading of the same
    /// type.
    /// </summary>
    private int _loadingCount = 0;

    protected virtual void GetAsset(string assetName, string url, int version, AssetLoadListener callback, OTADownloaderType type)
    {
        string filename = null;
        if (url.LastIndexOf('/') + 1 > url.Length - 1)
        {
            Nova.HDebug.LogError("The url format is not right :" + url);
            return;
        }
        filename = url.Substring(url.LastIndexOf('/') + 1);
        // Assets the resource index already maps to a bundle skip all file work and load at once.
        if (!IsLocalExistAsset(assetName))
        {
            if (Singleton<PckChecker>.Get().CacheResFolder == null)
            {
                Debug.LogError("Cache Res Folder is null!");
                return;
            }

            string savePath = Path.Combine(Singleton<PckChecker>.Get().CacheResFolder, filename);
            CheckShowLoading(type);
            // A file that DownloadChecker still lists takes the download branch even when it
            // exists on disk.
            if (File.Exists(savePath) && Singleton<PckChecker>.Get().IsLocalPckNeedUpdate(filename) && !Singleton<DownloadChecker>.Get().Contains(filename) && savePath.Contains(".pck"))
            {
                Singleton<PckChecker>.Get().ziper.ExecuteUnZip(savePath, delegate(object arg)
                {
                    CheckHideLoading(type);
                    // ReloadResIdx runs before GetAssetAsync, so the lookup happens against the
                    // rebuilt index.
                    ResMgr.Get().ReloadResIdx();
                    ResMgr.Get().GetAssetAsync(assetName, callback);
                }, null, ZipThreadType.ONE);
            }
            else
            {
                // A leftover file is deleted only for non-resume types; resume types (see
                // IsResumeDownload) leave it in place for the downloader.
                if (Singleton<DownloadChecker>.Get().Contains(filename) && File.Exists(savePath) && !IsResumeDownload(type))
                {
                    File.Delete(savePath);
                }
                _downloader.Request(filename, url, 1, delegate(object arg)
                {
                    CheckHideLoading(type);
                    ResMgr.Get().ReloadResIdx();
                    ResMgr.Get().GetAssetAsync(assetName, callback);
                }, type);
            }
        }
        else
        {
            ResMgr.Get().GetAssetAsync(assetName, callback);
        }
    }

    /// <summary>
    /// urlCount counts down once per URL as each one finishes, whether it is skipped as current,
    /// unzipped or downloaded, and callback fires when the count reaches 0. For example, with three
    /// URLs and one current, the loop takes it from 3 to 2 and the two async completions take it to
    /// 1 and then 0. When every package is current, callback runs synchronously inside the loop.
    /// </summary>
    public virtual void GetAssetList(List<string> urlList, int version, Action callback, OTADownloaderType type)
    {
        int urlCount = urlList.Count;
        foreach (string url in urlList)
        {
            string filename = null;
            if (url.LastIndexOf('/') + 1 > url.Length - 1)
            {
                Debug.LogError("The url format is not right :" + url);
                return;
            }
            filename = url.Substring(url.LastIndexOf('/') + 1);
            string savePath = Path.Combine(Singleton<PckChecker>.Get().CacheResFolder, filename);
            // Unlike GetAsset, the choice here rests on IsLocalPckNeedUpdate, not on whether the
            // resource index already knows an asset.
            if (!Singleton<PckChecker>.Get().IsLocalPckNeedUpdate(filename))
            {
                urlCount--;
                if (urlCount == 0)
                {
                    callback();
                }
            }
            else
            {
                CheckShowLoading(type);
                if (File.Exists(savePath) && !Singleton<DownloadChecker>.Get().Contains(filename) && savePath.Contains(".pck"))
                {
                    Singleton<PckChecker>.Get().ziper.ExecuteUnZip(savePath, delegate(object arg)
                    {
                        ResMgr.Get().ReloadResIdx();
                        urlCount--;
                        if (urlCount == 0)
                        {
                            callback();
                        }
                        CheckHideLoading(type);
                    }, null, ZipThreadType.ONE);
                }
                else
                {
                    if (Singleton<DownloadChecker>.Get().Contains(filename) && File.Exists(savePath) && !IsResumeDownload(type))
                    {
                        File.Delete(savePath);
                    }
                    _downloader.Request(filename, url, 1, delegate(object arg)
                    {
                        ResMgr.Get().ReloadResIdx();
                        urlCount--;
                        if (urlCount == 0)
                        {
                            callback();
                        }
                        CheckHideLoading(type);
                    }, type);
                }
            }
        }
    }
    
    /// <summary>
    /// True for the four EnableResume types, with or without showloading.
    /// </summary>
    public static bool IsResumeDownload(OTADownloaderType type)
    {
        if (type == OTADownloaderType.NormalEnableResume || type == OTADownloaderType.PckEnableResume ||
            type == OTADownloaderType.NormalEnableResume_Showloading || type == OTADownloaderType.PckEnableResume_Showloading)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pck_Showloading counts toward loading although it is not a resume type.
    /// </summary>
    public void CheckShowLoading(OTADownloaderType type, string param = "")
    {
        if (type == OTADownloaderType.NormalEnableResume_Showloading
            || type == OTADownloaderType.Pck_Showloading
            || type == OTADownloaderType.PckEnableResume_Showloading)
        {
            _loadingCount++;
        }
    }

    public void CheckHideLoading(OTADownloaderType type)
    {
        if (type == OTADownloaderType.NormalEnableResume_Showloading
            || type == OTADownloaderType.Pck_Showloading
            || type == OTADownloaderType.PckEnableResume_Showloading)
        {
            _loadingCount--;
        }
    }

    /// <summary>
    /// Both a null and an empty bundle name mean the asset is absent.
    /// </summary>
    public bool IsLocalExistAsset(string assetName)
    {
        if (string.IsNullOrEmpty(ResMgr.Get().ResIdxMap.GetBundle(assetName)))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Forwards the pause state to the shared downloader.
    /// </summary>
    public virtual void OnApplicationResume(bool isPause)
    {
        _downloader.OnApplicationResume(isPause);
    }
    /// <summary>
    /// One downloader is shared by every request made through this singleton.
    /// </summary>
    private BestHttpDownloader _downloader = new BestHttpDownloader();

}
