/*
 * Keeps a registry of plugin DLLs that contain Component or Skin subclasses, keyed by full path
 * and mapped to the file name without extension. Load checks each type in a DLL and registers
 * component types with Components and skin types with Skin, while Unload undoes that per type and
 * drops the path. Reload snapshots the registry into a cache, loads the DLLs in each subdirectory
 * of the startup folder except "plugins", then unloads each cached path that does not sit directly
 * in the startup folder. Load removes paths it already knows from that cache, so they survive the
 * Reload.
 */
using System.Reflection;
using MelmeZo.Forms;
using System;
using System.Windows.Forms;
using MelmeZo.Controls;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MelmeZo.Interfaces;

namespace MelmeZo
{
	public class Assemblies
	{
		static Dictionary<String, string> mAssemblies = new Dictionary<String, string>();
		static Dictionary<String, string> mAssembliesCache = null;

		/// <summary>
		/// Searches depth-first: Path itself is checked first, then each subdirectory is searched
		/// recursively in enumeration order, and the first match is returned, or null if none is
		/// found.
		/// </summary>
		static string FindFile(string Path, string Filename)
		{
			string file = System.IO.Path.Combine(Path, Filename);
			if (File.Exists(file))
				return file;
			else
			{
				DirectoryInfo d;
				DirectoryInfo[] ds = new DirectoryInfo(Path).GetDirectories();
				for (int i = 0; i < ds.Length; i++)
				{
					d = ds[i];
					file = FindFile(d.FullName, Filename);
					if (file != null)
						return file;
				}
				return null;
			}
		}
		static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
		{
			String name = args.Name;
			if (name.IndexOf(",") > 0) name = name.Substring(0, name.IndexOf(","));

			String filename;

			filename = FindFile(Application.StartupPath, name + ".dll");
			if (filename != null)
				return Assembly.LoadFrom(filename);
			return null;
		}

		/// <summary>
		/// Must run before any type from a plugin DLL needs a dependency that is not in the default
		/// probing paths.
		/// </summary>
		internal static void Init()
		{
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);
		}

		/// <summary>
		/// Add an assembly
		/// </summary>
		static void Add(string filename)
		{
			if (!mAssemblies.ContainsKey(filename))
			{
				mAssemblies.Add(filename, System.IO.Path.GetFileNameWithoutExtension(filename));
			}
		}

		/// <summary>
		/// A load failure is written to debug output and turned into null, so callers skip the
		/// file.
		/// </summary>
		static Assembly GetAssembly(string filename, bool LoadDirectly)
		{
			try
			{
				return Assembly.LoadFile(filename);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.Message);
				return null;
			}
		}

		public static IList<string> AssemblyFiles
		{
			get
			{
				return new List<string>(mAssemblies.Keys);
			}
		}
		/// <summary>
		/// Load an assembly
		/// </summary>
		public static bool Load(string Filename, bool LoadDirectly)
		{
			// A path already registered is not loaded again; during Reload it is instead taken out
			// of the cache, so Reload will not unload it.
			if (!mAssemblies.ContainsKey(Filename))
			{
				// Any exception from loading or from GetTypes is swallowed, and the method still
				// returns true.
				try
				{
					Assembly assembly = GetAssembly(Filename, LoadDirectly);
					if (assembly != null)
					{
						Type t, Basetype;
						Type[] types = assembly.GetTypes();
						for (int i = 0; i < types.Length; i++)
						{
							t = types[i];
							Basetype = typeof(Component);
							if (t.IsSubclassOf(Basetype))
							{
								// Add ignores duplicates, so a DLL with several component types is
								// registered once.
								Add(Filename);

								Components.Add(Filename, t.FullName, t);
								// AutoStart components are created at once only when the
								// application is not booting.
								if (!ExceptionHandler.IsMelmeZoBooting)
								{
									if (t.GetInterface(typeof(AutoStart).FullName) != null)
									{
										// Das Objekt erstellen
										Components.GetComponent(t.FullName);
									}
								}
							}
							else
								// skin
								if (t.IsSubclassOf(typeof(Skin)))
								{
									Add(Filename);
									Skin.Add(Filename, t.FullName, t);
								}

						}
					}
				}
				catch { }
			}
			else
				if (mAssembliesCache != null && mAssembliesCache.ContainsKey(Filename))
					mAssembliesCache.Remove(Filename);
			return true;
		}

		public static bool UnloadDirectory(String Path)
		{
			DirectoryInfo di = new DirectoryInfo(Path);
			FileInfo fi;
			FileInfo[] fis = di.GetFiles("*.dll");
			for (int i = 0; i < fis.Length; i++)
			{
				fi = fis[i];
				Unload(fi.FullName);
			}
			return true;
		}

		public static bool Unload(string AssemblyFile)
		{
			// The file is loaded again only to list its types; the path is removed from the
			// registry even if that load fails.
			Assembly assembly = GetAssembly(AssemblyFile, false);
			if (assembly != null)
			{
				Type t;
				Type[] types = assembly.GetTypes();
				for (int i = 0; i < types.Length; i++)
				{
					t = types[i];
					if (t.IsSubclassOf(typeof(Component)))
						Components.Unload(t);
					else if (t.IsSubclassOf(typeof(Skin)))
						Skin.Unload(t);
				}
			}
			if (mAssemblies.ContainsKey(AssemblyFile))
				mAssemblies.Remove(AssemblyFile);
			return true;
		}

		public static bool LoadDirectory(DirectoryInfo di, bool LoadDirectly)
		{
			FileInfo fi;
			FileInfo[] fis = di.GetFiles("*.dll");
			for (int i = 0; i < fis.Length; i++)
			{
				fi = fis[i];
				Load(fi.FullName, LoadDirectly);
			}
			return true;
		}

		public static void Reload()
		{
			// A snapshot of everything loaded before the reload; the entries still left after the
			// scans are the candidates for unloading.
			mAssembliesCache = new Dictionary<String, String>(mAssemblies);
			DirectoryInfo di = new DirectoryInfo(Application.StartupPath);

			foreach (DirectoryInfo d in di.GetDirectories())
			{
				// Only direct subdirectories are scanned, and "plugins" is skipped; DLLs in the
				// startup folder itself are not loaded here.
				if (d.FullName != Path.Combine(di.FullName, "plugins"))
				{
					LoadDirectory(d, false);
				}
			}
			foreach (KeyValuePair<string, string> f in mAssembliesCache)
			{
				// Entries that sit directly in the startup folder are kept even if they were not
				// reloaded.
				if (Path.GetDirectoryName(f.Key) != Application.StartupPath)
					Unload(f.Key);
			}
			mAssembliesCache = null;
		}
	}
}
