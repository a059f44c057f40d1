using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MelmeZo;
using MelmeZo.Config;
using MelmeZo.Forms;
using Xunit;
using static MelmeZo.Message;
using ListBox = MelmeZo.Controls.ListBox;

/// <summary>
/// Feeds the vehicle stand-in from a file of the test's own, and reads the screens' lists.
/// </summary>
internal static class Car
{
	public static string Feed(params string[] lines)
	{
		string file = Path.Combine(TestRuntime.Home, "car-" + Guid.NewGuid().ToString("N") + ".txt");
		Directory.CreateDirectory(TestRuntime.Home);
		File.WriteAllLines(file, lines);
		TestRuntime.Run(() => ((StringConfigElement)Components.Loaded["Vehicle.Vehicle"].Config["FILE"]).Value = file);
		return file;
	}

	public static void Until(Func<bool> done)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!TestRuntime.Run(done))
		{
			if (sw.Elapsed.TotalSeconds > 10) throw new TimeoutException();
			Thread.Sleep(50);
		}
	}

	public static Component Open(string name)
	{
		Component c = TestRuntime.Run(() => Components.Load(name));
		TestRuntime.Flush();
		return c;
	}

	public static ListBox List(Component c, string name)
	{
		return TestRuntime.Run(() => (ListBox)c.Controls.Find(name, true)[0]);
	}

	/// <summary>The value shown beside a row, or null when there is no such row.</summary>
	public static string Row(ListBox lb, string text)
	{
		return TestRuntime.Run(() => lb.Items.OfType<ListBox.ListBoxItem>().Where(i => i.Text == text).Select(i => i.SubItems[0].Text).FirstOrDefault());
	}

	/// <summary>Selects a row (by its text, or the Back row for null) and clicks it.</summary>
	public static void Click(ListBox lb, string text)
	{
		TestRuntime.Run(() => { if (text == null) lb.SelectedIndex = 0; else lb.Select(text); lb.RaiseClick(); });
		TestRuntime.Flush();
	}

	/// <summary>Clicks a row that opens a context menu, and picks the menu's n-th entry.</summary>
	public static void Choose(ListBox lb, string text, int n)
	{
		var menu = TestRuntime.Open(() => { lb.Select(text); lb.RaiseClick(); return 0; });
		for (int i = 0; i < n; i++) TestRuntime.Post(MESSAGES.USER_LEFT);
		TestRuntime.Post(MESSAGES.USER_CLICK);
		TestRuntime.Result(menu);
		TestRuntime.Flush();
	}
}

public class CarInfoTests
{
	public CarInfoTests()
	{
		TestRuntime.Boot();
	}

	[Fact]
	public void ShowsTheCarsValuesAndTheAnswersToItsRequests()
	{
		string file = Car.Feed("Speed=50;Heating=on;Consumption.1=7.4", "Latitude=-33.5;Longitude=151.25;City=Sydney");
		Component info = Car.Open("CarInfo.CarInfo");
		ListBox lb = Car.List(info, "lbMain");
		Car.Until(() => Car.Row(lb, "City") == "Sydney");
		Car.Click(lb, null);
		Assert.True(info.IsDisposed);

		// Opened again, the screen gets the values from the answer to WM_GET_CAR_INFO.
		lb = Car.List(Car.Open("CarInfo.CarInfo"), "lbMain");
		Assert.Equal("50 mph", Car.Row(lb, "Speed"));
		Assert.Equal("-33.5000° S", Car.Row(lb, "Latitude"));
		File.AppendAllText(file, "Speed=77\n");
		Car.Until(() => Car.Row(lb, "Speed") == "77 mph");

		Car.Choose(lb, "Heating", 2);
		Assert.Equal("Off", Car.Row(lb, "Heating"));
		Car.Choose(lb, "Consumption 1", 1);
		Assert.Equal(".0 l/100 km", Car.Row(lb, "Consumption 1"));
		Car.Click(lb, null);
	}
}
