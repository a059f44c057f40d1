using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using MelmeZo;
using MelmeZo.Forms;
using Xunit;
using static MelmeZo.Message;

public class ClockTests
{
	/// <summary>Keeps the last MSG_DATETIME that reaches the loaded components.</summary>
	public class Listener : Component
	{
		/// <summary>
		/// Static so the test can read it through TestRuntime.Run; returning false does not stop
		/// the broadcast, which ignores return values.
		/// </summary>
		public static MSG_DATETIME Got;
		public override bool OnMessage(MSG msg)
		{
			if (msg is MSG_DATETIME) Got = (MSG_DATETIME)msg;
			return false;
		}
	}

	static readonly string SudoLog = Path.Combine(TestRuntime.Home, "clock-sudo.log");

	public ClockTests()
	{
		TestRuntime.Boot();
	}

	static MelmeZo.Controls.Menu Open()
	{
		return TestRuntime.Run(() => (MelmeZo.Controls.Menu)Components.Load("Clock.Clock").Controls.Find("lstMain", true)[0]);
	}

	static void Click(MelmeZo.Controls.Menu lst, int row)
	{
		// Calls OnMessage directly, so the click is handled within this Run instead of being
		// posted.
		TestRuntime.Run(() => { lst.SelectedIndex = row; lst.OnMessage(new MSG(null, MESSAGES.USER_CLICK)); });
	}

	/// <summary>Waits for the next menu of the chain to open and posts the keys to it.</summary>
	static Dialog Pick(Dialog last, params MESSAGES[] keys)
	{
		Dialog dlg = null;
		// Waits for a visible dialog other than the previous one, so keys for one menu are not
		// posted while the earlier menu is still current.
		Car.Until(() => (dlg = Dialog.CurrentDialog) != null && dlg != last && dlg.Visible);
		TestRuntime.Post(keys);
		return dlg;
	}

	static string Row(MelmeZo.Controls.Menu lst, int row)
	{
		return TestRuntime.Run(() => lst.Items[row].Data[0].ToString());
	}

	[Fact]
	public void ShowsTheDateAndTheTimeAndBackCloses()
	{
		var lst = Open();
		Car.Until(() => Row(lst, 2) == DateTime.Now.ToLongTimeString());
		// Waiting more than a second makes the second check see a new time, so it proves the row
		// updates.
		Thread.Sleep(1100);
		Car.Until(() => Row(lst, 2) == DateTime.Now.ToLongTimeString());
		Assert.Equal(DateTime.Now.ToShortDateString(), Row(lst, 1));
		// Any other row would set the clock.
		Assert.True(TestRuntime.Run(() => lst.Items[0].IsBack));
		Click(lst, 0);
		Assert.True(TestRuntime.Run(() => lst.IsDisposed));
	}

	[Fact]
	public void SetDateAndSetTimeRunDateThroughSudoAndPostTheChange()
	{
		// A real sudo would set this machine's clock: only the stand-in, which logs, may get the call.
		if (!File.Exists("/usr/bin/sudo") || !File.ReadAllText("/usr/bin/sudo").Contains("MelmeZo's stand-in"))
			return;
		System.Environment.SetEnvironmentVariable("MELMEZO_SUDO_LOG", SudoLog);
		File.Delete(SudoLog);
		TestRuntime.Run(() =>
		{
			// Registers Listener only when it is not yet known, then loads it so that broadcasts
			// reach it.
			if (!Components.All.ContainsKey(typeof(Listener).FullName))
				Components.Add(typeof(Listener).Assembly.Location, typeof(Listener).FullName, typeof(Listener));
			Components.Load(typeof(Listener).FullName, true);
		});
		var lst = Open();

		// The year after this one, then this month and this day.
		var set = TestRuntime.Open(() => { Click(lst, 1); return 0; });
		// The innermost Pick runs first: the first menu gets USER_LEFT and a click, giving next
		// year, and the two following menus each take a click.
		Pick(Pick(Pick(null, MESSAGES.USER_LEFT, MESSAGES.USER_CLICK), MESSAGES.USER_CLICK), MESSAGES.USER_CLICK);
		TestRuntime.Result(set);
		DateTime d = TestRuntime.Run(() => Listener.Got.NewDate);
		Assert.Equal(DateTime.Now.Year + 1, d.Year);

		set = TestRuntime.Open(() => { Click(lst, 2); return 0; });
		Pick(Pick(null, MESSAGES.USER_CLICK), MESSAGES.USER_CLICK);
		TestRuntime.Result(set);
		DateTime t = TestRuntime.Run(() => Listener.Got.NewTime);

		Car.Until(() => File.Exists(SudoLog) && File.ReadAllLines(SudoLog).Length == 2);
		// Seconds are always written as :00; the first 20 characters of each logged line are left
		// out of the comparison.
		Assert.Equal(new[] { d, t }.Select(x => "sudo /bin/date -s '" + x.Month + "/" + x.Day + "/" + x.Year + " " + x.Hour + ":" + x.Minute + ":00'"),
			File.ReadAllLines(SudoLog).Select(l => l.Substring(20)));
		Click(lst, 0);
	}

	[Fact]
	public void CornerTilesDrawInTheSkinsTextColour()
	{
		TestRuntime.Run(() =>
		{
			foreach (string name in new[] { "Clock.Time", "Clock.Date" })
				using (Component tile = (Component)Activator.CreateInstance(Components.All[name]))
				using (Bitmap bmp = new Bitmap(200, 60))
				{
					tile.Size = bmp.Size;
					tile.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
					// Counts the pixels that exactly match the skin's text colour and requires
					// more than 50 per tile.
					int text = Skin.Current.Color[Skin.ColorTyp.Text].ToArgb(), n = 0;
					for (int x = 0; x < bmp.Width; x++)
						for (int y = 0; y < bmp.Height; y++)
							if (bmp.GetPixel(x, y).ToArgb() == text) n++;
					Assert.True(n > 50, name);
				}
		});
	}
}
