using System;
using System.Collections.Generic;
using System.IO;

namespace MelmeZo
{
	/// <summary>
	/// The program's environment: its log, its command line and the system's removable media.
	/// </summary>
	public static partial class Environment
	{
		private static readonly object mLogLock = new object();

		/// <summary>
		/// Appends a time-stamped line to melmezo.log in the user's folder, and in debug mode to the
		/// console too. Any thread may log, before and after the main form exists.
		/// </summary>
		public static void Log(string text)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text;
			lock (mLogLock)
			{
				if (Runtime.DebugMode) Console.WriteLine(line);
				try
				{
					string file = Runtime._GetPersonalFile("melmezo.log");
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					File.AppendAllText(file, line + System.Environment.NewLine);
				}
				catch { }
			}
		}

		/// <summary>
		/// The process's arguments, with a leading '-' or '/' taken off.
		/// </summary>
		private static IEnumerable<string> Arguments
		{
			get
			{
				string[] args = System.Environment.GetCommandLineArgs();
				for (int i = 1; i < args.Length; i++)
					yield return args[i].TrimStart('-', '/');
			}
		}

		/// <summary>
		/// The key=value parameters: those handed to Read, overridden by the process's own.
		/// </summary>
		public class Parameters
		{
			private Dictionary<string, string> mValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			public void Read(string[] args)
			{
				foreach (string arg in args) Add(arg);
				foreach (string arg in Arguments) Add(arg);
			}

			private void Add(string arg)
			{
				int i = arg.IndexOf('=');
				if (i > 0) mValues[arg.Substring(0, i)] = arg.Substring(i + 1);
			}

			public bool ContainsKey(string key)
			{
				return mValues.ContainsKey(key);
			}

			public string this[string key]
			{
				get { return mValues.ContainsKey(key) ? mValues[key] : null; }
			}
		}

		public static readonly Parameters CommandLine = new Parameters();

		/// <summary>
		/// The bare flags of the command line, such as -debug.
		/// </summary>
		public static class Commands
		{
			public static bool IsSet(string command)
			{
				foreach (string arg in Arguments)
					if (string.Equals(arg, command, StringComparison.OrdinalIgnoreCase)) return true;
				return false;
			}
		}

		/// <summary>
		/// The mount points of removable media: the folders under /media and /media/$USER on Unix,
		/// the removable drives' roots elsewhere.
		/// </summary>
		public static string[] getRemoveableDrives()
		{
			List<string> drives = new List<string>();
			if (System.Environment.OSVersion.Platform == PlatformID.Unix)
			{
				string user = Path.Combine("/media", System.Environment.UserName);
				foreach (string dir in new string[] { "/media", user })
				{
					if (!Directory.Exists(dir)) continue;
					foreach (string mount in Directory.GetDirectories(dir))
						if (mount != user) drives.Add(mount);
				}
			}
			else
			{
				foreach (DriveInfo drive in DriveInfo.GetDrives())
					if (drive.DriveType == DriveType.Removable && drive.IsReady) drives.Add(drive.RootDirectory.FullName);
			}
			return drives.ToArray();
		}
	}
}
