using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace Nova.Zip
{
	/// <summary>
	/// Unpacks zip files with SharpZipLib off the frame loop, then calls the handler back on the
	/// frame loop with a SharpZipResult. A job's extraction starts only after the handler of the
	/// job before it has run.
	/// </summary>
	public class Ziper
	{
		private Task _worker = Task.CompletedTask;

		/// <summary>
		/// outPath null unpacks beside the zip file.
		/// </summary>
		public void ExecuteUnZip(string srcPath, UnZipCompletedHandler handler, string outPath, ZipThreadType threadType)
		{
			ZipFileEntry entry = new ZipFileEntry();
			entry.name = Path.GetFileName(srcPath);
			entry.fullPath = Path.GetFullPath(srcPath);
			entry.type = (int)threadType;
			entry.srcPath = srcPath;
			entry.outPath = outPath ?? Path.GetDirectoryName(entry.fullPath);
			entry.handler = handler;

			SharpZipResult result = new SharpZipResult();
			result.name = entry.name;
			result.outPath = entry.outPath;
			Task task = _worker.ContinueWith(t => UnZip(entry, result));
			TaskCompletionSource<bool> handled = new TaskCompletionSource<bool>();
			_worker = handled.Task;
			Coroutines.Run(WaitUnZip(task, entry, result, handled));
		}

		private void UnZip(ZipFileEntry entry, SharpZipResult result)
		{
			try
			{
				new FastZip().ExtractZip(entry.srcPath, entry.outPath, null);
				result.zs = ZipStatus.Success;
				result.progress = 1;
			}
			catch (Exception e)
			{
				result.zs = ZipStatus.Fail;
				result.message = e.Message;
			}
		}

		private IEnumerator WaitUnZip(Task task, ZipFileEntry entry, SharpZipResult result, TaskCompletionSource<bool> handled)
		{
			while (!task.IsCompleted)
			{
				yield return null;
			}

			if (result.zs == ZipStatus.Fail)
			{
				HDebug.LogError("unzip failed: " + entry.srcPath + ", " + result.message);
			}
			try
			{
				if (entry.handler != null)
				{
					entry.handler(result);
				}
			}
			finally
			{
				handled.SetResult(true);
			}
		}
	}
}
