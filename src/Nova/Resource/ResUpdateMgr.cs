/*
 * Downloads a queue of resource URLs one at a time into a cache folder, and merges downloaded
 * index and map files into existing ones. StartUpdate fixes the total count and starts the first
 * download. Each successful finish writes the file, counts it, removes the head of the queue and
 * starts the next, until the total is reached and the completed-update handler runs. A download
 * that ends with status -2 only calls the error handler and leaves its URL at the head, where
 * ReStartUpdate picks it up again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Nova.Net;

namespace Nova.Resource
{
	// 热更新资源的管理类
	public class ResUpdateMgr : Singleton<ResUpdateMgr>
	{
        public delegate void CompletedDownloadHandler(string filename);

        public delegate void CompletedUpdateHandler();

        public delegate void ErrorDownloadHandler(string filename, DownloadException e);

        public delegate void ProgressHandler(string filename, float progress);

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string CacheFolder
        {
            get { return cacheFolder; }
            set { cacheFolder = value; }
        }

        public List<string> DownloadFiles
        {
            get { return this.downloadFiles; }
        }

        public DownloadMgr downloader
        {
            get { return _downloader; }
            set { _downloader = value; }
        }

        public bool IsDownloadFinish
        {
            get { return this.isDownloadFinish; }
        }

        public bool IsUpdating
        {
            get { return this.isUpdating; }
        }

        public double Rate
        {
            get { return this.rate; }
        }

        public int TotalDownloadCount
        {
            get { return this.totalDownloadCount; }
        }

        public int CompletedDownloadCount
        {
            get { return this.completedDownloadCount; }
        }

        public int CurrentDownloadIndex
        {
            get { return this.currentDownloadIndex; }
        }

        /// <summary>
        /// Built from the head of downloadFiles, because finished URLs are removed from the front.
        /// Indexing an empty list throws ArgumentOutOfRangeException, which GetProgress avoids by
        /// checking the count first.
        /// </summary>
        public string CurrentFilename
        {
            get
            {
                return Path.GetFileName(downloadFiles[0]);
            }
        }

        private string name = string.Empty;

        private string cacheFolder = string.Empty;

        private CompletedUpdateHandler completedUpdaeHandler;

        private CompletedDownloadHandler completedDownloadHandler;

        private ErrorDownloadHandler errorDownloadHandler;

        private ProgressHandler progressHandler;

        /// <summary>
        /// Maps a relative path to the md5 field. LoadIndexFile fills it and SaveIndexFile writes
        /// it out.
        /// </summary>
        private Dictionary<string, string> dicResMap;

        /// <summary>
        /// Pending download URLs. StartDownloadNext always downloads the head, and OnDownloadFinish
        /// removes the head only after a successful write.
        /// </summary>
        private List<string> downloadFiles;

        private DownloadMgr _downloader = new DownloadMgr();
        
        private bool isDownloadFinish;
        private bool isUpdating;

        private double rate;

        /// <summary>
        /// totalDownloadCount is fixed when StartUpdate runs, so URLs added later are not counted
        /// until StartUpdate is called again.
        /// </summary>
        private int totalDownloadCount;
        private int completedDownloadCount;
        /// <summary>
        /// Set to the number of completed downloads when each download starts, so it is 2 while the
        /// third URL is downloading.
        /// </summary>
        private int currentDownloadIndex;

		public ResUpdateMgr()
		{
			this.dicResMap = new Dictionary<string, string>();

            this.downloadFiles = new List<string>();
        }

        public void SetCompleteUpdateHandler(CompletedUpdateHandler handler)
        {
            this.completedUpdaeHandler = handler;
        }

        public void SetCompleteDownloadHandler(CompletedDownloadHandler handler)
        {
            this.completedDownloadHandler = handler;
        }

        public void SetErrorDownloadHandler(ErrorDownloadHandler handler)
        {
            this.errorDownloadHandler = handler;
        }

        public void SetProgressHandler(ProgressHandler handler)
        {
            this.progressHandler = handler;
        }

        #region 索引
        /// <summary>
        /// Each line needs at least four comma-separated fields: field 0 is stored as md5 and field
        /// 3 as the path key, so "abc,x,y,dir/a.ab" maps "dir/a.ab" to "abc". Dictionary.Add throws
        /// ArgumentException on a repeated path, whether within one file or across two loads.
        /// </summary>
        public bool LoadIndexFile(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return false;
            }

            using (StreamReader file = new StreamReader(filepath))
            {
                if (file == null)
                {
                    return false;
                }

                string line = "";
                while ((line = file.ReadLine()) != null)
                {
                    string[] fields = line.Trim().Split(',');
                    if (fields.Length != 0 && fields.Length >= 4)
                    {
                        string md5 = fields[0].Trim();
                        string relativePath = fields[3].Trim();
                        this.dicResMap.Add(relativePath, md5);
                    }
                }
            }

            return true;
        }

        public bool SaveIndexFile(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return false;
            }

            if (this.dicResMap == null)
            {
                return false;
            }

            // Writes one line per entry as the md5, three commas and the path, such as
            // "abc,,,dir/a.ab", which LoadIndexFile reads back from fields 0 and 3.
            File.WriteAllLines(filepath, new List<string>(this.dicResMap.Keys).ConvertAll(path => this.dicResMap[path] + ",,," + path));
            return true;
        }
        #endregion
		
		// 添加要下载的资源文件
		public void AddDownloadRes(string uri)
		{
			// Empty URLs are ignored, while duplicates are kept and would be downloaded twice.
			if(string.IsNullOrEmpty(uri))
			{
				return;
			}

            if (this.downloadFiles != null)
            {
                this.downloadFiles.Add(uri);
            }
		}
		
		/// <summary>
		/// Adds the elements as they are; unlike the single-URL overload, null or empty entries
		/// inside the array are not filtered out.
		/// </summary>
		public void AddDownloadRes(string[] uriArray)
		{
			if(uriArray == null || uriArray.Length == 0)
			{
				return;
			}
			
			if (this.downloadFiles != null)
            {
                this.downloadFiles.AddRange(uriArray);
            }
		}

        public bool CheckUpdate()
        {
            return true;
        }

        /// <summary>
        /// Resets the counters from the current queue length. With an empty queue the total is
        /// zero, so nothing starts and the completed-update handler is not called.
        /// </summary>
        public void StartUpdate()
        {
            this.totalDownloadCount = this.downloadFiles.Count;
            this.completedDownloadCount = 0;
            this.currentDownloadIndex = 0;

            if (this.HasDownloadNext())
            {
                this.StartDownloadNext();
            }
        }

        /// <summary>
        /// Continues from the current counters without resetting them, so a URL left at the head
        /// after a failed download is requested again.
        /// </summary>
        public void ReStartUpdate()
        {
            if (this.HasDownloadNext())
            {
                this.StartDownloadNext();
            }
        }
		
		public bool IsNeedUpdate()
		{
			return this.downloadFiles.Count > 0;
		}

		public void ClearUpdate()
		{
		}

        /// <summary>
        /// True while fewer downloads have completed than were counted at StartUpdate: a total of 3
        /// with 2 completed gives true, and with 3 completed gives false.
        /// </summary>
        private bool HasDownloadNext()
        {
            if (this.totalDownloadCount > 0 && this.totalDownloadCount > this.completedDownloadCount)
            {
                return true;
            }

            return false;
        }

        private void StartDownloadNext()
        {
            this.currentDownloadIndex = this.completedDownloadCount;
            string url = this.downloadFiles[0];
            string filename = Path.GetFileName(url);
            Uri uri = new Uri(url);
            string subdir = uri.Scheme + "://" + uri.Authority + uri.AbsolutePath.Substring(0, uri.AbsolutePath.LastIndexOf("/"));
            this._downloader.Download(filename, subdir, this.OnDownloadFinish, this.OnProgress);
        }

        private void RemoveDownloadedUri()
        {
            if (this.downloadFiles.Count > 0)
            {
                this.downloadFiles.RemoveAt(0);
            }
        }

        private void CompleteDownloadUri(string name)
        {
            this.completedDownloadCount++;
            if (this.completedDownloadHandler != null)
            {
                this.completedDownloadHandler(name);
            }
        }

        /// <summary>
        /// current task progress
        /// </summary>
        /// <returns></returns>
        public float GetProgress()
        {
            // With an empty queue this returns 1 if a batch was started and fully completed, and 0
            // otherwise; with files queued it asks the downloader for the head file's progress.
            if (this.downloadFiles.Count == 0)
            {
                return (this.totalDownloadCount > 0 && this.completedDownloadCount >= this.totalDownloadCount) ? 1f : 0f;
            }
            return this._downloader.GetProgress(this.CurrentFilename);
        }

        private void OnDownloadFinish(string name, DownloadStatus st)
        {
            if (st.status == 0)
            {
                string filename = Path.GetFileName(name);
                string filepath = Path.Combine(this.cacheFolder, filename);

                // FileMode.Create overwrites any file of the same name in cacheFolder. Afterwards
                // the count is raised and the head URL removed before the next download is chosen,
                // because StartDownloadNext reads the head of the queue.
                var fs = new FileStream(filepath, FileMode.Create, FileAccess.Write);

                fs.Write(st.result, 0, st.result.Length);

                fs.Flush();
                fs.Close();
                
                CompleteDownloadUri(filename);
                RemoveDownloadedUri();
                if (this.HasDownloadNext())
                {
                    this.StartDownloadNext();
                }
                else
                {
                    if (this.completedUpdaeHandler != null)
                    {
                        this.completedUpdaeHandler();
                    }
                }
            }
            else if (st.status == -2)
            {
                // Status -2 reports the error and ends the chain: the URL stays queued and no next
                // download starts. Any other non-zero status does nothing here.
                if (this.errorDownloadHandler != null)
                {
                    string filename = Path.GetFileName(name);
                    this.errorDownloadHandler(filename, st.error);
                }
            }
        }

        private void OnProgress(string filename, float progress)
        {
            if (this.progressHandler != null)
            {
                this.progressHandler(filename, progress);
            }
        }

		/// <summary>
		/// Loads both files, merges the second into the first, and saves the result over filePath1.
		/// Any failure returns false, and filePath1 is written only after both loads succeed.
		/// </summary>
		public bool MergeConfigIndexFile(string filePath1, string filePath2)
		{
            if (!File.Exists(filePath1) || !File.Exists(filePath2))
            {
                Debug.LogError("Not exist path filePath1 = " + filePath1 + ", or filePath2=" + filePath2);
                return false;
            }

            ResIdxFile indexFile1 = new ResIdxFile();
			if (!indexFile1.Load(filePath1))
			{
				Debug.Log("ERROR:MergeConfigIndexFile, load config index file error! file path = " + filePath1);
				return false;
			}
			ResIdxFile indexFile2 = new ResIdxFile();
			if (!indexFile2.Load(filePath2))
			{
				Debug.Log("ERROR:MergeConfigIndexFile, load config index file error! file path = " + filePath2);
				return false;
			}
            indexFile1.MergeWith(indexFile2, true);
            if (!indexFile1.Save(filePath1))
			{
				Debug.Log("ERROR:OnCompletedDownload, save config index file error! file path = " + filePath1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Follows the same load, merge and save sequence as MergeConfigIndexFile, applied to asset
		/// map files.
		/// </summary>
		public bool MergeAssetMapFile(string filePath1, string filePath2)
		{
            if (!File.Exists(filePath1) || !File.Exists(filePath2))
            {
                Debug.LogError("newAssetMapPath is not exist!" + filePath1 + ", " + filePath2);
                return false;
            }

            ResAssetMapFile assetFile1 = new ResAssetMapFile();
			if (!assetFile1.Load(filePath1))
			{
				Debug.Log("ERROR:MergeAssetMapFile, load asset map file error! file path = " + filePath1);
				return false;
			}
			ResAssetMapFile assetFile2 = new ResAssetMapFile();
			if (!assetFile2.Load(filePath2))
			{
				HDebug.Log("ERROR:MergeAssetMapFile, load asset map file error! file path = " + filePath2);
				return false;
			}
            assetFile1.MergeWith(assetFile2, true);
			if (!assetFile1.Save(filePath1))
			{
				Debug.Log("ERROR:MergeAssetMapFile, save asset map file error! file path = " + filePath1);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Follows the same sequence for bundle map files, but returns false without logging when
		/// either file is missing.
		/// </summary>
		public bool MergeBundleMapFile(string filePath1, string filePath2)
		{
            if (!File.Exists(filePath1) || !File.Exists(filePath2))
            {
                return false;
            }

            ResBundleMapFile bundleFile1 = new ResBundleMapFile();
			if (!bundleFile1.Load(filePath1))
			{
				Debug.Log("ERROR:MergeBundleMapFile, load bundle map file error! file path = " + filePath1);
				return false;
			}
			ResBundleMapFile bundleFile2 = new ResBundleMapFile();
			if (!bundleFile2.Load(filePath2))
			{
				Debug.Log("ERROR:MergeBundleMapFile, load bundle map file error! file path = " + filePath2);
				return false;
			}
            bundleFile1.MergeWith(bundleFile2, true);
			if (!bundleFile1.Save(filePath1))
			{
				Debug.Log("ERROR:MergeBundleMapFile, save bundle map file error! file path = " + filePath1);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Follows the same sequence for bundle met files and also returns false without logging
		/// when either file is missing.
		/// </summary>
		public bool MergeBundleMetFile(string filePath1, string filePath2)
		{
            if (!File.Exists(filePath1) || !File.Exists(filePath2))
            {
                return false;
            }

            ResBundleMetFile metFile1 = new ResBundleMetFile();
			if (!metFile1.Load(filePath1))
			{
				Debug.Log("ERROR:MergeBundleMetFile, load bundle met file error! file path = " + filePath1);
				return false;
			}
			ResBundleMetFile metFile2 = new ResBundleMetFile();
			if (!metFile2.Load(filePath2))
			{
				Debug.Log("ERROR:MergeBundleMetFile, load bundle map met error! file path = " + filePath2);
				return false;
			}
            metFile1.MergeWith(metFile2, true);
			if (!metFile1.Save(filePath1))
			{
				Debug.Log("ERROR:MergeBundleMetFile, save bundle met file error! file path = " + filePath1);
				return false;
			}
			return true;
		}
	}
}
