/*
 * Tests how the HomeCinema screen starts. Without a configured program it shows a message and
 * disposes itself. With one, it rewrites the window keys in CinergyDVR.ini to the form's bounds,
 * starts the program with the placeholders filled from those bounds, and builds its context
 * settings and menu from the channel list; the menu's last entry ends the process. Settings are
 * written with __SerializeConfig before each load, and the started processes are found by a random
 * tag on their command line.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using MelmeZo;
using MelmeZo.Config;
using MelmeZo.Forms;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The TV viewer's screen, with the viewer's stand-in as its program and the viewer's files in
/// the test's user folder (the paths' backslashes need MONO_IOMAP=all).
/// </summary>
public class HomeCinemaTests
{
	const string Name = "Terratec.HomeCinema";
	/// <summary>
	/// Resolved relative to the test output folder.
	/// </summary>
	static readonly string Viewer = Path.GetFullPath(Path.Combine(TestRuntime.Out, "../stubs/tvviewer/tvviewer"));
	static readonly string Data = Path.Combine(TestRuntime.Home, "TerraTec", "CinergyDVR");

	public HomeCinemaTests()
	{
		TestRuntime.Boot();
		Directory.CreateDirectory(Path.Combine(Data, "Channels"));
	}

	/// <summary>Saves the program and its parameters as the screen's settings.</summary>
	static void Configure(string program, string parameters)
	{
		ConfigElementCollection cfg = new ConfigElementCollection();
		cfg.Add(new StringConfigElement() { Key = "Program", Value = program });
		cfg.Add(new StringConfigElement() { Key = "Params", Value = parameters });
		// Written under the terratec folder as the screen's lower-cased name plus .xml, holding
		// the Program and Params keys.
		Runtime.__SerializeConfig(ref cfg, "terratec", Name.ToLower() + ".xml");
	}

	/// <summary>The processes started with the tag among their arguments.</summary>
	static int[] Viewers(string tag)
	{
		// Scans /proc for command lines that contain the tag; processes that vanish or cannot be
		// read are skipped by the catch.
		return Directory.GetDirectories("/proc").Where(d => { try { return File.ReadAllText(d + "/cmdline").Contains(tag); } catch { return false; } }).Select(d => int.Parse(Path.GetFileName(d))).ToArray();
	}

	[Fact]
	public void WithoutProgramItAsksForOneAndCloses()
	{
		Configure("", "");
		var open = TestRuntime.Open(() => Components.Load(Name));
		Assert.Equal("Please configure first Program.", TestRuntime.Run(() => Dialog.CurrentDialog.Controls.Find("lblMessage", true)[0].Text));
		TestRuntime.Post(MESSAGES.USER_CLICK);
		// The click on the message box lets the load return, and the screen it returns is already
		// disposed.
		Assert.True(TestRuntime.Result(open).IsDisposed);
	}

	[Fact]
	public void StartsTheViewerOverTheFrontEndWithNineChannelsAndKillsIt()
	{
		string ini = Path.Combine(Data, "CinergyDVR.ini"), args = Path.Combine(TestRuntime.Home, "tvviewer.args");
		string tag = Guid.NewGuid().ToString("N");
		File.WriteAllLines(ini, new[] { "[Settings]", "Window.left=1", "Window.top=2", "Window.right=3", "Window.bottom=4", "Window.maximized=0" });
		// Ten channels are listed, C1 to C10; the CONTEXT check below finds C9 as the last one.
		File.WriteAllText(Path.Combine(Data, "Channels", "TV.xml"), "<Channellist><Channels>" + string.Concat(Enumerable.Range(1, 10).Select(i => "<Channel Name=\"C" + i + "\"/>")) + "</Channels></Channellist>");
		File.Delete(args);
		// The three-line check below expects -g, the filled geometry and the tag as separate
		// arguments.
		Configure(Viewer, "-g {WIDTH}x{HEIGHT}+{LEFT}+{TOP} " + tag);

		Component tv = TestRuntime.Run(() => Components.Load(Name));
		try
		{
			Rectangle b = TestRuntime.Run(() => TestRuntime.Form.Bounds);
			// Left, top, right and bottom take the form's bounds, and maximized stays 0.
			Assert.Equal(new[] { "[Settings]", "Window.left=" + b.Left, "Window.top=" + b.Top, "Window.right=" + b.Right, "Window.bottom=" + b.Bottom, "Window.maximized=0" }, File.ReadAllLines(ini));
			Car.Until(() => File.Exists(args) && File.ReadAllLines(args).Length == 3);
			Assert.Equal(new[] { "-g", b.Width + "x" + b.Height + "+" + b.Left + "+" + b.Top, tag }, File.ReadAllLines(args));
			// Only entry 0 and entries from 8 on are compared: C1=1, C9=9, then the aspect entry,
			// so C10 has no entry.
			Assert.Equal(new[] { "C1=1", "C9=9", "Accept ratio={F10}" }, TestRuntime.Run(() => ((StringDictionaryConfigElement)tv.Config["CONTEXT"]).Value).Where((v, i) => i == 0 || i >= 8).Select(v => v.Key + "=" + v.Value));

			// The right click's menu: the channels, Close and Kill, the last.
			var menu = TestRuntime.Open(() => tv.OnMessage(new MSG(null, MESSAGES.USER_RIGHT_CLICK)));
			// The menu has twelve rows; eleven moves from the first reach the twelfth, the last.
			Assert.Equal(12, TestRuntime.Run(() => ((MelmeZo.Controls.ListBox)Dialog.CurrentDialog.Controls.Find("lstContext", true)[0]).Items.Count));
			for (int i = 0; i < 11; i++) TestRuntime.Post(MESSAGES.USER_LEFT);
			TestRuntime.Post(MESSAGES.USER_CLICK);
			TestRuntime.Result(menu);
			Car.Until(() => tv.IsDisposed && Viewers(tag).Length == 0);
		}
		finally
		{
			// Ends any tagged process that is still running, for example when an assert above
			// failed.
			foreach (int pid in Viewers(tag)) Process.GetProcessById(pid).Kill();
		}
	}
}
