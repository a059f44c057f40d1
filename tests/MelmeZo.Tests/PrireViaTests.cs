/*
 * Tests the PrireVia skin's controls and dialogs against the one main form that the constructor
 * boots, running each step on its UI thread through TestRuntime. The list, progress bar and label
 * tests drive the controls directly. The menu and dialog tests post messages with TestRuntime.Post
 * and then read the result once the messages are delivered. The paint tests compare two renderings
 * pixel by pixel. Registered components and Menu.Items are global and persist from one test to the
 * next.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MelmeZo;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The PrireVia skin: its list, main menu, dialogs, label and progress bar.
/// </summary>
public class PrireViaTests
{
	/// <summary>The skin's list, with its key and mouse handlers reachable.</summary>
	class List : Controls.ListBox
	{
		public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
		public void Press(int x, int y) { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
	}

	/// <summary>A screen the menu opens.</summary>
	public class Target : MelmeZo.Forms.Component { }

	public PrireViaTests()
	{
		TestRuntime.Boot();
	}

	/// <summary>The control as it paints itself.</summary>
	static Bitmap Shot(Control c)
	{
		// The bitmap matches the control's size, so DrawToBitmap renders the whole client area.
		Bitmap b = new Bitmap(c.Width, c.Height);
		c.DrawToBitmap(b, new Rectangle(Point.Empty, c.Size));
		return b;
	}

	/// <summary>
	/// Compares every pixel in r; r must lie inside both bitmaps, or GetPixel throws.
	/// </summary>
	static bool Same(Bitmap a, Bitmap b, Rectangle r)
	{
		for (int x = r.Left; x < r.Right; x++)
			for (int y = r.Top; y < r.Bottom; y++)
				if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
		return true;
	}

	[Fact]
	public void SkinListSelectsByTextKeysAndClickInItsScrolledWindowAndClicksOnlyWithARowChosen()
	{
		TestRuntime.Run(() =>
		{
			// UpdateControl swaps a plain list for the skin's own ListBox.
			Assert.IsType<Controls.ListBox>(Runtime.UpdateControl(new MelmeZo.Controls.ListBox()));
			List lst = new List() { Rows = 2, Size = new Size(200, 100) };
			lst.Items.AddRange(new object[] { "a", "b", "c" });
			int clicks = 0;
			lst.Click += (s, e) => clicks++;

			// Before a row is chosen neither Return nor the car's click clicks.
			lst.Key(Keys.Return);
			// The car's click is delivered straight to the list with no sender.
			lst.OnMessage(new MSG(null, MESSAGES.USER_CLICK));
			Assert.Equal(0, clicks);
			lst.Select("c");
			Assert.Equal(2, lst.SelectedIndex);
			lst.Key(Keys.Return);
			Assert.Equal(1, clicks);
			// Down on the last row keeps "c" selected.
			lst.Key(Keys.Down);
			Assert.Equal("c", lst.SelectedItem);
			lst.Key(Keys.Up);
			Assert.Equal(1, lst.SelectedIndex);
			// A text that matches no item leaves the selection at "b".
			lst.Select("x");
			Assert.Equal("b", lst.SelectedItem);

			// "c" scrolled the window down one row, so the top row now shows "b".
			lst.SelectedIndex = 2;
			// With Rows = 2 and a height of 100 each row is 50 px, so y = 25 falls in the top row,
			// which shows "b" after the scroll; choosing it also raises Click.
			lst.Press(50, 25);
			Assert.Equal("b", lst.SelectedItem);
			Assert.Equal(2, clicks);
			// y = 200 lies below the list's 100 px, so no row is hit and Click is not raised.
			lst.Press(50, 200);
			Assert.Equal(2, clicks);
		});
	}

	[Fact]
	public void MainMenuOpensTheComponentOfTheClickedItem()
	{
		TestRuntime.Run(() =>
		{
			// Components.Add runs only the first time, since the registration outlives this test.
			if (!Components.All.ContainsKey(typeof(Target).FullName))
				Components.Add(typeof(Target).Assembly.Location, typeof(Target).FullName, typeof(Target));
			MelmeZo.Menu.Items = new System.Collections.Generic.List<MelmeZo.Menu.MenuItem>
			{
				new MelmeZo.Menu.MenuItem("Other", "No.Such", false),
				new MelmeZo.Menu.MenuItem("Target", typeof(Target).FullName, false),
			};
			// The menu reads the items when it loads.
			Components.Loaded["PrireVia.MainMenu"].Close();
			Components.Load("PrireVia.MainMenu");
		});
		// The messages are posted outside Run so that Post can wait on the UI thread until they
		// are delivered.
		TestRuntime.Post(MESSAGES.USER_LEFT, MESSAGES.USER_LEFT, MESSAGES.USER_CLICK);
		TestRuntime.Run(() =>
		{
			Assert.IsType<Target>(Components.Current);
			Assert.True(Components.Current.Visible);
			Components.Current.Close();
		});
	}

	[Fact]
	public void ColorDialogReturnsTheChosenColorAndTheGivenOneOnAKnobPressWithNoRow()
	{
		var open = TestRuntime.Open(() => MelmeZo.Forms.ColorDialog.Show(Color.Red));
		TestRuntime.Post(MESSAGES.KNOB_PRESSED);
		// Compared by ToArgb, because Color equality also compares how the colour was named.
		Assert.Equal(Color.Red.ToArgb(), TestRuntime.Result(open).ToArgb());

		// A color not in the list selects no row.
		Color odd = Color.FromArgb(1, 2, 3);
		open = TestRuntime.Open(() => MelmeZo.Forms.ColorDialog.Show(odd));
		TestRuntime.Post(MESSAGES.KNOB_PRESSED);
		Assert.Equal(odd, TestRuntime.Result(open));
	}

	[Fact]
	public void InfoBoxCancelsOnTheSelectButton()
	{
		// The EventHandler cast picks the ShowDialog overload, and using disposes the box after it
		// returns.
		var open = TestRuntime.Open(() => { using (var box = new PrireVia.InfoMessageBox()) return box.ShowDialog((EventHandler)null); });
		TestRuntime.Post(MESSAGES.SELECT_BUTTON);
		Assert.Equal(DialogResult.Cancel, TestRuntime.Result(open));
	}

	[Fact]
	public void ProgressBarDrawsItsTextOverTheFill()
	{
		TestRuntime.Run(() =>
		{
			// Value equals Maximum, so the fill covers the whole bar and the text must visibly
			// differ from it.
			using (var bar = new Controls.ProgressBar() { Size = new Size(200, 40), Maximum = 10, Value = 10, TextAlign = ContentAlignment.MiddleCenter })
			{
				Bitmap empty = Shot(bar);
				bar.Text = "88";
				Assert.False(Same(empty, Shot(bar), new Rectangle(10, 10, 180, 20)));
			}
		});
	}

	[Fact]
	public void LabelDrawsItsFontStyleAndKeepsShortTextStillUnderTheTicker()
	{
		var lbl = TestRuntime.Run(() => new Controls.Label() { Size = new Size(300, 40), Text = "ab" });
		try
		{
			Bitmap regular = TestRuntime.Run(() => Shot(lbl));
			TestRuntime.Run(() => lbl.FontStyle = FontStyle.Italic);
			Assert.False(TestRuntime.Run(() => Same(regular, Shot(lbl), lbl.ClientRectangle)));

			// Text narrower than the label does not move once the ticker starts.
			Bitmap still = TestRuntime.Run(() => { lbl.Ticker = 10; return Shot(lbl); });
			// Gives the ticker time to run several steps.
			Thread.Sleep(400);
			Assert.True(TestRuntime.Run(() => Same(still, Shot(lbl), lbl.ClientRectangle)));
		}
		finally
		{
			// The ticker is stopped before Dispose.
			TestRuntime.Run(() => { lbl.Ticker = 0; lbl.Dispose(); });
		}
	}
}
