/*
 * Tests the GPSLog screen: position lines appended to the feed file appear in the log list while
 * logging runs, also while the screen is hidden, and Save writes the markers and the track as a
 * KML file. Each test clears the track at the start and again before leaving the screen, so one
 * run's points do not show up in the next.
 */
using System.IO;
using System.Linq;
using MelmeZo.Forms;
using Xunit;
using static MelmeZo.Message;
using ListBox = MelmeZo.Controls.ListBox;

public class GPSLogTests
{
	public GPSLogTests()
	{
		TestRuntime.Boot();
	}

	static (Component, ListBox, ListBox) Open()
	{
		Component gps = Car.Open("GPSLog.GPSLog");
		return (gps, Car.List(gps, "lstSelect"), Car.List(gps, "lstLog"));
	}

	[Fact]
	public void LogsEachFixWhileHiddenAndKeepsTheTrackWhenClosed()
	{
		string file = Car.Feed();
		var (gps, select, log) = Open();
		Car.Click(select, "Clear");
		Car.Click(select, "Start");
		File.AppendAllText(file, "Latitude=48;Longitude=11\nLatitude=48.1;Longitude=11.1\n");
		Car.Until(() => log.Items.Count == 2);
		// Newest point first, written as longitude, latitude and altitude.
		Assert.Equal("11.1, 48.1, 0", log.Items[0]);

		Car.Click(select, null);
		// While logging runs, leaving the list only hides the screen, and the next fix is still
		// logged.
		Assert.False(gps.IsDisposed || gps.Visible);
		File.AppendAllText(file, "Latitude=48.2;Longitude=11.2\n");
		Car.Until(() => log.Items.Count == 3);

		(gps, select, log) = Open();
		Car.Click(select, "Stop");
		Car.Click(select, null);
		Assert.True(gps.IsDisposed);
		(gps, select, log) = Open();
		// After Stop and a reload the track is read back newest first, without the space before
		// the altitude that the live rows have.
		Assert.Equal(new object[] { "11.2, 48.2,0", "11.1, 48.1,0", "11, 48,0" }, log.Items);
		Car.Click(select, "Clear");
		Car.Click(select, null);
	}

	[Fact]
	public void SaveWritesTheMarkersAndTheTrackAsKml()
	{
		string file = Car.Feed(), dir = Path.Combine(TestRuntime.Home, "gps", "kml"), cwd = Directory.GetCurrentDirectory();
		var (gps, select, log) = Open();
		Car.Click(select, "Clear");
		Car.Click(select, "Start");
		File.AppendAllText(file, "Latitude=48;Longitude=11\nLatitude=48.1;Longitude=11.1\n");
		Car.Until(() => log.Items.Count == 2);
		Car.Click(select, "Stop");

		// The folder dialog opens on the working folder's parent, inside the music folder's
		// parent and below it.
		Directory.CreateDirectory(dir);
		Directory.SetCurrentDirectory(dir);
		System.Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", Path.Combine(TestRuntime.Home, "Music"));
		void Save()
		{
			var save = TestRuntime.Open(() => { select.Select("Save"); select.RaiseClick(); return 0; });
			// SELECT_BUTTON, two steps left and a click answer the folder dialog; the message box
			// that follows is answered once it has a focused control.
			TestRuntime.Post(MESSAGES.SELECT_BUTTON);
			TestRuntime.Post(MESSAGES.USER_LEFT, MESSAGES.USER_LEFT, MESSAGES.USER_CLICK);
			Car.Until(() => Dialog.CurrentDialog is MessageBox && Dialog.CurrentDialog.ActiveControl != null);
			TestRuntime.Post(MESSAGES.USER_CLICK);
			TestRuntime.Result(save);
		}
		try
		{
			// Folders under the names of the next minute's files make the save fail: the box
			// that tells it is answered, and no file is written.
			string[] taken = Enumerable.Range(0, 60).Select(i => Path.Combine(dir, System.DateTime.Now.AddSeconds(i).ToString("dd.MM.yyyy HH-mm-ss") + ".kml")).ToArray();
			foreach (string d in taken) Directory.CreateDirectory(d);
			Save();
			Assert.Empty(Directory.GetFiles(dir, "*.kml"));
			foreach (string d in taken) Directory.Delete(d);
			Save();
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			System.Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", null);
		}
		string kml = File.ReadAllText(Assert.Single(Directory.GetFiles(dir, "*.kml")));
		// Splitting on the tag gives one more part than there are Placemark elements; three are
		// expected, and the LineString holds both points oldest first.
		Assert.Equal(3, kml.Split(new[] { "<Placemark>" }, 0).Length - 1);
		Assert.Contains("<coordinates>11, 48,0\n11.1, 48.1,0</coordinates></LineString>", kml);
		Car.Click(select, "Clear");
		Car.Click(select, null);
	}
}
