/*
 * Pairs an HTTP request with a progress value; holds no logic.
 */
using Nova.Zip;
using UnityEngine;
using Nova;
using BestHTTP;
using ICSharpCode.SharpZipLib.Zip;
using Control;
public class HttpDownloadingProgressInfo
{
    public HTTPRequest request;
    public float progress;
}
