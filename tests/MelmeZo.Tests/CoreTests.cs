/*
 * Tests the runtime core inside the shared test process. Probe components and ProbeControl record
 * every message they are handed, so each test posts messages and inspects the Got lists once
 * TestRuntime.Flush or Post has let them run. The constructor registers Probe and ProbeB only when
 * they are missing, and Load returns a probe loaded with the given background flag. The menu,
 * config and language tests write files through the runtime and read them back, and the
 * command-line test starts MelmeZo.exe as a process of its own. The control tests drive a button,
 * a directory list and a panel directly, calling protected methods through reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MelmeZo;
using MelmeZo.Config;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The core: message delivery, the menu file, the command line, install files, settings and the
/// core controls.
/// </summary>
public class CoreTests
{
	/// <summary>A component that records what it is sent.</summary>
	public class Probe : MelmeZo.Forms.Component, MelmeZo.Interfaces.NoMainRegion
	{
		/// <summary>
		/// Every message OnMessage was handed, in the order received.
		/// </summary>
		public List<MSG> Got = new List<MSG>();
		/// <summary>
		/// Returned by OnMessage as whether the message was taken; the input test shows a false
		/// value lets the message go on.
		/// </summary>
		public bool Takes;
		public override bool OnMessage(MSG msg) { Got.Add(msg); return Takes; }
	}
	/// <summary>
	/// A second type, so two distinct components can be loaded at once.
	/// </summary>
	public class ProbeB : Probe { }

	/// <summary>A focusable control inside a component, recording what it is sent.</summary>
	public class ProbeControl : UserControl, MelmeZo.Interfaces.Control
	{
		public List<MSG> Got = new List<MSG>();
		/// <summary>
		/// Same role as in Probe: true keeps the message, and false lets it go on to the component.
		/// </summary>
		public bool Takes;
		public bool OnMessage(MSG msg) { Got.Add(msg); return Takes; }
	}

	/// <summary>A player that records the audio messages it is sent.</summary>
	class ProbePlayer : MelmeZo.Interfaces.Audio
	{
		public List<MSG> Got = new List<MSG>();
		public void OnAudioMessage(MSG msg) { Got.Add(msg); }
		/// <summary>
		/// Reports itself active, unpaused and alive at every call.
		/// </summary>
		public bool IsActivePlayer { get { return true; } }
		public bool IsPaused { get { return false; } }
		public bool IsAlive { get { return true; } }
		public int Volume { get; set; }
	}

	public CoreTests()
	{
		TestRuntime.Boot();
		TestRuntime.Run(() =>
		{
			// Components.All outlives each test instance, so each type is added only once.
			foreach (Type t in new Type[] { typeof(Probe), typeof(ProbeB) })
				if (!Components.All.ContainsKey(t.FullName)) Components.Add(t.Assembly.Location, t.FullName, t);
		});
	}

	static T Load<T>(bool background) where T : Probe
	{
		// The message tests load with true. The input test loads with false, and its probe then
		// receives the user clicks.
		return TestRuntime.Run(() => (T)Components.Load(typeof(T).FullName, background));
	}

	[Fact]
	public void DataMessageReachesEveryLoadedComponentButItsSender()
	{
		Probe a = Load<Probe>(true);
		ProbeB b = Load<ProbeB>(true);
		// Sender is a, so this data message must skip a while still reaching b.
		MSG_GPS gps = new MSG_GPS() { Sender = a, Latitude = 48.1 };
		PostMessage(gps);
		TestRuntime.Flush();
		Assert.DoesNotContain(gps, a.Got);
		Assert.Contains(gps, b.Got);
		TestRuntime.Run(() => { a.Close(); b.Close(); });
	}

	[Fact]
	public void AddressedMessageReachesOnlyItsReceiverLoadedByName()
	{
		Probe a = Load<Probe>(true);
		// Addressed by full type name to ProbeB, which is not loaded yet; the test then finds it
		// in Loaded.
		MSG_CODE code = new MSG_CODE() { Receiver = typeof(ProbeB).FullName, CodeString = "x" };
		PostMessage(code);
		TestRuntime.Flush();
		ProbeB b = (ProbeB)TestRuntime.Run(() => Components.Loaded[typeof(ProbeB).FullName]);
		Assert.Contains(code, b.Got);
		Assert.DoesNotContain(code, a.Got);
		TestRuntime.Run(() => { a.Close(); b.Close(); });
	}

	[Fact]
	public void InputGoesToTheFocusedControlFirstAndStopsWhenItIsTaken()
	{
		ProbeControl inner = null;
		Probe comp = TestRuntime.Run(() =>
		{
			// GetComponent gives the instance before it is loaded, so the inner control can be
			// added first. Load is expected to return this same instance.
			Probe p = (Probe)Components.GetComponent(typeof(Probe).FullName);
			inner = new ProbeControl();
			p.Controls.Add(inner);
			return (Probe)Components.Load(typeof(Probe).FullName, false);
		});
		// With Takes true, the inner control keeps the click and the component sees nothing. With
		// false, the click goes on to the component as well.
		inner.Takes = true;
		TestRuntime.Post(MESSAGES.USER_CLICK);
		Assert.Single(inner.Got);
		Assert.Empty(comp.Got);
		inner.Takes = false;
		TestRuntime.Post(MESSAGES.USER_CLICK);
		Assert.Equal(2, inner.Got.Count);
		Assert.Single(comp.Got);
		TestRuntime.Run(() => comp.Close());
	}

	[Fact]
	public void AudioMessagesReachTheAudioManagersFrontPlayer()
	{
		ProbePlayer player = new ProbePlayer();
		// The audio manager is shared by all tests, so the player is removed right after the post,
		// which must already have delivered the message.
		MelmeZo.Media.AudioManager.Add(player);
		TestRuntime.Post(MESSAGES.AUDIO_NEXT_TRACK);
		MelmeZo.Media.AudioManager.Remove(player);
		Assert.Equal(MESSAGES.AUDIO_NEXT_TRACK, Assert.Single(player.Got).Msg);
	}

	[Fact]
	public void MenuRoundTripsThroughMenuXmlWithItsSubmenuRelinked()
	{
		List<MelmeZo.Menu.MenuItem> saved = MelmeZo.Menu.Items;
		try
		{
			MelmeZo.Menu.MenuItem sub = new MelmeZo.Menu.MenuItem("Sub");
			sub.Items.Add(new MelmeZo.Menu.MenuItem("Clock", "Clock.Clock", false));
			MelmeZo.Menu.Items = new List<MelmeZo.Menu.MenuItem>() { sub };
			TestRuntime.Run(() =>
			{
				// Saved, cleared, then reloaded from menu.xml. InitMenu then must link the child's
				// ParentItem back to the loaded parent.
				Runtime.SaveMenu();
				MelmeZo.Menu.Items = new List<MelmeZo.Menu.MenuItem>();
				Runtime.Load();
				MelmeZo.Menu.InitMenu();
			});
			MelmeZo.Menu.MenuItem loaded = Assert.Single(MelmeZo.Menu.Items);
			Assert.Equal("Sub", loaded.Text);
			MelmeZo.Menu.MenuItem child = Assert.Single(loaded.Items);
			Assert.Equal("Clock.Clock", child.Component);
			Assert.Same(loaded, child.ParentItem);
		}
		finally
		{
			MelmeZo.Menu.Items = saved;
			// The original menu is saved back so later tests read the same file.
			TestRuntime.Run(() => Runtime.SaveMenu());
		}
	}

	[Fact]
	public void InitMenuFillsAnEmptyMenuFromTheMainComponents()
	{
		List<MelmeZo.Menu.MenuItem> saved = MelmeZo.Menu.Items;
		try
		{
			MelmeZo.Menu.Items = new List<MelmeZo.Menu.MenuItem>();
			// With an empty list, InitMenu adds one entry per main component, titled with its
			// type's Name. Probe, which implements NoMainRegion, must not appear.
			TestRuntime.Run(() => MelmeZo.Menu.InitMenu());
			Dictionary<string, Type> main = TestRuntime.Run(() => Components.MainComponents);
			Assert.Equal(main.Count, MelmeZo.Menu.Items.Count);
			Assert.DoesNotContain(MelmeZo.Menu.Items, i => i.Component == typeof(Probe).FullName);
			foreach (MelmeZo.Menu.MenuItem item in MelmeZo.Menu.Items)
				Assert.Equal(main[item.Component].Name, item.Text);
		}
		finally
		{
			MelmeZo.Menu.Items = saved;
		}
	}

	[Fact]
	public void CommandLineOverridesTheSavedBoundsAndSetsDebugMode()
	{
		string home = Path.Combine(TestRuntime.Home, "cmdline");
		Directory.CreateDirectory(Path.Combine(home, "melmezo"));
		File.WriteAllText(Path.Combine(home, "melmezo", "melmezo.xml"),
			"<?xml version=\"1.0\"?><MelmeZoConfig><X>0</X><Y>0</Y><Width>640</Width><Height>480</Height></MelmeZoConfig>");
		// Only -w is given, so 1024 replaces the saved width of 640 while the saved height of 480
		// stays.
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestRuntime.Out, "MelmeZo.exe") + "\" -w=1024 -debug");
		start.UseShellExecute = false;
		start.RedirectStandardOutput = true;
		// Points the child at the folder holding melmezo/melmezo.xml with the saved bounds.
		start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
		string started = null;
		using (Process p = Process.Start(start))
		{
			try
			{
				// Reads lines until one contains " Started " or the output ends. The process is
				// killed in every case, since its window would otherwise keep it running.
				for (string line; started == null && (line = p.StandardOutput.ReadLine()) != null; )
					if (line.Contains(" Started ")) started = line;
			}
			finally { p.Kill(); }
		}
		Assert.NotNull(started);
		Assert.Contains("Width=1024,Height=480", started);
	}

	[Fact]
	public void InstallFileReadsNameTypeAndFiles()
	{
		string file = Path.Combine(TestRuntime.Home, "install.xml");
		Directory.CreateDirectory(TestRuntime.Home);
		File.WriteAllText(file, "<install type=\"module\"><name>Clock</name><version>1.2</version>"
			+ "<files><filename>Clock.dll</filename><filename>de.xml</filename></files></install>");
		Runtime.InstallFile install = new Runtime.InstallFile(file);
		Assert.Equal("Clock", install.Name);
		Assert.Equal("module", install.Type);
		Assert.Equal(new string[] { "Clock.dll", "de.xml" }, install.Files.ToArray());
		File.WriteAllText(file, "<install type=\"skin\"><name>Other</name></install>");
		// A type other than module reads back as an empty Type.
		Assert.Equal("", new Runtime.InstallFile(file).Type);
	}

	[Fact]
	public void ConfigRoundTripUpdatesOnlyTheKeysItHolds()
	{
		ConfigElementCollection saved = new ConfigElementCollection();
		saved.Add(new StringConfigElement() { Key = "A", Value = "saved a" });
		saved.Add(new StringConfigElement() { Key = "C", Value = "saved c" });
		// C is saved but is not in the collection read back, so it is not added. A takes its saved
		// value, and B keeps its own.
		Assert.True(Runtime.__SerializeConfig(ref saved, "coretests", "config.xml"));
		ConfigElementCollection current = new ConfigElementCollection();
		current.Add(new StringConfigElement() { Key = "A", Value = "a" });
		current.Add(new StringConfigElement() { Key = "B", Value = "b" });
		Assert.True(Runtime.__DeSerializeConfig(ref current, "coretests", "config.xml"));
		Assert.Equal("saved a", current["A"].Value);
		Assert.Equal("b", current["B"].Value);
		Assert.False(current.Contains("C"));
	}

	[Fact]
	public void LanguageFileIsFoundByItsCodeInAnyCase()
	{
		string dir = Path.Combine(TestRuntime.Home, "languages-fr");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "fr.xml"), "<install type=\"language\" language=\"FR\"><string name=\"Yes\">Oui</string></install>");
		TestRuntime.Run(() => typeof(Language).GetMethod("ReadDirectoryForLanguageFile", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { new DirectoryInfo(dir) }));
		// The language attribute FR differs in case from the file name fr.xml, and the string is
		// looked up by FR.
		Assert.Equal("Oui", Language.GetString("FR", "Yes"));
	}

	public class ProbeSkin : Skin { }

	[Fact]
	public void UnloadingTheCurrentSkinsTypeClosesIt()
	{
		// The current skin is set and read through its private static field, and the old value is
		// put back in finally.
		FieldInfo current = typeof(Skin).GetField("mCurrentSkin", BindingFlags.NonPublic | BindingFlags.Static);
		TestRuntime.Run(() =>
		{
			object skin = current.GetValue(null);
			Skin.Add(typeof(ProbeSkin).Assembly.Location, typeof(ProbeSkin).FullName, typeof(ProbeSkin));
			current.SetValue(null, new ProbeSkin());
			try
			{
				// The current skin is a ProbeSkin, so unloading that type must clear it.
				Skin.Unload(typeof(ProbeSkin));
				Assert.Null(current.GetValue(null));
			}
			finally { current.SetValue(null, skin); }
		});
	}

	[Fact]
	public void UnsetColorAndFontElementsShowAndSaveTheBaseDefaults()
	{
		ColorConfigElement color = new ColorConfigElement() { Key = "C" };
		FontConfigElement font = new FontConfigElement() { Key = "F" };
		// An unset color shows as 0:0:0, and an unset font ends with size 20 and Bold. Saving both
		// must still succeed.
		Assert.Equal("0:0:0", color.ToString());
		Assert.EndsWith(";20;Bold", font.ToString());
		ConfigElementCollection config = new ConfigElementCollection();
		config.Add(color);
		config.Add(font);
		Assert.True(Runtime.__SerializeConfig(ref config, "coretests", "unset.xml"));
	}

	static void WndProc(Control c, int msg)
	{
		// Builds a message to the control's own handle, with the same lParam for every message,
		// and passes it straight to the protected WndProc.
		object[] args = { System.Windows.Forms.Message.Create(c.Handle, msg, IntPtr.Zero, (IntPtr)0x00050005) };
		typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, args);
	}

	[Fact]
	public void ButtonClickedWithTheMouseRaisesClickOnceAndNotForTheRightButton()
	{
		int clicks = 0;
		TestRuntime.Run(() =>
		{
			using (MelmeZo.Controls.Button button = new MelmeZo.Controls.Button())
			{
				button.Click += delegate { clicks++; };
				// Left button down and up, then right button down and up.
				foreach (int msg in new int[] { 0x201, 0x202, 0x204, 0x205 })
					WndProc(button, msg);
			}
		});
		// Only the left down-up pair raises Click; the right pair raises nothing.
		Assert.Equal(1, clicks);
	}

	[Fact]
	public void ButtonDrawsItsTextInsideItselfWhereverItSits()
	{
		TestRuntime.Run(() =>
		{
			// Sits 100 pixels down in its parent, so its text must still be drawn within its own
			// 200 × 50 area.
			using (MelmeZo.Controls.Button button = new MelmeZo.Controls.Button() { Text = "XXXX", Bounds = new Rectangle(0, 100, 200, 50) })
			using (Bitmap bmp = new Bitmap(200, 50))
			{
				button.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
				int drawn = 0;
				for (int x = 0; x < bmp.Width; x++)
					for (int y = 0; y < bmp.Height; y++)
						if (bmp.GetPixel(x, y).A > 0) drawn++;
				// More than 20 pixels with any alpha means the text was drawn inside the bitmap.
				Assert.True(drawn > 20);
			}
		});
	}

	[Fact]
	public void EmptyDirListBoxTakesAClickAndBackspaceWithoutFailing()
	{
		TestRuntime.Run(() =>
		{
			using (MelmeZo.Controls.DirListBox dlb = new MelmeZo.Controls.DirListBox())
			{
				// A null directory leaves the list empty; the click and Backspace that follow must
				// leave it null.
				dlb.CurrentDirectory = null;
				((MelmeZo.Controls.ListBox)dlb.Controls[0]).RaiseClick();
				// OnKeyDown is protected, so Backspace is delivered through reflection.
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlb, new object[] { new KeyEventArgs(Keys.Back) });
				Assert.Null(dlb.CurrentDirectory);
			}
		});
	}

	[Fact]
	public void PanelLayoutSurvivesAZeroHeightAndAFirstPrevControl()
	{
		TestRuntime.Run(() =>
		{
			using (MelmeZo.Controls.Panel panel = new MelmeZo.Controls.Panel() { Size = new Size(200, 60) })
			{
				// first is docked to a previous control although none comes before it.
				Control first = new Control() { Size = new Size(40, 20), TabIndex = 0 };
				Control main = new Control() { Size = new Size(40, 20), TabIndex = 1 };
				Control side = new Control() { Size = new Size(40, 20), TabIndex = 2 };
				Control left = new Control() { Size = new Size(40, 20), TabIndex = 3 };
				panel.BeginInit();
				panel.Controls.AddRange(new Control[] { first, main, side, left });
				panel.SetDocking(first, MelmeZo.Controls.Panel.DOCK.PrevControl);
				panel.SetDocking(side, MelmeZo.Controls.Panel.DOCK.PrevControl);
				panel.SetFaktor(side, 0.5);
				panel.SetDocking(left, MelmeZo.Controls.Panel.DOCK.Left);
				panel.EndInit();
				// At height 1 the side neighbour's height truncates to 0; at 0 the left dock has none.
				foreach (int height in new int[] { 1, 0, 60 })
					panel.Height = height;
				// Back at height 60, the left-docked control fills the full height and is 120
				// wide.
				Assert.Equal(new Size(120, 60), left.Size);
			}
		});
	}
}
