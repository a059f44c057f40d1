/*
 * Exercises the Explorer file manager's two panes on fresh folders a and b under a random folder
 * inside Music, which is set as XDG_MUSIC_DIR. Tests send key-ups, clicks or a right click to a
 * pane's inner list, answer the dialogs these open through Key, Type and Yes, and then check the
 * file system and the status label. Dispose closes the screen if the test has not already done so
 * and clears the variable. The last test reopens the screen to check the folders it remembered.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MelmeZo;
using MelmeZo.Controls;
using MelmeZo.Forms;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The file manager on two folders below the music folder's parent, the top its lists go to.
/// Keys and clicks go to a pane's inner list, which holds the focus in the program.
/// </summary>
public class ExplorerTests : IDisposable
{
	readonly string A, B;
	Component ex;
	DirListBox dlb1, dlb2;

	public ExplorerTests()
	{
		TestRuntime.Boot();
		// A random folder name keeps each test's files apart from those of other runs.
		string music = Path.Combine(TestRuntime.Home, "Music"), root = Path.Combine(music, Guid.NewGuid().ToString("N"));
		A = Path.Combine(root, "a");
		B = Path.Combine(root, "b");
		Directory.CreateDirectory(Path.Combine(A, "sub"));
		Directory.CreateDirectory(B);
		File.WriteAllText(Path.Combine(A, "sub", "s.txt"), "s");
		File.WriteAllText(Path.Combine(A, "f.txt"), "f");
		System.Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", music);
		Open();
		// The panes are pointed at the folders only after Open has loaded the screen and filled
		// the fields.
		TestRuntime.Run(() => { dlb1.CurrentDirectory = A; dlb2.CurrentDirectory = B; });
	}

	public void Dispose()
	{
		TestRuntime.Run(() => { if (!ex.IsDisposed) ex.Close(); });
		System.Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", null);
	}

	void Open()
	{
		// Also called from a test to load a fresh instance and refresh ex, dlb1 and dlb2.
		ex = TestRuntime.Run(() => Components.Load("Explorer.Explorer"));
		dlb1 = TestRuntime.Run(() => (DirListBox)ex.Controls.Find("dlb1", true)[0]);
		dlb2 = TestRuntime.Run(() => (DirListBox)ex.Controls.Find("dlb2", true)[0]);
	}

	static void Raise(Control c, string method, EventArgs e)
	{
		// OnKeyUp, OnKeyPress and OnMouseClick are protected on Control, so the method is looked
		// up by reflection with the exact event-args type and invoked on the control.
		typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
	}

	/// <summary>Presses the key on the pane's list and runs the answer to the dialog it opens.</summary>
	static void Key(DirListBox dlb, Keys key, Action answer)
	{
		// The key opens a modal dialog, so the press goes through TestRuntime.Open and is waited
		// on only after answer has dealt with the dialog.
		var done = TestRuntime.Open(() => { Raise(dlb.Controls[0], "OnKeyUp", new KeyEventArgs(key)); return 0; });
		answer();
		TestRuntime.Result(done);
	}

	/// <summary>Types into the keyboard dialog and confirms with Return.</summary>
	internal static void Type(string keys)
	{
		TestRuntime.Run(() =>
		{
			Form dlg = Dialog.CurrentDialog;
			// Characters arrive as key presses, so a backspace character removes the field's last
			// character; Return is sent as a key down and then a key up.
			foreach (char c in keys) Raise(dlg, "OnKeyPress", new KeyPressEventArgs(c));
			Raise(dlg, "OnKeyDown", new KeyEventArgs(Keys.Return));
			Raise(dlg, "OnKeyUp", new KeyEventArgs(Keys.Return));
		});
	}

	/// <summary>Answers a message box once it is up and ready for the keys.</summary>
	static void Yes()
	{
		Form box = null;
		// Waits for a visible MessageBox with a focused control before posting the click; box
		// keeps that dialog so its closing can be awaited.
		Car.Until(() => (box = Dialog.CurrentDialog) is MelmeZo.Forms.MessageBox && box.Visible && box.ActiveControl != null);
		TestRuntime.Post(MESSAGES.USER_CLICK);
		Car.Until(() => !box.Visible);
	}

	void Select(string name)
	{
		TestRuntime.Run(() => dlb1.Select(name));
	}

	string Status()
	{
		return TestRuntime.Run(() => ex.Controls.Find("lblStatus", true)[0].Text);
	}

	[Fact]
	public void ClickingAFolderOpensItAndTheBackRowGoesUp()
	{
		// Entering sub and then taking the .. row must land back in A, and the status label
		// follows the current folder.
		foreach (string row in new[] { "sub", ".." })
			TestRuntime.Run(() => { dlb1.Select(row); ((MelmeZo.Controls.ListBox)dlb1.Controls[0]).RaiseClick(); });
		Assert.Equal(A, TestRuntime.Run(() => dlb1.CurrentDirectory));
		Assert.Equal(A, Status());
	}

	[Fact]
	public void TabStaysOnTheListAndSwitchesThePane()
	{
		TestRuntime.Run(() =>
		{
			System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(dlb1.Controls[0].Handle, 0x100, (IntPtr)Keys.Tab, IntPtr.Zero);
			// The list asks to receive Tab itself instead of letting the form move the focus; the
			// key-up then hides pane one, shows pane two, and the status label shows B.
			Assert.Equal(PreProcessControlState.MessageNeeded, dlb1.Controls[0].PreProcessControlMessage(ref m));
			Raise(dlb1.Controls[0], "OnKeyUp", new KeyEventArgs(Keys.Tab));
			Assert.True(dlb2.Visible && !dlb1.Visible);
		});
		Assert.Equal(B, Status());
	}

	[Fact]
	public void F7CreatesTheFolderNamedInTheKeyboardDialog()
	{
		Key(dlb1, Keys.F7, () => Type("new"));
		Assert.True(Directory.Exists(Path.Combine(A, "new")));
		Assert.Equal("new", TestRuntime.Run(() => dlb1.SelectedItem.ToString()));
	}

	[Fact]
	public void F3RenamesTheSelectedFile()
	{
		Select("f.txt");
		// The three backspaces take txt off the shown name, so md completes it to f.md.
		Key(dlb1, Keys.F3, () => Type("\b\b\bmd"));
		Assert.True(File.Exists(Path.Combine(A, "f.md")));
		Assert.False(File.Exists(Path.Combine(A, "f.txt")));
	}

	[Fact]
	public void DeleteRemovesAFolderWithItsFilesOnlyWhenConfirmed()
	{
		Select("sub");
		// Moving right and clicking answers the box with its other button, and s.txt stays; the
		// second Delete is confirmed with Yes and removes the folder with its file.
		Key(dlb1, Keys.Delete, () => TestRuntime.Post(MESSAGES.USER_RIGHT, MESSAGES.USER_CLICK));
		Assert.True(File.Exists(Path.Combine(A, "sub", "s.txt")));
		Key(dlb1, Keys.Delete, Yes);
		Assert.False(Directory.Exists(Path.Combine(A, "sub")));
	}

	[Fact]
	public void F5CopiesAndF6MovesToTheOtherPanesFolder()
	{
		Select("f.txt");
		// F5 and F6 act toward the other pane's folder, B: the copy keeps the source, the move
		// removes it along with its contents.
		Key(dlb1, Keys.F5, Yes);
		Assert.True(File.Exists(Path.Combine(A, "f.txt")) && File.Exists(Path.Combine(B, "f.txt")));
		Select("sub");
		Key(dlb1, Keys.F6, Yes);
		Assert.False(Directory.Exists(Path.Combine(A, "sub")));
		Assert.True(File.Exists(Path.Combine(B, "sub", "s.txt")));
	}

	[Fact]
	public void F6KeepsWhatCannotMoveAndF3ShowsAFailedRename()
	{
		// B already holds sub/s.txt, so the move brings up two message boxes; after both answers
		// A's s.txt still has its own content "s".
		Directory.CreateDirectory(Path.Combine(B, "sub"));
		File.WriteAllText(Path.Combine(B, "sub", "s.txt"), "b");
		Select("sub");
		Key(dlb1, Keys.F6, () => { Yes(); Yes(); });
		Assert.Equal("s", File.ReadAllText(Path.Combine(A, "sub", "s.txt")));

		Select("f.txt");
		// Five backspaces clear f.txt and sub is typed, a name a folder in A already has; the
		// rename fails, a box reports it, and f.txt remains.
		Key(dlb1, Keys.F3, () => { Type("\b\b\b\b\bsub"); Yes(); });
		Assert.True(File.Exists(Path.Combine(A, "f.txt")));
	}

	[Fact]
	public void RightClickMenuExitsAndTheNextOpenRestoresBothFolders()
	{
		TestRuntime.Run(() => dlb1.CurrentDirectory = Path.Combine(A, "sub"));
		var menu = TestRuntime.Open(() =>
		{
			Raise(dlb1.Controls[0], "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
			Application.DoEvents();
			return 0;
		});
		// Seven moves left from the menu's first entry and a click choose the entry that closes
		// the screen.
		for (int i = 0; i < 7; i++) TestRuntime.Post(MESSAGES.USER_LEFT);
		TestRuntime.Post(MESSAGES.USER_CLICK);
		TestRuntime.Result(menu);
		Assert.True(ex.IsDisposed);

		Open();
		// A fresh load shows both panes back on the folders they had when the screen closed, sub
		// included.
		Assert.Equal(Path.Combine(A, "sub"), TestRuntime.Run(() => dlb1.CurrentDirectory));
		Assert.Equal(B, TestRuntime.Run(() => dlb2.CurrentDirectory));
	}
}
