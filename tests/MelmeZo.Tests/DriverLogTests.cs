using System;
using System.Globalization;
using System.IO;
using MelmeZo;
using MelmeZo.Forms;
using Xunit;
using ListBox = MelmeZo.Controls.ListBox;

public class DriverLogTests
{
	static readonly string Folder = Path.Combine(TestRuntime.PersonalPath, "DriverLog");

	public DriverLogTests()
	{
		TestRuntime.Boot();
	}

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
		File.AppendAllText(file, "Latitude=48;Longitude=11\nLatitude=49;Longitude=11\n");
		Car.Until(() => Km(info) > 0);
		Assert.InRange(Km(info), 111.3, 111.4);

		Car.Click(main, null);
		Assert.False(log.IsDisposed || log.Visible);
		File.AppendAllText(file, "Latitude=50;Longitude=11\n");
		Car.Until(() => Km(info) > 200);
		Assert.InRange(Km(info), 222.6, 222.7);

		Directory.CreateDirectory(Folder);
		foreach (string f in Directory.GetFiles(Folder, "*Uhr.xml")) File.Delete(f);
		Car.Open("DriverLog.DriverLog");
		Car.Click(main, "Stop");
		Assert.Single(Directory.GetFiles(Folder, "*Uhr.xml"));
		Car.Click(main, null);
		Assert.True(log.IsDisposed);
	}

	[Fact]
	public void SpeichernWritesDatenXmlThatTheNextStartReadsBack()
	{
		object kept = new SerializableDictionary<string, string> { { "target", "Berlin" } };
		Assert.True(Runtime.SerializeObject(ref kept, "DriverLog", "daten.xml"));
		Component log = Car.Open("DriverLog.DriverLog");
		ListBox main = Car.List(log, "drvlogMain");
		Car.Click(main, "Speichern");
		Car.Click(main, null);

		object read = new SerializableDictionary<string, string>();
		Runtime.DeSerializeObject(ref read, "DriverLog", "daten.xml");
		var daten = (SerializableDictionary<string, string>)read;
		Assert.Equal("Berlin", daten["target"]);
		Assert.Equal(DateTime.Now.Date.ToShortDateString(), daten["date"]);
	}
}
