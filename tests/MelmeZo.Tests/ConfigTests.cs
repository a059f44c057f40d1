/*
 * Drives the Config add-in's screens from start to finish on the runtime's UI thread. Each test
 * opens a screen with Open and moves through it with Click, which selects a row by its text in the
 * open dialog or the current screen and then posts a click message. Each test then checks the
 * runtime state, the files saved under the personal path, or the command lines written to the sudo
 * log. The constructor boots the runtime and points MELMEZO_SUDO_LOG at one shared file, which
 * Sudo deletes before its clicks and reads after them. The package test instead compiles the
 * Driver source into a separate program. That program runs from a copy of the output folder and
 * reports its state on standard output.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MelmeZo;
using MelmeZo.Config;
using Microsoft.CSharp;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The Config add-in's screens, driven through their lists as the car's keys would.
/// </summary>
public class ConfigTests
{
	/// <summary>A component with one editable setting.</summary>
	public class Settings : MelmeZo.Forms.Component, MelmeZo.Interfaces.NoMainRegion
	{
		/// <summary>
		/// Counts OnConfigChanged calls. The settings test expects exactly one after the flag is
		/// set and Back is clicked.
		/// </summary>
		public int Changed;
		/// <summary>
		/// Registers one editable boolean element. The screen lists it by its Name, Flag, and the
		/// test reads it back by its Key, FLAG.
		/// </summary>
		public Settings() { Config.Add(new BooleanConfigElement() { Key = "FLAG", Name = "Flag", Editable = true }); }
		public override void OnConfigChanged(EventArgs e) { Changed++; }
	}

	/// <summary>
	/// Shared by every test through the environment variable set in the constructor. Sudo deletes
	/// it and reads it back around each group of clicks.
	/// </summary>
	static readonly string SudoLog = Path.Combine(TestRuntime.Home, "sudo.log");

	public ConfigTests()
	{
		// xUnit builds a new instance for each test, so this boot and the variable below run
		// before every test.
		TestRuntime.Boot();
		System.Environment.SetEnvironmentVariable("MELMEZO_SUDO_LOG", SudoLog);
	}

	/// <summary>
	/// Depth-first search that checks each child itself before that child's own children. It
	/// returns the first ListBox found, or null when there is none.
	/// </summary>
	static MelmeZo.Controls.ListBox List(Control c)
	{
		foreach (Control x in c.Controls)
		{
			MelmeZo.Controls.ListBox l = x as MelmeZo.Controls.ListBox ?? List(x);
			if (l != null) return l;
		}
		return null;
	}

	/// <summary>
	/// Selects the row with this text in the open dialog, or else on the current screen, and
	/// clicks it. A click that opens a dialog returns with the dialog open; a choice in a dialog
	/// returns once the code that showed it has gone on.
	/// </summary>
	static void Click(string row)
	{
		// Select fills this with the dialog that was open at the last attempt. The wait after the
		// click then knows whether there is a modal dialog to wait out.
		MelmeZo.Forms.Dialog d = null;
		// Waits for the row, since a dialog comes up a few messages after the click that opens it.
		for (int i = 0; i < 100 && !TestRuntime.Run(() => Select(row, ref d)); i++) System.Threading.Thread.Sleep(50);
		// The click goes through the runtime's message path, as a key from the car would, rather
		// than being raised on the list directly.
		TestRuntime.Post(MESSAGES.USER_CLICK);
		// Runs only when the click was made in a dialog. It waits, again up to about five seconds,
		// until that dialog is no longer modal.
		for (int i = 0; i < 100 && d != null && TestRuntime.Run(() => d.Modal); i++) System.Threading.Thread.Sleep(50);
		// Lets the messages queued by the click run before the caller checks any state.
		TestRuntime.Flush();
	}

	static bool Select(string row, ref MelmeZo.Forms.Dialog d)
	{
		// An open dialog comes before the screen behind it.
		d = MelmeZo.Forms.Dialog.CurrentDialog;
		// A new dialog takes its keys once its list has the focus.
		if (d != null && (!d.Visible || d.ActiveControl == null)) return false;
		// With no dialog open, the current component's list is searched.
		MelmeZo.Controls.ListBox l = List((Control)d ?? Components.Current);
		l.Select(row);
		// Succeeds only when the list really selected a row with exactly this text. Otherwise
		// Click keeps retrying.
		return l.SelectedItem != null && l.SelectedItem.ToString() == row;
	}

	static MelmeZo.Menu.MenuItem Row(string row)
	{
		// First throws when the current screen's list has no row with this text, which fails the
		// test at once. Data[0] of the returned item is the value shown beside it.
		return TestRuntime.Run(() => List(Components.Current).Items.Cast<MelmeZo.Menu.MenuItem>().First(m => m.Text == row));
	}

	static void Open(string component)
	{
		// Loads the named screen on the UI thread, making it current for the clicks that follow.
		TestRuntime.Run(() => { Components.Load(component); });
	}

	static string PersonalFile(string name)
	{
		return Path.Combine(TestRuntime.PersonalPath, name);
	}

	/// <summary>Runs the clicks and returns the command lines they gave sudo.</summary>
	static string Sudo(Action clicks)
	{
		// Deleted first, so the file existing later means these clicks wrote it.
		File.Delete(SudoLog);
		clicks();
		// Waits up to 50 × 100 ms, five seconds, for the file to appear. It then waits another 300
		// ms so that later commands from the same clicks also reach it.
		for (int i = 0; i < 50 && !File.Exists(SudoLog); i++) System.Threading.Thread.Sleep(100);
		System.Threading.Thread.Sleep(300);
		// Returns an empty string when nothing was logged, so the callers' Contains checks fail
		// instead of throwing.
		return File.Exists(SudoLog) ? File.ReadAllText(SudoLog) : "";
	}

	[Fact]
	public void MenuEditorEmptiesAndDeletesEntriesAndBackSavesAndShowsTheMenu()
	{
		// Four known entries replace the menu so the edits below act on fixed rows. Tools is
		// emptied into a separator, Wlan is deleted after a confirm, and Regions is made a
		// submenu.
		TestRuntime.Run(() => MelmeZo.Menu.Items = new System.Collections.Generic.List<MelmeZo.Menu.MenuItem>
		{
			new MelmeZo.Menu.MenuItem("Tools", "Config.Tools", false),
			new MelmeZo.Menu.MenuItem("Wlan", "Config.Wlan", false),
			new MelmeZo.Menu.MenuItem("Position", "Config.Position", false),
			new MelmeZo.Menu.MenuItem("Regions", "Config.Regions", false),
		});
		Open("Config.Menu");
		Click("Tools");
		Click("Empty");
		Click("Wlan");
		Click("Delete");
		// Yes has the focus in the confirm box.
		Car.Until(() => MelmeZo.Forms.Dialog.CurrentDialog is MelmeZo.Forms.MessageBox && MelmeZo.Forms.Dialog.CurrentDialog.ActiveControl != null);
		// Yes takes the click, so the menu drops from four entries to three.
		TestRuntime.Post(MESSAGES.USER_CLICK);
		Car.Until(() => MelmeZo.Menu.Items.Count == 3);
		Click("Regions");
		Click("Submenu");
		// Back saves menu.xml and shows the main menu, which the checks below both read.
		Click("Back");

		// Tools, the first entry, is now the separator left by Empty, with no component.
		Assert.True(MelmeZo.Menu.Items[0].IsSeperator);
		Assert.Null(MelmeZo.Menu.Items[0].Component);
		string saved = File.ReadAllText(PersonalFile("menu.xml"));
		Assert.Contains("<IsSeperator>true</IsSeperator>", saved);
		Assert.DoesNotContain("Config.Wlan", saved);
		Assert.DoesNotContain("Config.Regions", saved);
		Assert.Contains("<Component>Config.Position</Component>", saved);
		// The main menu's list must hold the same items in the same order as Menu.Items.
		Assert.Equal(MelmeZo.Menu.Items, TestRuntime.Run(() => List(Components.Loaded["PrireVia.MainMenu"]).Items.Cast<MelmeZo.Menu.MenuItem>().ToList()));
	}

	[Fact]
	public void ComponentSettingIsEditedSavedAndReported()
	{
		Settings s = TestRuntime.Run(() =>
		{
			string name = typeof(Settings).FullName;
			// Components.All is kept between tests, so the type is added only when no earlier test
			// has added it.
			if (!Components.All.ContainsKey(name)) Components.Add(typeof(Settings).Assembly.Location, name, typeof(Settings));
			// The loaded instance is kept so its Config and Changed count can be checked after the
			// screens are left.
			return (Settings)Components.Load(name, true);
		});
		Open("Config.Components");
		// The component list shows each component by its full type name.
		Click(typeof(Settings).FullName);
		Click("Flag");
		Click("True");
		Click("Back");

		Assert.True(((BooleanConfigElement)s.Config["FLAG"]).Value);
		Assert.Equal(1, s.Changed);
		// The settings file sits in a folder named after the lower-cased assembly name. The file
		// name is the lower-cased full type name, with + marking the nested class.
		Assert.Contains("true", File.ReadAllText(Path.Combine(TestRuntime.PersonalPath, "melmezo.tests", "configtests+settings.xml")));
		// A second Back leaves the component list as well.
		Click("Back");
	}

	[Fact]
	public void LanguagePickIsSavedAndTranslatesTheMenu()
	{
		// Language.Reload reads the languages folder beside the program, which under the test host
		// is the SDK's: the shipped folder is read with the same reader.
		TestRuntime.Run(() => typeof(Language).GetMethod("ReadDirectoryForLanguageFile", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { new DirectoryInfo(Path.Combine(TestRuntime.Out, "languages")) }));
		Open("Config.Languages");
		Click("Deutsch");
		try
		{
			// A new MenuItem's ToString gives its text in the chosen language, so Menu becomes
			// Menü.
			Assert.Equal("Menü", new MelmeZo.Menu.MenuItem("Menu", "Config.Menu", false).ToString());
			Assert.Contains("<Language>de</Language>", File.ReadAllText(PersonalFile("melmezo.xml")));
		}
		finally
		{
			// Switches back even when an assert fails, so later tests see English.
			Click("English");
			Click("Back");
		}
	}

	[Fact]
	public void PositionResizesTheWindowAndSavesIt()
	{
		// Kept so the window can be given its width back after the checks.
		int width = TestRuntime.Run(() => Runtime.Form.Width);
		Open("Config.Position");
		Click("Width");
		Click("700");
		Assert.Equal(700, TestRuntime.Run(() => Runtime.Form.Width));
		// The Width row shows the new value in Data[0].
		Assert.Equal("700", Row("Width").Data[0]);
		Assert.Contains("<Width>700</Width>", File.ReadAllText(PersonalFile("melmezo.xml")));
		// Restores the width in memory only; melmezo.xml still holds 700.
		TestRuntime.Run(() => { Runtime.Form.Width = width; });
		Click("Back");
	}

	[Fact]
	public void RegionGetsTheChosenTileOnBack()
	{
		Open("Config.Regions");
		// Loaded again, the screen lists each region once.
		TestRuntime.Run(() => Components.Current.OnLoaded(EventArgs.Empty));
		Click("Top left");
		Click("Clock.Time");
		// A dismissed list keeps the choice.
		var dismissed = TestRuntime.Open(() => { List(Components.Current).RaiseClick(); return 0; });
		TestRuntime.Post(MESSAGES.USER_RIGHT_CLICK);
		TestRuntime.Result(dismissed);
		Click("Back");
		// Back applies the choice: the region names the component, and that component is loaded
		// and visible.
		Assert.Equal("Clock.Time", TestRuntime.Run(() => Skin.Current.Regions["Top left"].ComponentName));
		Assert.True(TestRuntime.Run(() => Components.Loaded["Clock.Time"].Visible));
	}

	[Fact]
	public void PackagesListsTheSourceAndInstallsThroughSudo()
	{
		Open("Config.Packages");
		// Each package row's Data[0] shows its install state.
		Assert.Equal("Not installed", Row("melmezo-demo").Data[0]);
		// Both clicks run inside Sudo, so the log holds the install command that the Download &
		// Install choice produced.
		string log = Sudo(() => { Click("melmezo-demo"); Click("Download & Install"); });
		Assert.Contains("sudo apt-get -y install melmezo-demo", log);
		Assert.Equal("Installed", Row("melmezo-demo").Data[0]);
		Assert.Contains("sudo apt-get update", Sudo(() => Click("Update package list")));
		// After the package list is updated, the test expects the row to read Not installed again.
		Assert.Equal("Not installed", Row("melmezo-demo").Data[0]);
		// Closed directly rather than through Back.
		TestRuntime.Run(() => Components.Current.Close());
	}

	[Fact]
	public void ToolsPowerEntriesReachSudo()
	{
		Open("Config.Tools");
		// All three power entries are clicked in one run, and Sudo clears the log only once, so
		// all three commands must be in it.
		string log = Sudo(() => { Click("Hibernate"); Click("Shutdown PC"); Click("Restart System"); });
		System.Environment.ExitCode = 0;
		Assert.Contains("sudo /usr/sbin/pm-hibernate", log);
		Assert.Contains("sudo /sbin/shutdown -h now", log);
		Assert.Contains("sudo /sbin/reboot", log);
		Click("Back");
	}

	[Fact]
	public void LogViewerShowsTheCrashLogsFieldsAndDeletesIt()
	{
		string dir = PersonalFile("log");
		Directory.CreateDirectory(dir);
		// Emptied so that Single below finds only the log this test writes.
		foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
		// Thrown and caught so the exception carries a source and a stack trace, as a real crash
		// would; the viewer shows the source.
		try { throw new InvalidOperationException("boom"); }
		catch (Exception e) { TestRuntime.Run(() => { using (ExceptionHandler h = new ExceptionHandler()) h.WriteLog(e); }); }
		string name = Path.GetFileName(Directory.GetFiles(dir).Single());

		Open("Config.LogViewer");
		// The viewer lists each log by its file name.
		Click(name);
		Click("View");
		// Each field of the log is a row whose Data[0] holds its value.
		Assert.Equal("boom", Row("Message").Data[0]);
		Assert.Equal("MelmeZo.Tests", Row("Source").Data[0]);
		Assert.Equal(Application.StartupPath, Row("DirectoryPath").Data[0]);
		Click("Back");
		Click(name);
		Click("Delete");
		// Delete removes the log file itself, not only its row.
		Assert.Empty(Directory.GetFiles(dir));
		Click("Back");
	}

	[Fact]
	public void WlanConnectsTheStoredConfigThroughSudo()
	{
		Directory.CreateDirectory(PersonalFile("network"));
		// The stored network's name and key both contain spaces, so the nmcli command must quote
		// each of them.
		File.WriteAllText(PersonalFile("network/wlan.xml"), "<ArrayOfWlanConfig><WlanConfig><SSID>Home Net</SSID><Password>k e y</Password><Encryption>WPA2</Encryption></WlanConfig></ArrayOfWlanConfig>");
		Open("Config.Wlan");
		// The list shows each network as its SSID followed by its encryption in brackets.
		Assert.Contains("sudo nmcli device wifi connect 'Home Net' password 'k e y'", Sudo(() => Click("Home Net (WPA2)")));
		Click("Back");
	}

	/// <summary>
	/// Program for the package test, started from a copy of out/: installs the zip given as its
	/// argument with AddComponent, then removes it with RemoveComponent, printing the state after
	/// each: the DLL's file, its component, and the menu's second entry. Between, it installs and
	/// removes a package of no files; the removal of the first gets a second click while it runs.
	/// </summary>
	const string Driver = @"
using System; using System.IO; using System.Threading; using System.Windows.Forms; using MelmeZo;
static class Driver
{
	static object On(Func<object> f) { return Runtime.Form.Invoke(f); }
	static Control Find(Control c, Type t)
	{
		foreach (Control x in c.Controls) { if (t.IsInstanceOfType(x)) return x; Control y = Find(x, t); if (y != null) return y; }
		return null;
	}
	static Form Click(Func<Form> make, string dir, string row)
	{
		Form dlg = null;
		Runtime.Form.BeginInvoke(new MethodInvoker(() => { dlg = make(); dlg.ShowDialog(); }));
		while (!(bool)On(() => dlg != null && dlg.Visible)) Thread.Sleep(100);
		On(() => {
			MelmeZo.Controls.DirListBox d = (MelmeZo.Controls.DirListBox)Find(dlg, typeof(MelmeZo.Controls.DirListBox));
			if (d != null) { d.CurrentDirectory = dir; d.Select(row); }
			else ((MelmeZo.Controls.ListBox)Find(dlg, typeof(MelmeZo.Controls.ListBox))).Select(row);
			return null; });
		MelmeZo.Message.PostMessage(null, MelmeZo.Message.MESSAGES.USER_CLICK);
		if (row == ""Delete"") Runtime.Form.BeginInvoke(new MethodInvoker(() => Runtime.Form.BeginInvoke(new MethodInvoker(() => MelmeZo.Message.PostMessage(null, MelmeZo.Message.MESSAGES.USER_CLICK)))));
		while (!(bool)On(() => dlg.IsDisposed || !dlg.Visible)) Thread.Sleep(100);
		return dlg;
	}
	static string State()
	{
		return (string)On(() => File.Exists(Path.Combine(Application.StartupPath, ""Demo/Demo.dll"")) + "" "" + Components.All.ContainsKey(""Demo.Demo"")
			+ "" "" + MelmeZo.Menu.Items[1].Component + "" "" + MelmeZo.Menu.Items[1].IsSeperator);
	}
	static void Drive(string zip)
	{
		try
		{
			while (Runtime.Form == null || !Runtime.Form.IsHandleCreated || !(bool)On(() => Runtime.Form.Visible)) Thread.Sleep(200);
			On(() => { MelmeZo.Menu.Items.Insert(1, new MelmeZo.Menu.MenuItem(true)); return null; });
			Click(() => new Config.AddComponent(), Path.GetDirectoryName(zip), Path.GetFileName(zip));
			Console.WriteLine(""added "" + State());
			Click(() => new Config.AddComponent(), Path.GetDirectoryName(zip), ""empty.zip"");
			Console.WriteLine(""again "" + On(() => MelmeZo.Menu.Items.FindAll(m => m.Component == ""Demo.Demo"").Count));
			Click(() => new Config.RemoveComponent() { XMLFile = Path.Combine(Application.StartupPath, ""empty.xml"") }, null, ""Delete"");
			Console.WriteLine(""emptied "" + Directory.Exists(Path.Combine(Application.StartupPath, ""Empty"")));
			Form r = Click(() => new Config.RemoveComponent() { XMLFile = Path.Combine(Application.StartupPath, ""Demo/demo.xml"") }, null, ""Delete"");
			Console.WriteLine(""removed "" + State() + "" "" + On(() => ((MelmeZo.Controls.ListBox)Find(r, typeof(MelmeZo.Controls.ListBox))).Items.Count));
		}
		catch (Exception e) { Console.WriteLine(e); }
		Runtime.Form.BeginInvoke(new MethodInvoker(Runtime.Form.Close));
	}
	[STAThread]
	static void Main(string[] args)
	{
		new Thread(() => Drive(args[0])) { IsBackground = true }.Start();
		Runtime.Main();
	}
}";

	/// <summary>
	/// Compiles the source with the CodeDOM C# provider against System, System.Drawing,
	/// System.Windows.Forms and refs. An output ending in .exe becomes a program and anything else
	/// a library. Any compile error fails the test, listing all the errors.
	/// </summary>
	static void Compile(string output, string source, params string[] refs)
	{
		CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }.Concat(refs).ToArray(), output);
		cp.GenerateExecutable = output.EndsWith(".exe");
		CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(cp, source);
		Assert.False(r.Errors.HasErrors, string.Join("\n", r.Errors.Cast<CompilerError>()));
	}

	[Fact]
	public void PackageZipInstallsIntoTheFirstBlankMenuSlotAndRemovesAgain()
	{
		// AddComponent installs under the program's folder and reloads the add-ins found there,
		// so it runs in a program of its own, from a copy of out/.
		string root = Path.Combine(TestRuntime.Home, "package"), prog = Path.Combine(root, "out"), pkg = Path.Combine(root, "pkg");
		foreach (string f in Directory.GetFiles(TestRuntime.Out, "*", SearchOption.AllDirectories))
		{
			// Keeps each file's path below the output folder, so the copy has the same layout.
			string to = prog + f.Substring(TestRuntime.Out.Length);
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to, true);
		}
		Directory.CreateDirectory(pkg);
		// The manifest lists the two files that are zipped into demo.zip below.
		File.WriteAllText(Path.Combine(pkg, "demo.xml"), "<install type=\"module\"><name>Demo</name><files><filename>Demo.dll</filename><filename>demo.xml</filename></files></install>");
		// A manifest with no files, zipped as empty.zip for the Driver and also read by its first
		// removal.
		File.WriteAllText(Path.Combine(prog, "empty.xml"), "<install type=\"module\"><name>Empty</name><files /></install>");
		string melmezo = Path.Combine(prog, "MelmeZo.exe");
		// Demo.Demo derives from Component, so installing this DLL adds a component of that name.
		Compile(Path.Combine(pkg, "Demo.dll"), "namespace Demo { public class Demo : MelmeZo.Forms.Component { } }", melmezo);
		// The Driver needs MelmeZo.exe and the Config add-in, whose AddComponent and
		// RemoveComponent dialogs it opens.
		Compile(Path.Combine(prog, "Driver.exe"), Driver, melmezo, Path.Combine(prog, "Config/Config.dll"));
		// The package list only browses the user's home, so the zip goes to its Documents.
		string zip = Path.Combine(root, "home/Documents/demo.zip");
		Directory.CreateDirectory(Path.GetDirectoryName(zip));
		// zip -j stores the files without their folders, so both sit at the top of the archive.
		// Waiting for exit means the archive is complete before the Driver starts.
		Process.Start(new ProcessStartInfo("zip", "-jq " + zip + " " + pkg + "/demo.xml " + pkg + "/Demo.dll") { UseShellExecute = false }).WaitForExit();
		Process.Start(new ProcessStartInfo("zip", "-jq " + Path.GetDirectoryName(zip) + "/empty.zip " + prog + "/empty.xml") { UseShellExecute = false }).WaitForExit();

		ProcessStartInfo psi = new ProcessStartInfo("mono", Path.Combine(prog, "Driver.exe") + " " + zip) { UseShellExecute = false, RedirectStandardOutput = true };
		// The child's HOME is the test's own home, whose Documents holds the zips.
		psi.EnvironmentVariables["HOME"] = Path.Combine(root, "home");
		psi.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
		string output;
		using (Process p = Process.Start(psi))
		{
			// Output is read while the program runs, so a full pipe cannot stall it. After two
			// minutes the process is killed, and whatever it printed is checked.
			var read = p.StandardOutput.ReadToEndAsync();
			if (!p.WaitForExit(120000)) p.Kill();
			output = read.Result;
		}
		// After the install, the DLL exists and the component is registered. Demo.Demo took the
		// blank slot at index 1, which is no longer a separator.
		Assert.Contains("added True True Demo.Demo False", output);
		// Installing the no-file package leaves exactly one menu entry for Demo.Demo.
		Assert.Contains("again 1", output);
		// Removing the empty package leaves no Empty folder.
		Assert.Contains("emptied False", output);
		// After the removal there is no DLL and no component. The slot's component is empty, which
		// gives the double space, and the slot is a separator again. The removal dialog's list
		// keeps 5 rows.
		Assert.Contains("removed False False  True 5", output);
	}
}
