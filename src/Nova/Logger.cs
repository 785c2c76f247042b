/*
 * Holds a static file stream and writer for a log file, plus public entry points for messages,
 * warnings, errors and exceptions that have empty bodies. Only CreateOutLog touches the file: it
 * opens a file named from the current time and writes a header line.
 */
using UnityEngine;
using System;
using System.IO;

namespace Nova
{
	class Logger 
	{
		/// <summary>
		/// Severity levels numbered 0 to 3.
		/// </summary>
		public enum log_type
		{
			ty_normal = 0,
			ty_warning = 1,
			ty_error = 2,
			ty_exception = 3,
		}

		static FileStream outStream;
		static StreamWriter writer;

		public static void Start()
		{
		}

		public static void Shutdown()
		{
		}


		public static void LogMsg(string msg)
		{
		}

		public static void LogWarning(string warning)
		{
		}

		public static void LogError(string error)
		{
		}

		public static void LogException(Exception ex)
		{
		}

		public static void LogException(Exception ex, string msg)
		{
		}

		static void Log(string msg, log_type ty)
		{
		}

		static void Console(string msg, log_type ty)
		{
		}


		static void CreateOutLog()
		{
			DateTime now = DateTime.Now;

			// Time parts are not zero-padded, and the relative name resolves against the current
			// working directory.
			string outLog = "abyss-" + now.Year + "-" + now.Month + "-" + now.Day + "-" + now.Hour + "-" + now.Minute + "-" + now.Second + ".log";

			// FileMode.Create overwrites an existing file, for example when two calls fall within
			// the same second.
			outStream = new FileStream(outLog, FileMode.Create);

			writer = new StreamWriter(outStream);

			// StreamWriter buffers output, so this header reaches disk only after a flush or
			// close.
			writer.Write("begin log ---------------------------\n");
		}
	}

}
