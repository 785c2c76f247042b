/*
 * Record of one file download: name, save path, type, URL, version and BestHTTP request, with a
 * clock started at construction to measure elapsed time.
 */
using BestHTTP;
using System;
using UnityEngine;

public class DownloadingFileInfo
{
    public string fileName;
    public string savePath;
    DateTime startTime;
    public OTADownloaderType downloadType;
    public HTTPRequest request;
    public string url;
    public int version;
    public DownloadingFileInfo(string fileName, string savePath, OTADownloaderType downloadType, string url, int version)
    {
        this.fileName = fileName;
        this.savePath = savePath;
        this.downloadType = downloadType;
        this.startTime = DateTime.Now;
        this.version = version;
        this.url = url;
    }

    /// <summary>
    /// Elapsed local time since this record was constructed.
    /// </summary>
    public TimeSpan GetDownloadTimeSpan()
    {
        return DateTime.Now - startTime;
    }
}
