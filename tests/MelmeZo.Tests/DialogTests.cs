/*
 * Runs the dialogs through TestRuntime.Open so the test thread can post messages while each dialog
 * is shown, then takes the dialog's return value with Result. Return feeds raw key messages to the
 * focused button through WndProc. The crash-log test writes through ExceptionHandler and searches
 * the user's log folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MelmeZo;
using Xunit;
using static MelmeZo.Message;

/// <summary>
/// The dialogs under the PrireVia skin, and the crash screen's log.
/// </summary>
public class DialogTests
{
	public DialogTests()
	{
		TestRuntime.Boot();
	}

	[Fact]
	public void ContextMenuReturnsTheClickedStringOrNullOnCancel()
	{
		var chosen = TestRuntime.Open(() => MelmeZo.Forms.ContextMenu.Show("a", "b", "c"));
		// Two left moves and a click return b.
		TestRuntime.Post(MESSAGES.USER_LEFT, MESSAGES.USER_LEFT, MESSAGES.USER_CLICK);
		Assert.Equal("b", TestRuntime.Result(chosen));

		var cancelled = TestRuntime.Open(() => MelmeZo.Forms.ContextMenu.Show("a", "b"));
		// SELECT_BUTTON cancels the menu, which returns null.
		TestRuntime.Post(MESSAGES.USER_LEFT, MESSAGES.SELECT_BUTTON);
		Assert.Null(TestRuntime.Result(cancelled));
	}

	/// <summary>Sends a Return key message to the focused button of the open dialog.</summary>
	static void Return(int msg)
	{
		Control button = MelmeZo.Forms.Dialog.CurrentDialog.ActiveControl;
		// Targets the focused button's own handle, with the Return key as wParam.
		object[] args = { System.Windows.Forms.Message.Create(button.Handle, msg, (IntPtr)Keys.Return, IntPtr.Zero) };
		typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, args);
	}

	[Fact]
	public void MessageBoxTakesOnlyAReturnPressedInIt()
	{
		const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101;
		var answer = TestRuntime.Open(() => MelmeZo.Forms.MessageBox.Show("Sure?", MessageBoxButtons.YesNo));
		// The key-up of the Return that opened the box.
		TestRuntime.Run(() => Return(WM_KEYUP));
		TestRuntime.Flush();
		// A lone key-up must not answer the box.
		Assert.False(answer.IsCompleted);
		TestRuntime.Run(() => { Return(WM_KEYDOWN); Return(WM_KEYUP); });
		// A full press answers with the focused button, which is Yes.
		Assert.Equal(DialogResult.Yes, TestRuntime.Result(answer));
	}

	[Fact]
	public void OpenDirDialogConfirmsThroughItsNestedMenuAndCancelsToEmpty()
	{
		string music = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
		var chosen = TestRuntime.Open(() => MelmeZo.Forms.OpenDirDialog.Show(music));
		// SELECT_BUTTON opens the dialog's nested menu, where two lefts and a click confirm the
		// folder shown.
		TestRuntime.Post(MESSAGES.SELECT_BUTTON);
		TestRuntime.Post(MESSAGES.USER_LEFT, MESSAGES.USER_LEFT, MESSAGES.USER_CLICK);
		Assert.Equal(music, TestRuntime.Result(chosen));

		var cancelled = TestRuntime.Open(() => MelmeZo.Forms.OpenDirDialog.Show(music));
		TestRuntime.Post(MESSAGES.USER_RIGHT_CLICK);
		// A right click cancels, giving an empty string rather than null.
		Assert.Equal("", TestRuntime.Result(cancelled));
	}

	[Fact]
	public void CrashLogIsWrittenToTheUsersLogFolder()
	{
		string log = Path.Combine(TestRuntime.PersonalPath, "log");
		TestRuntime.Run(() =>
		{
			using (ExceptionHandler handler = new ExceptionHandler())
				handler.WriteLog(new InvalidOperationException("boom"));
		});
		// Logs end in .Err and hold the exception's message as a Message element.
		Assert.Contains(Directory.GetFiles(log, "*.Err"), f => File.ReadAllText(f).Contains("<Message>boom</Message>"));
	}
}
