/*
 * Drives the DriverLog screen through its lists: moving between the main, info and input lists,
 * trip distance counted from position lines appended to a feed file while the screen is shown or
 * hidden, logbook files that Stop writes into the driverlog folder, and the daten.xml that
 * Speichern keeps. Each test boots the shared runtime in the constructor. Both trip tests delete
 * earlier *Uhr.xml files before stopping, so a single new logbook can be asserted.
 */
using System;
using System.Globalization;
using System.IO;
using MelmeZo;
using MelmeZo.Config;
using MelmeZo.Forms;
using Xunit;
using ListBox = MelmeZo.Controls.ListBox;

public class DriverLogTests
{
	/// <summary>
	/// Logbook folder under the runtime's personal path, where the trip tests look for the *Uhr.xml
	/// file that Stop writes.
	/// </summary>
	static readonly string Folder = Path.Combine(TestRuntime.PersonalPath, "driverlog");

	public DriverLogTests()
	{
		TestRuntime.Boot();
	}

	/// <summary>
	/// The info row shows "-" before any distance is counted, and that reads as 0; any other text
	/// is parsed with the current culture.
	/// </summary>
	static double Km(ListBox info)
	{
		string km = Car.Row(info, "Gefahrene Km");
		return km == "-" ? 0 : double.Parse(km, CultureInfo.CurrentCulture);
	}

	[Fact]
	public void TripAddsTheDistanceOfEachFixWhileHiddenAndStopWritesTheLogbook()
	{
		string file = Car.Feed();
		Component log = Car.Open("DriverLog.DriverLog");
		ListBox main = Car.List(log, "drvlogMain"), info = Car.List(log, "drvinfo"), input = Car.List(log, "drveingabe");
		Car.Click(main, "Eingabe");
		Assert.True(input.Visible && !main.Visible);
		Car.Click(input, null);
		Car.Click(main, "Info");
		Assert.True(info.Visible && !main.Visible);
		Car.Click(info, null);
		Assert.True(main.Visible);

		Car.Click(main, "Start");
		// A day/night change only repaints: the trip keeps running.
		TestRuntime.Post(MelmeZo.Message.MESSAGES.MSG_DARKNIGHT_CHANGED);
		// Two fixes one degree of latitude apart on the same longitude; the asserted 111.3 to
		// 111.4 km is that single degree, counted once.
		File.AppendAllText(file, "Latitude=48;Longitude=11\nLatitude=49;Longitude=11\n");
		Car.Until(() => Km(info) > 0);
		Assert.InRange(Km(info), 111.3, 111.4);

		// Leaving the main list during a trip only hides the screen, and it keeps counting: the
		// third fix, one more degree north, brings the total to about 222.6 km.
		Car.Click(main, null);
		Assert.False(log.IsDisposed || log.Visible);
		File.AppendAllText(file, "Latitude=50;Longitude=11\n");
		Car.Until(() => Km(info) > 200);
		Assert.InRange(Km(info), 222.6, 222.7);

		Directory.CreateDirectory(Folder);
		foreach (string f in Directory.GetFiles(Folder, "*Uhr.xml")) File.Delete(f);
		// The returned instance is not kept; the test goes on with the lists it already holds, and
		// the last assert checks that log itself ends disposed.
		Car.Open("DriverLog.DriverLog");
		Car.Click(main, "Stop");
		Assert.Single(Directory.GetFiles(Folder, "*Uhr.xml"));
		// Once the trip is stopped, leaving the main list disposes the screen instead of hiding
		// it.
		Car.Click(main, null);
		Assert.True(log.IsDisposed);
	}

	/// <summary>Clicks a row that opens the keyboard, clears the text it shows and types the value.</summary>
	static void Enter(ListBox lb, string row, string value)
	{
		// The click blocks in the keyboard dialog, so it runs through TestRuntime.Open and is
		// waited on with Result only after Type has answered the dialog.
		var done = TestRuntime.Open(() => { lb.Select(row); lb.RaiseClick(); return 0; });
		// Eighty backspaces erase whatever text the dialog starts with before the value is typed
		// and confirmed.
		ExplorerTests.Type(new string('\b', 80) + value);
		TestRuntime.Result(done);
	}

	[Fact]
	public void InputShowsInInfoAndStopWritesTheTripToALogbookNamedAfterTheTarget()
	{
		Component log = Car.Open("DriverLog.DriverLog");
		ListBox main = Car.List(log, "drvlogMain"), info = Car.List(log, "drvinfo"), input = Car.List(log, "drveingabe"), targets = Car.List(log, "mainTargets");
		// HOME is set on the UI thread so that picking the Heimat target shows Hamburg as the
		// destination.
		TestRuntime.Run(() => ((StringConfigElement)log.Config["HOME"]).Value = "Hamburg");
		Car.Click(main, "Eingabe");
		Car.Click(input, "Zielort");
		Car.Click(targets, "Heimat");
		Assert.Equal("Hamburg", Car.Row(info, "Reiseziel"));

		Car.Click(main, "Eingabe");
		Enter(input, "Fahrer", "Hans");
		// Opens the Fahrer row again and closes the dialog without typing; the later assert that
		// Fahrer is still Hans shows that a cancelled entry keeps the earlier value.
		var cancelled = TestRuntime.Open(() => { input.Select("Fahrer"); input.RaiseClick(); return 0; });
		TestRuntime.Run(() => Dialog.CurrentDialog.Close());
		TestRuntime.Result(cancelled);
		Enter(input, "Start/Km", "12000");
		Car.Click(input, "Zielort");
		Enter(targets, "Manuel", "Ulm");
		Assert.True(main.Visible && !targets.Visible);
		Assert.Equal("Hans", Car.Row(info, "Fahrer"));
		Assert.Equal("12000", Car.Row(info, "Kilometerstand Start"));

		Directory.CreateDirectory(Folder);
		foreach (string f in Directory.GetFiles(Folder, "*Uhr.xml")) File.Delete(f);
		Car.Click(main, "Start");
		Car.Click(main, "Stop");
		// The logbook's name starts with the target and ends in Uhr.xml; its content holds driver,
		// start kilometres, target and today's date as string elements.
		string book = File.ReadAllText(Assert.Single(Directory.GetFiles(Folder, "Ulm am *Uhr.xml")));
		foreach (string value in new[] { "Hans", "12000", "Ulm", DateTime.Now.Date.ToShortDateString() })
			Assert.Contains("<string>" + value + "</string>", book);
		Car.Click(main, null);
	}

	[Fact]
	public void SpeichernWritesDatenXmlThatTheNextStartReadsBack()
	{
		// Seeds daten.xml with a target; after Speichern the file still holds it and also today's
		// date under "date".
		object kept = new SerializableDictionary<string, string> { { "target", "Berlin" } };
		Assert.True(Runtime.SerializeObject(ref kept, "driverlog", "daten.xml"));
		Component log = Car.Open("DriverLog.DriverLog");
		ListBox main = Car.List(log, "drvlogMain");
		Car.Click(main, "Speichern");
		Car.Click(main, null);

		object read = new SerializableDictionary<string, string>();
		Runtime.DeSerializeObject(ref read, "driverlog", "daten.xml");
		var daten = (SerializableDictionary<string, string>)read;
		Assert.Equal("Berlin", daten["target"]);
		Assert.Equal(DateTime.Now.Date.ToShortDateString(), daten["date"]);
	}
}
