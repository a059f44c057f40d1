using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace MelmeZo
{
	public static partial class Environment
	{
		/// <summary>
		/// The system's package manager, apt. Packages lists the program's own packages: those of
		/// the apt source in /etc/apt/sources.list.d/melmezo.list. Reading runs apt and dpkg
		/// directly; every change runs apt-get through sudo and waits for it.
		/// </summary>
		public class Ubuntu : IDisposable
		{
			public const string SourceList = "/etc/apt/sources.list.d/melmezo.list";

			public class Package
			{
				/// <summary>
				/// INSTALLED: installed; REMOVED: removed with its configuration left; NOTSET: never
				/// installed (or purged).
				/// </summary>
				public enum STATUS { INSTALLED, REMOVED, NOTSET }

				public string Name = "";
				public string Description = "";
				public string Maintainer = "";
				public string MaintainerEMail = "";
				public STATUS Status = STATUS.NOTSET;

				public string StatusText
				{
					get
					{
						switch (Status)
						{
							case STATUS.INSTALLED: return "Installed";
							case STATUS.REMOVED: return "Removed";
							default: return "Not installed";
						}
					}
				}

				public override string ToString()
				{
					return Name;
				}
			}

			private List<Package> mPackages = new List<Package>();

			public List<Package> Packages
			{
				get { return mPackages; }
			}

			/// <summary>
			/// Reads the packages of the program's source from apt's lists, then their dpkg status.
			/// No source file or no list read yet leaves the list empty.
			/// </summary>
			public void UpdateMelmeZoPackageList()
			{
				mPackages = new List<Package>();
				List<string> sources = new List<string>();
				if (File.Exists(SourceList))
				{
					foreach (string line in File.ReadAllLines(SourceList))
					{
						// "deb [options] URI suite [components]": the URI is the first word after
						// the options.
						string l = line.Trim();
						if (!l.StartsWith("deb ")) continue;
						l = l.Substring(4).Trim();
						if (l.StartsWith("[")) l = l.Substring(l.IndexOf(']') + 1).Trim();
						string[] words = l.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
						if (words.Length > 0) sources.Add(words[0].TrimEnd('/') + "/");
					}
				}
				if (sources.Count == 0) return;

				string targets = Run("apt-get", "indextargets --format \"$(URI)\t$(FILENAME)\" \"Created-By: Packages\"");
				foreach (string target in targets.Split('\n'))
				{
					string[] parts = target.Split('\t');
					if (parts.Length < 2 || !File.Exists(parts[1].Trim())) continue;
					foreach (string source in sources)
						if (parts[0].StartsWith(source))
						{
							ReadPackages(Run("/usr/lib/apt/apt-helper", "cat-file \"" + parts[1].Trim() + "\""));
							break;
						}
				}
				if (mPackages.Count == 0) return;

				string names = "";
				foreach (Package p in mPackages) names += " " + p.Name;
				// Unknown packages are left out of the output, so they stay NOTSET.
				foreach (string line in Run("dpkg-query", "-W -f \"${Package}\t${db:Status-Status}\n\"" + names).Split('\n'))
				{
					string[] parts = line.Split('\t');
					if (parts.Length < 2) continue;
					foreach (Package p in mPackages)
						if (p.Name == parts[0]) p.Status = ToStatus(parts[1].Trim());
				}
			}

			private static Package.STATUS ToStatus(string dpkgStatus)
			{
				switch (dpkgStatus)
				{
					case "installed": return Package.STATUS.INSTALLED;
					case "config-files": return Package.STATUS.REMOVED;
					default: return Package.STATUS.NOTSET;
				}
			}

			/// <summary>
			/// Adds each stanza of an apt Packages index once: Package, Maintainer ("Name
			/// &lt;mail&gt;") and the first line of Description.
			/// </summary>
			private void ReadPackages(string index)
			{
				Package p = null;
				foreach (string raw in (index + "\n").Split('\n'))
				{
					string line = raw.TrimEnd('\r');
					if (line.Length == 0)
					{
						if (p != null && p.Name.Length > 0 && mPackages.Find(x => x.Name == p.Name) == null) mPackages.Add(p);
						p = null;
						continue;
					}
					if (p == null) p = new Package();
					int i = line.IndexOf(':');
					if (i <= 0 || line[0] == ' ') continue;
					string value = line.Substring(i + 1).Trim();
					switch (line.Substring(0, i))
					{
						case "Package":
							p.Name = value;
							break;
						case "Description":
							p.Description = value;
							break;
						case "Maintainer":
							int m = value.IndexOf('<');
							if (m >= 0)
							{
								p.Maintainer = value.Substring(0, m).Trim();
								p.MaintainerEMail = value.Substring(m + 1).TrimEnd('>').Trim();
							}
							else
								p.Maintainer = value;
							break;
					}
				}
			}

			public void UpdateRepositories()
			{
				Sudo("apt-get update");
			}

			public void InstallPackage(Package p)
			{
				if (Sudo("apt-get -y install " + p.Name)) p.Status = Package.STATUS.INSTALLED;
			}

			/// <summary>
			/// Removes the package but keeps its configuration, so it becomes REMOVED.
			/// </summary>
			public void UnInstallPackage(Package p)
			{
				if (Sudo("apt-get -y remove " + p.Name)) p.Status = Package.STATUS.REMOVED;
			}

			public void UpgradePackage(Package p)
			{
				Sudo("apt-get -y install --only-upgrade " + p.Name);
			}

			/// <summary>
			/// Upgrades every installed package of the program's source.
			/// </summary>
			public void UpgradePackage()
			{
				string names = "";
				foreach (Package p in mPackages)
					if (p.Status == Package.STATUS.INSTALLED) names += " " + p.Name;
				if (names.Length > 0) Sudo("apt-get -y install --only-upgrade" + names);
			}

			public void UpdateSystem()
			{
				UpdateRepositories();
				Sudo("apt-get -y dist-upgrade");
			}

			/// <summary>
			/// Runs "sudo ARGS", waits for it and tells whether it succeeded.
			/// </summary>
			private static bool Sudo(string args)
			{
				Log("sudo " + args);
				try
				{
					using (Process p = Process.Start(new ProcessStartInfo("sudo", args) { UseShellExecute = false }))
					{
						p.WaitForExit();
						return p.ExitCode == 0;
					}
				}
				catch (Exception e)
				{
					Log("sudo failed: " + e.Message);
					return false;
				}
			}

			/// <summary>
			/// Runs a program and returns what it printed; "" when it cannot be started.
			/// </summary>
			private static string Run(string file, string args)
			{
				try
				{
					ProcessStartInfo psi = new ProcessStartInfo(file, args);
					psi.UseShellExecute = false;
					psi.RedirectStandardOutput = true;
					psi.RedirectStandardError = true;
					using (Process p = Process.Start(psi))
					{
						p.ErrorDataReceived += delegate { };
						p.BeginErrorReadLine();
						string output = p.StandardOutput.ReadToEnd();
						p.WaitForExit();
						return output;
					}
				}
				catch (Exception e)
				{
					Log(file + " failed: " + e.Message);
					return "";
				}
			}

			public void Dispose()
			{
				mPackages.Clear();
			}
		}
	}
}
