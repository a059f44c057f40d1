using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BMWIBus;
using MelmeZo;
using MelmeZo.Media;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The BMW I-Bus: the bytes read from the port become frames, key frames become the program's
/// input, and every frame goes to the component that enabled the bus (IBusTester).
/// </summary>
public class IBusTests
{
	/// <summary>A screen that records what it is sent.</summary>
	public class Probe : MelmeZo.Forms.Component
	{
		public List<MSG> Got = new List<MSG>();
		public override bool OnMessage(MSG msg) { Got.Add(msg); return true; }
	}
	public class ProbeB : Probe { }

	public IBusTests()
	{
		TestRuntime.Boot();
		TestRuntime.Run(() =>
		{
			foreach (Type t in new Type[] { typeof(Probe), typeof(ProbeB) })
				if (!Components.All.ContainsKey(t.FullName)) Components.Add(t.Assembly.Location, t.FullName, t);
		});
	}

	static byte[] Bytes(string hex)
	{
		return hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
	}

	/// <summary>
	/// Hands bytes to the bus as its port reader does, lets the UI thread split them into frames,
	/// and waits for what they post.
	/// </summary>
	static void Read(params string[] reads)
	{
		List<byte> cache = (List<byte>)typeof(ibusinterface).GetField("ByteCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		MethodInfo split = typeof(ibusinterface).GetMethod("Serial_DataReceived", BindingFlags.NonPublic | BindingFlags.Static);
		foreach (string hex in reads)
			TestRuntime.Run(() => { cache.AddRange(Bytes(hex)); split.Invoke(null, null); });
		TestRuntime.Flush();
	}

	static T Open<T>(bool background) where T : Probe
	{
		return TestRuntime.Run(() => (T)Components.Load(typeof(T).FullName, background));
	}

	static MESSAGES[] Input(Probe p)
	{
		return p.Got.Where(m => m.Sender is IBus).Select(m => m.Msg).ToArray();
	}

	[Fact]
	public void KnobTurnFromTheBusMovesTheOpenScreen()
	{
		Probe screen = Open<Probe>(false);
		Read("F0 04 3B 49 01 87", "F0 04 3B 48 05 82");
		TestRuntime.Run(() => screen.Close());
		Assert.Equal(new[] { MESSAGES.USER_LEFT, MESSAGES.USER_CLICK }, Input(screen));
	}

	[Fact]
	public void FramesAreSplitByTheirLengthAndABadChecksumDropsTheRead()
	{
		Probe screen = Open<Probe>(false);
		Read("F0 04 3B", "49 01 87 F0 04 3B 48",       // left, split over two reads
			"05 82 F0 04 3B 49 81 07",                 // click, right in one read
			"F0 04 3B 49 01 88 F0 04 3B 49 01 87",     // bad checksum: the rest of the read goes too
			"F0 04 68 48 20 F4");                      // select
		TestRuntime.Run(() => screen.Close());
		Assert.Equal(new[] { MESSAGES.USER_LEFT, MESSAGES.USER_CLICK, MESSAGES.USER_RIGHT, MESSAGES.SELECT_BUTTON }, Input(screen));
	}

	[Fact]
	public void OnlyTheTablesPressFramesPostAndNextReachesTheAudioPlayer()
	{
		Assert.All(IBus.Keys.Keys, code => Assert.True(ibusinterface.CheckMsgCode(Bytes(code)), code));
		Probe screen = Open<Probe>(false);
		List<string> got = new List<string>();
		Audio player = new Audio();
		player.OnNextTrack += (s, e) => got.Add("next");
		Read("F0 04 68 48 91 45", "F0 04 68 48 51 85", "F0 04 3B 48 85 02", // 1 Release, 1 Longer, Menu Turn Release
			"F0 04 68 48 11 C5", "F0 04 68 48 03 D7", "50 04 68 3B 01 06"); // 1 Press, 6 Press, Next
		player.Dispose();
		TestRuntime.Run(() => screen.Close());
		Assert.Equal(new[] { MESSAGES.USER_KEY_1, MESSAGES.USER_KEY_6 }, Input(screen));
		Assert.Equal(new[] { "next" }, got);
	}

	[Fact]
	public void FramesGoOnlyToTheComponentThatEnabledTheBus()
	{
		Probe enabler = Open<Probe>(true);
		ProbeB other = Open<ProbeB>(true);
		PostMessage(new MSG_CODE() { Sender = enabler, State = MSG.STATE.ENABLE, Receiver = "BMWIBus.IBus" });
		TestRuntime.Flush();
		Read("50 04 68 32 11 1F");
		TestRuntime.Run(() => { enabler.Close(); other.Close(); });

		MSG_CODE[] codes = enabler.Got.OfType<MSG_CODE>().ToArray();
		Assert.False(codes[0].RTS.Value);    // the lines' state answers the enabling
		MSG_CODE frame = Assert.Single(codes, c => c.CodeString != null);
		Assert.Equal(new[] { "50 04 68 32 11 1F", "MFL - Steering wheel", "Radio", "32 11" }, new[] { frame.CodeString, frame.DataSender, frame.DataReceiver, frame.Data });
		Assert.Empty(other.Got.OfType<MSG_CODE>());
	}

	[Fact]
	public void CloseReturnsOnlyOnceTheBusThreadHasEnded()
	{
		// Environment.Exit after the crash screen hangs on a thread still in the port's read.
		ibusinterface.AutoSearchSerialPort = false;
		ibusinterface.Open("/dev/ttyMelmeZoNone");
		System.Threading.Thread bus = (System.Threading.Thread)typeof(ibusinterface).GetField("mThread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		System.Threading.Thread.Sleep(300);    // the port fails to open, and the thread sleeps a second before the next try
		TestRuntime.Run(() => ibusinterface.Close());
		Assert.False(bus.IsAlive);
	}

	[Fact]
	public void TesterLogsFramesNewestFirstButNotThoseOfAnIgnoredSender()
	{
		MelmeZo.Forms.Component tester = TestRuntime.Run(() => Components.Load("IBusTester.IBusTester", false));
		// The knob: Logging on, then Ignore Sender and its fifth entry, Navigation Unit.
		TestRuntime.Post(MESSAGES.USER_LEFT, MESSAGES.USER_CLICK, MESSAGES.USER_LEFT, MESSAGES.USER_CLICK,
			MESSAGES.USER_LEFT, MESSAGES.USER_LEFT, MESSAGES.USER_LEFT, MESSAGES.USER_LEFT, MESSAGES.USER_CLICK);
		Read("68 04 18 01 00 75", "3B 05 80 41 05 01 FB", "50 04 68 3B 01 06");
		MelmeZo.Controls.ListBox log = (MelmeZo.Controls.ListBox)tester.GetType().GetField("lstLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tester);
		string[] rows = TestRuntime.Run(() => log.Items.Select(i => ((MelmeZo.Controls.ListBox.ListBoxItem)i).Text).ToArray());
		TestRuntime.Run(() => { tester.Close(); tester.Close(); });    // the first only hides it while logging
		Assert.Equal(2, rows.Length);
		Assert.EndsWith(" MFL - Steering wheel->Radio", rows[0]);
		Assert.EndsWith(" Radio->CD-Changer", rows[1]);
	}

	[Fact]
	public void TesterKeepsItsRowsWhenTheRowCountIsNoNumber()
	{
		MelmeZo.Forms.Component tester = TestRuntime.Run(() => Components.Load("IBusTester.IBusTester", false));
		MelmeZo.Controls.ListBox log = (MelmeZo.Controls.ListBox)tester.GetType().GetField("lstLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tester);
		int rows = TestRuntime.Run(() =>
		{
			tester.Config["LIST_COUNT"].Value = "six";    // free text in the editable setting
			tester.OnConfigChanged(EventArgs.Empty);
			tester.Config["LIST_COUNT"].Value = "6";
			tester.Close();
			return log.Rows;
		});
		Assert.Equal(6, rows);
	}
}
