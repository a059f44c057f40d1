using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MelmeZo;
using MelmeZo.Forms;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The 3D mouse: the driver's stand-in reads motions from a file of the test's own, and
/// SpaceNavigator turns them into the lists' messages.
/// </summary>
public class SpaceNavigatorTests
{
	const string Name = "SpaceNavigator.spacenavigator";

	/// <summary>A screen that records the user's messages it is sent.</summary>
	public class Screen : Component
	{
		public List<MESSAGES> Got = new List<MESSAGES>();
		public override bool OnMessage(MSG msg) { if (msg.Msg.ToString().StartsWith("USER_")) Got.Add(msg.Msg); return true; }
	}

	readonly string mMotions = Path.Combine(TestRuntime.Home, "motions-" + Guid.NewGuid().ToString("N") + ".txt");
	readonly Component mNavigator;

	public SpaceNavigatorTests()
	{
		TestRuntime.Boot();
		File.WriteAllText(mMotions, "");
		System.Environment.SetEnvironmentVariable("TDXINPUT_MOTIONS", mMotions);
		// The device follows the file named when it connects: the component is loaded anew, with
		// its default settings.
		mNavigator = TestRuntime.Run(() =>
		{
			Components.Load(Name, true).Close();
			File.Delete(Runtime.GetPersonalFile("spacenavigator", Name.ToLower() + ".xml"));
			if (!Components.All.ContainsKey(typeof(Screen).FullName))
				Components.Add(typeof(Screen).Assembly.Location, typeof(Screen).FullName, typeof(Screen));
			return Components.Load(Name, true);
		});
	}

	void Move(params string[] lines)
	{
		File.AppendAllLines(mMotions, lines);
	}

	static MelmeZo.Controls.Menu MainMenu(params MelmeZo.Menu.MenuItem[] items)
	{
		return TestRuntime.Run(() =>
		{
			MelmeZo.Menu.Items = new List<MelmeZo.Menu.MenuItem>(items);
			Components.Load("PrireVia.MainMenu", true).Close();
			MelmeZo.Controls.Menu menu = (MelmeZo.Controls.Menu)Components.Load("PrireVia.MainMenu").Controls.Find("lstMenu", true)[0];
			menu.SelectedIndex = 0;
			return menu;
		});
	}

	static Screen Open()
	{
		return (Screen)TestRuntime.Run(() => Components.Load(typeof(Screen).FullName));
	}

	[Fact]
	public void TiltPastItsThresholdMovesTheMainMenuOncePerDelay()
	{
		MelmeZo.Controls.Menu menu = MainMenu(new MelmeZo.Menu.MenuItem("A"), new MelmeZo.Menu.MenuItem("B"), new MelmeZo.Menu.MenuItem("C"));
		// Tilted backward three times within one delay: one row down.
		Move("rx=1 angle=30", "rx=1 angle=30", "rx=1 angle=30");
		Car.Until(() => menu.SelectedIndex == 1);
		Thread.Sleep(400);
		// Motions under every threshold send nothing, so the forward tilt after them is not held
		// back by the delay.
		Move("rx=1 angle=15", "ry=1 angle=30", "rz=1 angle=-30", "ty=70", "rx=1 angle=-30");
		Car.Until(() => menu.SelectedIndex == 0);
		Thread.Sleep(400);
		Assert.Equal(0, TestRuntime.Run(() => menu.SelectedIndex));
	}

	[Fact]
	public void PushOpensTheSelectedItemAndPullIsTheRightClick()
	{
		MainMenu(new MelmeZo.Menu.MenuItem("Screen", typeof(Screen).FullName, false));
		Move("ty=-100");
		Car.Until(() => Components.Current is Screen);
		Screen screen = (Screen)TestRuntime.Run(() => Components.Current);
		Thread.Sleep(400);
		Move("ty=100");
		Car.Until(() => screen.Got.Contains(MESSAGES.USER_RIGHT_CLICK));
		Assert.DoesNotContain(MESSAGES.USER_CLICK, screen.Got);
		TestRuntime.Run(() => screen.Close());
	}

	[Fact]
	public void ChangedThresholdTakesEffect()
	{
		Screen screen = Open();
		TestRuntime.Run(() => mNavigator.Config["SPACENAVIGATOR_THRESHOLD_UP_DOWN"].Value = "40");
		Move("rx=1 angle=30", "rx=1 angle=-50");
		Car.Until(() => screen.Got.Count > 0);
		Assert.Equal(new[] { MESSAGES.USER_RIGHT }, TestRuntime.Run(() => screen.Got.ToArray()));
		TestRuntime.Run(() => screen.Close());
	}

	[Fact]
	public void FirstAxisStrictlyOverItsThresholdWinsInTiltRotationSideTiltPushOrder()
	{
		Screen screen = Open();
		string[][] moves =
		{
			// At the thresholds (push 75, forward 16) nothing; then the tilt, and the push within
			// its delay is dropped.
			new[] { "ty=-75", "rx=1 angle=-16", "rx=1 angle=17", "ty=-100" },
			new[] { "rx=-0.5 ry=1 rz=1 angle=40 ty=-100" },
			new[] { "ry=1 rz=1 angle=40 ty=-100" },
			new[] { "rz=1 angle=40 ty=-100" },
		};
		foreach (string[] lines in moves)
		{
			int count = screen.Got.Count;
			Move(lines);
			Car.Until(() => screen.Got.Count > count);
			Thread.Sleep(400);
		}
		// Tilt backward: DOWN; forward: UP; rotate right: DOWN; tilt left: UP.
		Assert.Equal(new[] { MESSAGES.USER_LEFT, MESSAGES.USER_RIGHT, MESSAGES.USER_LEFT, MESSAGES.USER_RIGHT }, TestRuntime.Run(() => screen.Got.ToArray()));
		TestRuntime.Run(() => screen.Close());
	}
}
