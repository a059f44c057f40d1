/*
 * Drives the media core against real programs: MPlayer instances on WAV and YUV4MPEG2 files
 * written here, the Audio players' queue and its message handling, and Sound's card and control
 * lists, which are pointed at a description file through MELMEZO_SOUND_CARDS. The constructor
 * saves Runtime.PlayerParams and sets silent output, and Dispose restores the saved value.
 * Loudness switches to PCM output into a named pipe so the actual sample levels can be measured.
 * Most checks poll with WaitFor, which fails after 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelmeZo;
using MelmeZo.Media;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// Media in the core: MPlayer driving /usr/bin/mplayer on media the tests write, the audio
/// manager's player queue, and the sound mixer through /usr/bin/pacmd and /usr/bin/amixer
/// (stubs/sound on a machine without them).
/// </summary>
public class MediaTests : IDisposable
{
	static readonly string Dir = Path.Combine(TestRuntime.Home, "media");
	readonly string mParams;

	public MediaTests()
	{
		TestRuntime.Boot();
		Directory.CreateDirectory(Dir);
		// Saved so that Dispose can restore the runtime's setting after this class and Loudness
		// have changed it.
		mParams = Runtime.PlayerParams;
		// There is no sound card here.
		Runtime.PlayerParams = "-nolirc -nograbpointer -ao null";
	}

	public void Dispose()
	{
		Runtime.PlayerParams = mParams;
	}

	/// <summary>Writes a WAV file with a sine tone, 16-bit mono.</summary>
	static string Wav(int seconds, int rate)
	{
		// The name holds the length and the rate, so equal calls write the same file again.
		string file = Path.Combine(Dir, seconds + "s" + rate + ".wav");
		int n = seconds * rate;
		using (BinaryWriter w = new BinaryWriter(File.Create(file)))
		{
			// The RIFF size counts the 36 header bytes after it plus 2n data bytes; 60 s at 8000
			// Hz gives 36 + 960000.
			w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + 2 * n); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			// fmt chunk: length 16, PCM format 1, one channel, the rate, a byte rate of 2 × rate,
			// block align 2, 16 bits.
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(2 * rate); w.Write((short)2); w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data")); w.Write(2 * n);
			// Amplitude 10000 with a period of 10π samples, about 31.4; this level is why the
			// full-volume check expects a peak between 9000 and 10000.
			for (int i = 0; i < n; i++) w.Write((short)(10000 * Math.Sin(i / 5.0)));
		}
		return file;
	}

	static void WaitFor(Func<bool> done)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!done())
		{
			// The assert inside the loop ends the test with "timed out" after 20 s instead of
			// letting it hang.
			Assert.True(sw.Elapsed.TotalSeconds < 20, "timed out");
			Thread.Sleep(100);
		}
	}

	static double Seconds(DateTime t)
	{
		// Player times are DateTime values, so seconds come from the time of day; a 60 s length
		// reads as 60.
		return t.TimeOfDay.TotalSeconds;
	}

	/// <summary>Starts a player on the UI thread and waits for its first time answers.</summary>
	static MPlayer Playing(Action<MPlayer> play)
	{
		MPlayer mp = TestRuntime.Run(() => { MPlayer p = new MPlayer(); play(p); return p; });
		// Both position and length must have arrived before the player is handed back.
		WaitFor(() => mp.Time.Ticks > 0 && mp.TimeLength.Ticks > 0);
		return mp;
	}

	/// <summary>
	/// Plays a 6 s tone with mplayer's PCM output into a pipe, calls change once the first second
	/// is read, waits for the end, and returns the loudest sample of the first and of the last second.
	/// </summary>
	static int[] Loudness(Action<string> play, Func<bool> alive, Action change)
	{
		string wav = Wav(6, 44100), pipe = Path.Combine(Dir, "out.pcm");
		File.Delete(pipe);
		// With a named pipe, mplayer's writes wait for the task's reads, so change runs when the
		// first second has come out and not after the whole file.
		Process.Start("mkfifo", pipe).WaitForExit();
		// With softvol's maximum at 100%, the player's volume 100 is the tone's own level, whether
		// its first volume command arrives before or after the first second is played.
		Runtime.PlayerParams = "-nolirc -softvol -softvol-max 100 -ao pcm:file=" + pipe;
		TestRuntime.Run(() => play(wav));
		Task<byte[]> read = Task.Run(() =>
		{
			using (FileStream s = File.OpenRead(pipe))
			{
				// 44 header bytes plus one second of 16-bit mono at 44100 Hz, 88200 bytes; the
				// loop keeps reading because Read may return fewer bytes than asked, and it stops
				// at the end of the stream.
				byte[] first = new byte[44 + 88200];
				for (int n = 0, r = 1; n < first.Length && r > 0; n += r) r = s.Read(first, n, first.Length - n);
				change();
				MemoryStream all = new MemoryStream();
				all.Write(first, 0, first.Length);
				s.CopyTo(all);
				return all.ToArray();
			}
		});
		// The read ends when mplayer closes the pipe; 30 s leaves ample room for the 6 s tone.
		Assert.True(read.Wait(30000), "no sound came out");
		WaitFor(() => !alive());
		byte[] b = read.Result;
		// peak is the largest absolute value of 44100 samples from an offset: 44 skips the header
		// for the first second, and the length minus 88200 is where the last second starts.
		Func<int, int> peak = start => Enumerable.Range(0, 44100).Max(i => Math.Abs((int)BitConverter.ToInt16(b, start + 2 * i)));
		return new int[] { peak(44), peak(b.Length - 88200) };
	}

	[Fact]
	public void PlayAndThenPlayListPlayTheFileAndReportItsValues()
	{
		string wav = Wav(60, 8000), list = Path.Combine(Dir, "play list.m3u");
		// The playlist's path contains a space, and its only line is the WAV file.
		File.WriteAllText(list, wav + "\n");
		MPlayer mp = TestRuntime.Run(() => new MPlayer());
		try
		{
			// The same player goes on to the next file once the first one's process is gone.
			foreach (Action play in new Action[] { () => mp.Play(wav), () => mp.PlayList(list) })
			{
				TestRuntime.Run(play);
				WaitFor(() => mp.Time.Ticks > 0 && mp.TimeLength.Ticks > 0 && mp.Bitrate > 0);
				Assert.True(mp.IsAlive);
				Assert.Equal(60, Seconds(mp.TimeLength));
				Assert.InRange(Seconds(mp.Time), 0.1, 10);
				// 16-bit mono at 8000 Hz is 8000 × 16 = 128000 bit/s, reported as 128.
				Assert.Equal(128, mp.Bitrate);
			}
		}
		finally { TestRuntime.Run(mp.Dispose); }
	}

	[Fact]
	public void EachEntryOfAPlaylistReportsItsOwnLength()
	{
		string list = Path.Combine(Dir, "two.m3u");
		File.WriteAllText(list, Wav(2, 8000) + "\n" + Wav(30, 8000) + "\n");
		MPlayer mp = Playing(p => p.PlayList(list));
		try
		{
			// When the 2 s entry ends, the length switches to the 30 s of the second entry and the
			// remaining time stays positive.
			WaitFor(() => Seconds(mp.TimeLength) == 30 && mp.BalanceTime.Ticks > 0);
		}
		finally { TestRuntime.Run(mp.Dispose); }
	}

	[Fact]
	public void PauseContinueSpoolRestartAndStopDriveThePlayer()
	{
		MPlayer mp = Playing(p => p.Play(Wav(60, 8000)));
		try
		{
			mp.Pause();
			Assert.True(mp.IsPaused);
			// Position taken while paused; after 1.5 s of pause and a resume, the position has to
			// pass it by 0.3 s and still be under 1.2 s past it.
			double paused = Seconds(mp.Time);
			Thread.Sleep(1500);
			mp.Pause();
			Assert.False(mp.IsPaused);
			// It goes on from where it stood: the pause did not count.
			WaitFor(() => Seconds(mp.Time) > paused + 0.3);
			Assert.True(Seconds(mp.Time) < paused + 1.2);

			mp.Spool(MediaPlayer.SPOOL.FORWARD);
			// Forward spooling must carry the position more than 8 s past the pause point; after
			// the spool stops, Restart brings it back under 3 s.
			WaitFor(() => Seconds(mp.Time) > paused + 8);
			mp.Spool(MediaPlayer.SPOOL.STOP);
			mp.Restart();
			WaitFor(() => Seconds(mp.Time) < 3);
			mp.Stop();
			WaitFor(() => !mp.IsAlive);
		}
		finally { TestRuntime.Run(mp.Dispose); }
	}

	[Fact]
	public void VolumeReachesThePlayer()
	{
		MPlayer mp = null;
		// The volume is set once the first second is out; the last second's peak must then lie
		// between a tenth and a third of the first second's peak.
		int[] peaks = Loudness(f => { mp = new MPlayer(); mp.Play(f); }, () => mp.IsAlive, () => mp.Volume = 20);
		TestRuntime.Run(mp.Dispose);
		Assert.Equal(20, mp.Volume);
		Assert.InRange(peaks[1], peaks[0] / 10, peaks[0] / 3);
	}

	[Fact]
	public void PlayVideoShowsTheVideoInItsControl()
	{
		// Red frames, 320x240, 2 per second for 10 s, as YUV4MPEG2.
		string y4m = Path.Combine(Dir, "red.y4m");
		using (FileStream f = File.Create(y4m))
		{
			byte[] head = Encoding.ASCII.GetBytes("YUV4MPEG2 W320 H240 F2:1 Ip A1:1 C420jpeg\n");
			f.Write(head, 0, head.Length);
			// One 4:2:0 frame: 76800 Y bytes (320 × 240) of 76, then a quarter plane each, 19200 U
			// bytes of 85 and 19200 V bytes of 255.
			byte[] frame = Encoding.ASCII.GetBytes("FRAME\n").Concat(Enumerable.Repeat((byte)76, 76800))
				.Concat(Enumerable.Repeat((byte)85, 19200)).Concat(Enumerable.Repeat((byte)255, 19200)).ToArray();
			for (int i = 0; i < 20; i++) f.Write(frame, 0, frame.Length);
		}
		MPlayer mp = Playing(p => p.PlayVideo(y4m));
		try
		{
			// The form's centre in screen coordinates; the pixel there is copied from the screen
			// until it reads as mostly red.
			Point centre = TestRuntime.Run(() => Runtime.Form.PointToScreen(new Point(Runtime.Form.Width / 2, Runtime.Form.Height / 2)));
			WaitFor(() =>
			{
				using (Bitmap b = new Bitmap(1, 1))
				{
					using (Graphics g = Graphics.FromImage(b)) g.CopyFromScreen(centre, Point.Empty, new Size(1, 1));
					Color c = b.GetPixel(0, 0);
					return c.R > 180 && c.G < 80 && c.B < 80;
				}
			});
		}
		finally { TestRuntime.Run(mp.Dispose); }
	}

	[Fact]
	public void DvdDvbAndDeviceBuildTheirArgumentsAndChannelsComeFromChannelsConf()
	{
		string log = Path.Combine(TestRuntime.PersonalPath, "melmezo.log");
		MPlayer mp = TestRuntime.Run(() => new MPlayer());
		try
		{
			Action<Action, string> plays = (play, args) =>
			{
				TestRuntime.Run(play);
				// The last logged mplayer command line must match; the -wid number varies, so the
				// pattern takes any digits there.
				Assert.Matches("/usr/bin/mplayer " + args + " -msglevel all=5 -slave -quiet -ontop -nolirc", File.ReadAllLines(log).Last(l => l.Contains("/usr/bin/mplayer")));
				WaitFor(() => !mp.IsAlive);
			};
			// Each call's player must end before the next call is made, so the log's last command
			// line belongs to that call.
			plays(() => mp.PlayDVD("/nodvd"), "dvd://1 -dvd-device \"/nodvd\" -wid [0-9]+");
			plays(() => mp.PlayDVB("Das Erste"), "'dvb://Das Erste' -wid [0-9]+");
			// Norm and fps appear only when they are given; without them the device gets input=1.
			plays(() => mp.PlayDevice("/dev/video9", "PAL", 25, 2), "-vo xv -tv driver=v4l2:device=/dev/video9:norm=PAL:input=2 tv:// -wid [0-9]+ -fps 25");
			plays(() => mp.PlayDevice("/dev/video9"), "-vo xv -tv driver=v4l2:device=/dev/video9:input=1 tv:// -wid [0-9]+");

			string conf = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ".mplayer", "channels.conf");
			string saved = File.Exists(conf) ? File.ReadAllText(conf) : null;
			try
			{
				// channels.conf is replaced for this check and afterwards restored or removed; the
				// expected names are the first field of each line.
				File.WriteAllText(conf, "Das Erste:506000000:INVERSION_AUTO:257:258\nZDF:562000000:INVERSION_AUTO:545:546\n");
				Assert.Equal(new List<string> { "Das Erste", "ZDF" }, mp.DVBChannels());
			}
			finally
			{
				if (saved != null) File.WriteAllText(conf, saved); else File.Delete(conf);
			}
		}
		finally { TestRuntime.Run(mp.Dispose); }
	}

	[Fact]
	public void ASecondAudioTakesTheFrontAndItsTrackMessagesUntilItIsDisposed()
	{
		List<string> got = new List<string>();
		Audio first = new Audio(), second = null;
		first.OnNextTrack += (s, e) => got.Add("first");
		try
		{
			TestRuntime.Run(() => first.Play(Wav(60, 8000)));
			WaitFor(() => first.Time.Ticks > 0);
			second = new Audio();
			second.OnNextTrack += (s, e) => got.Add("next");
			second.OnPrevTrack += (s, e) => got.Add("prev");
			// Creating the second Audio pauses the playing one and makes the new one active; the
			// posted track messages reach only its handlers and not the first's.
			Assert.True(first.IsPaused);
			Assert.True(second.IsActivePlayer);
			TestRuntime.Post(MESSAGES.AUDIO_NEXT_TRACK, MESSAGES.AUDIO_PREV_TRACK);
			Assert.Equal(new List<string> { "next", "prev" }, got);
			second.Dispose();
			// Disposing the second resumes the first and makes it the active player again.
			Assert.False(first.IsPaused);
			Assert.True(first.IsActivePlayer);
		}
		finally
		{
			if (second != null) second.Dispose();
			TestRuntime.Run(first.Dispose);
		}
	}

	[Fact]
	public void AnAudioDisposesItsPlayerWhenItPlaysTheNext()
	{
		string wav = Wav(1, 8000), list = Path.Combine(Dir, "list.m3u");
		File.WriteAllText(list, wav + "\n");
		// Counts the VideoControl children of the main form; across the three plays below, the
		// count may grow by only one.
		Func<int> players = () => TestRuntime.Run(() => Runtime.Form.Controls.Cast<System.Windows.Forms.Control>().Count(c => c.GetType().Name == "VideoControl"));
		int before = players();
		Audio a = new Audio();
		try
		{
			// The first track has ended when the second starts, the second still plays when the list starts.
			TestRuntime.Run(() => a.Play(wav));
			WaitFor(() => a.Time.Ticks > 0);
			WaitFor(() => !a.IsAlive);
			TestRuntime.Run(() => a.Play(wav));
			TestRuntime.Run(() => a.PlayList(list));
			Assert.Equal(before + 1, players());
		}
		finally { TestRuntime.Run(a.Dispose); }
	}

	[Fact]
	public void AnAudioPlaysAtFullVolumeAndVolumeMessagesScaleIt()
	{
		Audio a = new Audio();
		try
		{
			// Ten volume-down messages after the first second bring the last second's peak to 40%
			// to 60% of the first; the first peak near 10000 is the tone's own level at full
			// volume.
			int[] peaks = Loudness(a.Play, () => a.IsAlive, () => TestRuntime.Post(Enumerable.Repeat(MESSAGES.AUDIO_VOL_DOWN, 10).ToArray()));
			Assert.InRange(peaks[0], 9000, 10000);
			Assert.InRange(peaks[1], peaks[0] * 4 / 10, peaks[0] * 6 / 10);
		}
		finally
		{
			// Ten volume-up messages undo the change for later tests.
			TestRuntime.Post(Enumerable.Repeat(MESSAGES.AUDIO_VOL_UP, 10).ToArray());
			TestRuntime.Run(a.Dispose);
		}
	}

	/// <summary>Points the pacmd and amixer stand-ins at a card description.</summary>
	static void Card()
	{
		// One card with its properties and three controls: an INTEGER with a range and two values,
		// a BOOLEAN, and an ENUMERATED with items.
		string file = Path.Combine(Dir, "cards");
		File.WriteAllText(file, @"[card 1]
alsa.card_name = Car Audio
alsa.long_card_name = Car Audio at usb-1.2
alsa.driver_name = snd_usb_audio
device.bus = usb
device.vendor.id = 0d8c
device.vendor.name = C-Media Electronics, Inc.
device.product.name = Audio Adapter
[control 4 Speaker Playback Volume]
type = INTEGER
min = 0
max = 151
step = 2
values = 120,110
[control 5 Speaker Playback Switch]
type = BOOLEAN
values = on
[control 6 Capture Source]
type = ENUMERATED
items = Mic, Line In
values = 1
");
		System.Environment.SetEnvironmentVariable("MELMEZO_SOUND_CARDS", file);
	}

	[Fact]
	public void CardsAndContentsAreReadFromPacmdAndAmixer()
	{
		Card();
		Sound.Card card = Assert.Single(Sound.Cards);
		Assert.Equal(new object[] { 1, "Car Audio", "Car Audio at usb-1.2", "snd_usb_audio", "0d8c", "C-Media Electronics, Inc.", "Audio Adapter", "usb" },
			new object[] { card.Index, card.Name, card.Description, card.DriverName, card.VendorID, card.VendorName, card.ProductName, card.Bus });
		// Controls without a range read as 0-100 with step 1; the BOOLEAN's on becomes True, and
		// the ENUMERATED value stays 1 next to its items.
		Assert.Equal(new[] { "4 Speaker Playback Volume INTEGER 0-151/2 120,110", "5 Speaker Playback Switch BOOLEAN 0-100/1 True", "6 Capture Source ENUMERATED 0-100/1 1 Mic,Line In" },
			card.Contents.Select(c => c.ID + " " + c.Name + " " + c.ValueType + " " + c.Min + "-" + c.Max + "/" + c.Step + " " + string.Join(",", c.Values) + (c.Items == null ? "" : " " + string.Join(",", c.Items))));
	}

	[Fact]
	public void CardsAndContentsLongerThanThePipeBufferAreRead()
	{
		// pacmd's and amixer's answers both pass the pipe's 64 KiB: 300 cards, the first with 1000 controls.
		string file = Path.Combine(Dir, "many-cards");
		// Only card 0 gets the 1000 BOOLEAN controls; the other 299 cards carry just a name.
		File.WriteAllText(file, string.Concat(Enumerable.Range(0, 300).Select(c => "[card " + c + "]\nalsa.card_name = Card " + c + "\n"
			+ (c > 0 ? "" : string.Concat(Enumerable.Range(1, 1000).Select(i => "[control " + i + " Control " + i + "]\ntype = BOOLEAN\nvalues = on\n"))))));
		System.Environment.SetEnvironmentVariable("MELMEZO_SOUND_CARDS", file);
		// Runs on a task so that a hang shows up as a failed Wait after 20 s and not as a stuck
		// test run.
		Task<int[]> read = Task.Run(() => { List<Sound.Card> cards = Sound.Cards; return new[] { cards.Count, cards[0].Contents.Count }; });
		Assert.True(read.Wait(20000), "pacmd or amixer hung");
		Assert.Equal(new[] { 300, 1000 }, read.Result);
	}

	[Fact]
	public void UpdateValueSetsTheControlWithAmixer()
	{
		Card();
		Sound.Card.Content volume = Sound.Cards[0].Contents[0], onoff = Sound.Cards[0].Contents[1];
		// Values are changed on the object and written with UpdateValue; the check reads the cards
		// again until the new values show up.
		volume.Values = new List<object> { 30, 40 };
		volume.UpdateValue();
		WaitFor(() => string.Join(",", Sound.Cards[0].Contents[0].Values) == "30,40");
		onoff.Values[0] = false;
		onoff.UpdateValue();
		WaitFor(() => false.Equals(Sound.Cards[0].Contents[1].Values[0]));
	}
}
